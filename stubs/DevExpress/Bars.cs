// Stand-in for the DevExpress WinForms library (not served by any package registry here):
// menus, tool bars and the status bar. The bar manager builds them at EndInit as a WinForms
// MenuStrip, ToolStrips and a StatusStrip inside its dock controls; every bar item keeps the
// strip items made for it up to date (caption, glyph, enabled) and raises ItemClick from them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraBars
{
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

	[Flags]
	public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

	public enum BarItemCaptionAlignment { Default, Left, Top, Right, Bottom }

	public enum BarItemLinkAlignment { Default, Left, Right }

	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }

	public enum BarLinkUserDefines { None, Caption, Glyph, PaintStyle }

	public enum BarStaticItemSize { None, Content, Spring }

	public class BarShortcut
	{
		private readonly Keys m_Key;

		public BarShortcut(Keys key)
		{
			m_Key = key;
		}

		public Keys Key
		{
			get { return m_Key; }
		}
	}

	public class ItemClickEventArgs : EventArgs
	{
		private readonly BarItem m_Item;

		public ItemClickEventArgs(BarItem item)
		{
			m_Item = item;
		}

		public BarItem Item
		{
			get { return m_Item; }
		}
	}

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	/// <summary>Where an item stands on a bar or in a menu.</summary>
	public class LinkPersistInfo
	{
		private readonly BarItem m_Item;
		private readonly bool m_BeginGroup;
		private readonly BarItemPaintStyle m_PaintStyle;

		public LinkPersistInfo(BarItem item)
			: this(item, false)
		{
		}

		public LinkPersistInfo(BarItem item, bool beginGroup)
		{
			m_Item = item;
			m_BeginGroup = beginGroup;
			m_PaintStyle = BarItemPaintStyle.Standard;
		}

		public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle)
		{
			m_Item = item;
			m_PaintStyle = userDefines == BarLinkUserDefines.PaintStyle ? paintStyle : BarItemPaintStyle.Standard;
		}

		public BarItem Item { get { return m_Item; } }
		public bool BeginGroup { get { return m_BeginGroup; } }
		public BarItemPaintStyle PaintStyle { get { return m_PaintStyle; } }
	}

	public class LinksInfo : Collection<LinkPersistInfo>
	{
		public void AddRange(LinkPersistInfo[] links)
		{
			foreach (LinkPersistInfo link in links)
				Add(link);
		}

		/// <summary>The strip items of these links, with a separator before each group.</summary>
		internal ToolStripItem[] CreateStripItems(bool inMenu)
		{
			List<ToolStripItem> result = new List<ToolStripItem>();
			foreach (LinkPersistInfo link in this)
			{
				if (link.BeginGroup && result.Count > 0)
					result.Add(new ToolStripSeparator());
				result.Add(link.Item.CreateStripItem(inMenu, link.PaintStyle));
			}
			return result.ToArray();
		}
	}

	public abstract class BarItem : Component
	{
		private static readonly object EventItemClick = new object();
		private static readonly object EventItemDoubleClick = new object();
		private static readonly object EventItemPress = new object();
		private static readonly object EventDownChanged = new object();

		private readonly List<ToolStripItem> m_StripItems = new List<ToolStripItem>();
		private string m_Caption = string.Empty;
		private string m_Name = string.Empty;
		private int m_Id = -1;
		private bool m_Enabled = true;
		private Image m_Glyph;
		private Image m_LargeGlyph;
		private BarShortcut m_ItemShortcut;
		private BarItemLinkAlignment m_Alignment;
		private BarItemCaptionAlignment m_CaptionAlignment;
		private bool m_ShowCaptionOnBar = true;
		private Size m_MinSize;

		public event ItemClickEventHandler ItemClick { add { Events.AddHandler(EventItemClick, value); } remove { Events.RemoveHandler(EventItemClick, value); } }
		public event ItemClickEventHandler ItemDoubleClick { add { Events.AddHandler(EventItemDoubleClick, value); } remove { Events.RemoveHandler(EventItemDoubleClick, value); } }
		public event ItemClickEventHandler ItemPress { add { Events.AddHandler(EventItemPress, value); } remove { Events.RemoveHandler(EventItemPress, value); } }
		public event ItemClickEventHandler DownChanged { add { Events.AddHandler(EventDownChanged, value); } remove { Events.RemoveHandler(EventDownChanged, value); } }

		public string Name { get { return m_Name; } set { m_Name = value ?? string.Empty; } }
		public int Id { get { return m_Id; } set { m_Id = value; } }
		public BarShortcut ItemShortcut { get { return m_ItemShortcut; } set { m_ItemShortcut = value; Update(); } }
		public BarItemLinkAlignment Alignment { get { return m_Alignment; } set { m_Alignment = value; Update(); } }
		public BarItemCaptionAlignment CaptionAlignment { get { return m_CaptionAlignment; } set { m_CaptionAlignment = value; Update(); } }
		public bool ShowCaptionOnBar { get { return m_ShowCaptionOnBar; } set { m_ShowCaptionOnBar = value; Update(); } }
		public Size MinSize { get { return m_MinSize; } set { m_MinSize = value; Update(); } }

		public string Caption
		{
			get { return m_Caption; }
			set { m_Caption = value ?? string.Empty; Update(); }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; Update(); }
		}

		public Image Glyph
		{
			get { return m_Glyph; }
			set { m_Glyph = value; Update(); }
		}

		public Image LargeGlyph
		{
			get { return m_LargeGlyph; }
			set { m_LargeGlyph = value; Update(); }
		}

		/// <summary>Makes the strip item that shows this item in a menu or on a bar.</summary>
		internal ToolStripItem CreateStripItem(bool inMenu, BarItemPaintStyle paintStyle)
		{
			ToolStripItem stripItem = CreateStripItem(inMenu);
			stripItem.Tag = paintStyle;
			stripItem.Name = m_Name;
			stripItem.Click += delegate { OnItemClick(); };
			stripItem.DoubleClickEnabled = true;
			stripItem.DoubleClick += delegate { Raise(EventItemDoubleClick); };
			stripItem.MouseDown += delegate { Raise(EventItemPress); Raise(EventDownChanged); };
			stripItem.MouseUp += delegate { Raise(EventDownChanged); };
			m_StripItems.Add(stripItem);
			UpdateStripItem(stripItem, inMenu);
			return stripItem;
		}

		protected abstract ToolStripItem CreateStripItem(bool inMenu);

		/// <summary>Shows the item's settings on a strip item made for it.</summary>
		protected virtual void UpdateStripItem(ToolStripItem stripItem, bool inMenu)
		{
			stripItem.Text = m_Caption;
			stripItem.Enabled = m_Enabled;
			stripItem.Alignment = m_Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
			if (!m_MinSize.IsEmpty)
				stripItem.Size = new Size(Math.Max(stripItem.Width, m_MinSize.Width), Math.Max(stripItem.Height, m_MinSize.Height));
		}

		private void Update()
		{
			foreach (ToolStripItem stripItem in m_StripItems)
			{
				Control owner = stripItem.Owner;
				if (owner != null && owner.InvokeRequired)
				{
					ToolStripItem item = stripItem;
					owner.BeginInvoke(new MethodInvoker(delegate { UpdateStripItem(item, item.IsOnDropDown || item.Owner is MenuStrip); }));
				}
				else
				{
					UpdateStripItem(stripItem, stripItem.IsOnDropDown || owner is MenuStrip);
				}
			}
		}

		protected virtual void OnItemClick()
		{
			if (m_Enabled)
				Raise(EventItemClick);
		}

		private void Raise(object key)
		{
			ItemClickEventHandler handler = (ItemClickEventHandler)Events[key];
			if (handler != null)
				handler(this, new ItemClickEventArgs(this));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (ToolStripItem stripItem in m_StripItems)
					stripItem.Dispose();
				m_StripItems.Clear();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>A command: a menu item in a menu, a button on a bar.</summary>
	public class BarButtonItem : BarItem
	{
		protected override ToolStripItem CreateStripItem(bool inMenu)
		{
			if (inMenu)
				return new ToolStripMenuItem();
			ToolStripButton button = new ToolStripButton();
			button.ImageScaling = ToolStripItemImageScaling.None;
			return button;
		}

		protected virtual Image BarGlyph
		{
			get { return Glyph; }
		}

		protected override void UpdateStripItem(ToolStripItem stripItem, bool inMenu)
		{
			base.UpdateStripItem(stripItem, inMenu);
			ToolStripMenuItem menuItem = stripItem as ToolStripMenuItem;
			if (menuItem != null)
			{
				menuItem.Image = Glyph;
				// Only a menu strip item gets the shortcut here, so in this stub an item shown
				// only on a tool bar has no working shortcut, unlike DevExpress, where the bar
				// manager handles an item's shortcut wherever its links stand.
				if (ItemShortcut != null && ItemShortcut.Key != Keys.None)
				{
					menuItem.ShortcutKeys = ItemShortcut.Key;
					menuItem.ShowShortcutKeys = true;
				}
				return;
			}
			stripItem.Image = BarGlyph;
			bool captionOnBar = ShowCaptionOnBar && (BarItemPaintStyle)stripItem.Tag != BarItemPaintStyle.Standard || BarGlyph == null;
			if (this is BarLargeButtonItem)
				captionOnBar = ShowCaptionOnBar || BarGlyph == null;
			stripItem.DisplayStyle = captionOnBar ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
			stripItem.ToolTipText = Caption.Replace("&", string.Empty);
			switch (CaptionAlignment)
			{
				case BarItemCaptionAlignment.Left:
					stripItem.TextImageRelation = TextImageRelation.TextBeforeImage;
					break;
				case BarItemCaptionAlignment.Top:
					stripItem.TextImageRelation = TextImageRelation.TextAboveImage;
					break;
				case BarItemCaptionAlignment.Bottom:
					stripItem.TextImageRelation = TextImageRelation.ImageAboveText;
					break;
				default:
					stripItem.TextImageRelation = TextImageRelation.ImageBeforeText;
					break;
			}
		}
	}

	/// <summary>A button that shows its large glyph on a bar (caption below it unless aligned otherwise).</summary>
	public class BarLargeButtonItem : BarButtonItem
	{
		protected override Image BarGlyph
		{
			get { return LargeGlyph ?? Glyph; }
		}
	}

	/// <summary>A sub menu: the drop-down of its links.</summary>
	public class BarSubItem : BarItem
	{
		private readonly LinksInfo m_LinksPersistInfo = new LinksInfo();

		public LinksInfo LinksPersistInfo { get { return m_LinksPersistInfo; } }

		protected override ToolStripItem CreateStripItem(bool inMenu)
		{
			ToolStripItem stripItem = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			ToolStripDropDownItem dropDownItem = (ToolStripDropDownItem)stripItem;
			dropDownItem.DropDownItems.AddRange(m_LinksPersistInfo.CreateStripItems(true));
			return stripItem;
		}

		protected override void OnItemClick()
		{
			// opening a sub menu is no command
		}
	}

	/// <summary>Text on a bar: a status bar label.</summary>
	public class BarStaticItem : BarItem
	{
		private BarStaticItemSize m_AutoSize = BarStaticItemSize.Content;
		private StringAlignment m_TextAlignment = StringAlignment.Center;
		private int m_Width;

		/// <summary>
		/// AutoSize, TextAlignment and Width are read only when the label is made in this stub, so
		/// later changes reach no strip item, unlike DevExpress, which updates the item.
		/// </summary>
		public BarStaticItemSize AutoSize { get { return m_AutoSize; } set { m_AutoSize = value; } }
		public StringAlignment TextAlignment { get { return m_TextAlignment; } set { m_TextAlignment = value; } }
		public int Width { get { return m_Width; } set { m_Width = value; } }

		protected override ToolStripItem CreateStripItem(bool inMenu)
		{
			ToolStripItem label = new ToolStripStatusLabel();
			label.AutoSize = m_AutoSize == BarStaticItemSize.Content;
			((ToolStripStatusLabel)label).Spring = m_AutoSize == BarStaticItemSize.Spring;
			if (m_AutoSize == BarStaticItemSize.None && m_Width > 0)
				label.Width = m_Width;
			label.TextAlign = m_TextAlignment == StringAlignment.Near ? ContentAlignment.MiddleLeft
				: m_TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleCenter;
			return label;
		}

		protected override void OnItemClick()
		{
			// a static item is no command
		}
	}

	/// <summary>
	/// Only DrawDragBorder and DrawSizeGrip take effect in this stub, and they are read once when
	/// the strip is built; DevExpress applies the other options, such as MultiLine and UseWholeRow,
	/// to the bar.
	/// </summary>
	public class OptionsBar
	{
		private bool m_AllowQuickCustomization = true, m_DrawDragBorder = true, m_UseWholeRow, m_MultiLine,
			m_DrawSizeGrip, m_DisableCustomization, m_RotateWhenVertical = true;

		public bool AllowQuickCustomization { get { return m_AllowQuickCustomization; } set { m_AllowQuickCustomization = value; } }
		public bool DrawDragBorder { get { return m_DrawDragBorder; } set { m_DrawDragBorder = value; } }
		public bool UseWholeRow { get { return m_UseWholeRow; } set { m_UseWholeRow = value; } }
		public bool MultiLine { get { return m_MultiLine; } set { m_MultiLine = value; } }
		public bool DrawSizeGrip { get { return m_DrawSizeGrip; } set { m_DrawSizeGrip = value; } }
		public bool DisableCustomization { get { return m_DisableCustomization; } set { m_DisableCustomization = value; } }
		public bool RotateWhenVertical { get { return m_RotateWhenVertical; } set { m_RotateWhenVertical = value; } }
	}

	/// <summary>A menu, tool or status bar: becomes a MenuStrip, ToolStrip or StatusStrip.</summary>
	public class Bar : Component
	{
		private readonly LinksInfo m_LinksPersistInfo = new LinksInfo();
		private readonly OptionsBar m_OptionsBar = new OptionsBar();
		private string m_BarName = string.Empty;
		private string m_Text = string.Empty;
		private int m_DockCol, m_DockRow;
		private BarDockStyle m_DockStyle = BarDockStyle.Top;
		private BarCanDockStyle m_CanDockStyle = BarCanDockStyle.All;

		public string BarName { get { return m_BarName; } set { m_BarName = value; } }
		public string Text { get { return m_Text; } set { m_Text = value; } }
		public int DockCol { get { return m_DockCol; } set { m_DockCol = value; } }
		public int DockRow { get { return m_DockRow; } set { m_DockRow = value; } }
		public BarDockStyle DockStyle { get { return m_DockStyle; } set { m_DockStyle = value; } }
		public BarCanDockStyle CanDockStyle { get { return m_CanDockStyle; } set { m_CanDockStyle = value; } }
		public LinksInfo LinksPersistInfo { get { return m_LinksPersistInfo; } }
		public OptionsBar OptionsBar { get { return m_OptionsBar; } }

		internal ToolStrip CreateStrip(bool mainMenu, bool statusBar)
		{
			ToolStrip strip;
			if (mainMenu)
			{
				strip = new MenuStrip();
			}
			else if (statusBar)
			{
				StatusStrip status = new StatusStrip();
				status.SizingGrip = m_OptionsBar.DrawSizeGrip;
				strip = status;
			}
			else
			{
				strip = new ToolStrip();
				strip.GripStyle = m_OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
			}
			strip.Name = m_BarName;
			strip.Text = m_Text;
			// Every strip is docked to the top of its dock control here, so a bar on the left or
			// right side stays horizontal in this stub, unlike DevExpress, which shows it upright.
			strip.Dock = System.Windows.Forms.DockStyle.Top;
			strip.Items.AddRange(m_LinksPersistInfo.CreateStripItems(mainMenu));
			return strip;
		}
	}

	public class Bars : Collection<Bar>
	{
		public void AddRange(Bar[] bars)
		{
			foreach (Bar bar in bars)
				Add(bar);
		}
	}

	public class BarItems : Collection<BarItem>
	{
		public void AddRange(BarItem[] items)
		{
			foreach (BarItem item in items)
				Add(item);
		}
	}

	/// <summary>One side of the form where bars stand: a panel as high (or wide) as its bars.</summary>
	public class BarDockControl : Panel
	{
		internal void AddStrip(ToolStrip strip)
		{
			Controls.Add(strip);
			Visible = true;
			// the first row is added last, so that it is laid out first, at the top
			Controls.SetChildIndex(strip, Controls.Count - 1);
			strip.SizeChanged += delegate { FitToStrips(); };
			FitToStrips();
		}

		internal void FitToStrips()
		{
			int extent = 0;
			foreach (Control strip in Controls)
				extent += Dock == DockStyle.Left || Dock == DockStyle.Right ? strip.Width : strip.Height;
			if (Dock == DockStyle.Left || Dock == DockStyle.Right)
				Width = extent;
			else
				Height = extent;
		}
	}

	public class BarDockControls : Collection<BarDockControl>
	{
		private static readonly DockStyle[] s_Sides = { DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };

		protected override void InsertItem(int index, BarDockControl item)
		{
			base.InsertItem(index, item);
			// the designer adds them top, bottom, left, right
			if (item.Dock == DockStyle.None && Count <= s_Sides.Length)
				item.Dock = s_Sides[Count - 1];
			// a side without bars takes no room
			item.Visible = item.Controls.Count > 0;
		}

		internal BarDockControl For(BarDockStyle side)
		{
			// None, Standalone and Top all give the top side in this stub, so a bar that
			// DevExpress would float is docked at the top instead.
			DockStyle dock = side == BarDockStyle.Bottom ? DockStyle.Bottom : side == BarDockStyle.Left ? DockStyle.Left
				: side == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
			foreach (BarDockControl control in this)
			{
				if (control.Dock == dock)
					return control;
			}
			return null;
		}
	}

	/// <summary>Owns the bars and items of a form; at EndInit it builds the strips into the dock controls.</summary>
	public class BarManager : Component, ISupportInitialize
	{
		private readonly Bars m_Bars = new Bars();
		private readonly BarItems m_Items = new BarItems();
		private readonly BarDockControls m_DockControls = new BarDockControls();
		private Control m_Form;
		private Bar m_MainMenu;
		private Bar m_StatusBar;
		private int m_MaxItemId;
		private bool m_Initialising;

		public BarManager()
		{
		}

		public BarManager(IContainer container)
		{
			container.Add(this);
		}

		public Bars Bars { get { return m_Bars; } }
		public BarItems Items { get { return m_Items; } }
		public BarDockControls DockControls { get { return m_DockControls; } }
		public Control Form { get { return m_Form; } set { m_Form = value; } }
		public Bar MainMenu { get { return m_MainMenu; } set { m_MainMenu = value; } }
		public Bar StatusBar { get { return m_StatusBar; } set { m_StatusBar = value; } }
		public int MaxItemId { get { return m_MaxItemId; } set { m_MaxItemId = value; } }

		public void BeginInit()
		{
			m_Initialising = true;
		}

		public void EndInit()
		{
			// Strips are built once here, so bars or links added after EndInit never appear in
			// this stub, unlike DevExpress, where they are shown when added.
			if (!m_Initialising)
				return;
			m_Initialising = false;
			List<Bar> bars = new List<Bar>(m_Bars);
			// the last row first: each strip added goes above the ones before it
			bars.Sort(delegate(Bar a, Bar b) { return b.DockRow.CompareTo(a.DockRow); });
			foreach (Bar bar in bars)
			{
				BarDockControl dock = m_DockControls.For(bar.DockStyle);
				if (dock == null)
					continue;
				ToolStrip strip = bar.CreateStrip(bar == m_MainMenu, bar == m_StatusBar);
				dock.AddStrip(strip);
				Form form = m_Form as Form;
				if (bar == m_MainMenu && form != null)
					form.MainMenuStrip = (MenuStrip)strip;
			}
		}
	}

	/// <summary>Look-and-feel settings shared by the bars of a form.</summary>
	public class BarAndDockingController : Component, ISupportInitialize
	{
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();

		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}

	public class DefaultBarAndDockingController : Component
	{
		private readonly BarAndDockingController m_Controller = new BarAndDockingController();

		public DefaultBarAndDockingController()
		{
		}

		public DefaultBarAndDockingController(IContainer container)
		{
			container.Add(this);
		}

		public BarAndDockingController Controller { get { return m_Controller; } }
	}
}
