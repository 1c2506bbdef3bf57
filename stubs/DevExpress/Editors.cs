// Stand-in for the DevExpress WinForms library (not served by any package registry here):
// forms, buttons, labels, panels, editors and tab pages, each over the nearest WinForms control.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }

	public enum PopupBorderStyles { Default, NoBorder, Simple, Flat, Style3D }

	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

	public enum ButtonPredefines { Glyph, Combo, DropDown, Ellipsis }

	public enum PopupCloseMode { Normal, Cancel, Immediate }

	public class EditorButton
	{
		private readonly ButtonPredefines m_Kind;
		private readonly string m_Caption;
		private readonly bool m_Enabled, m_Visible;
		private readonly Image m_Image;

		/// <summary>
		/// Only kind, caption, enabled, visible and image are kept in this stub; width, isLeft,
		/// imageAlignment, shortcut and appearance are ignored, unlike DevExpress, where they set
		/// the button's properties of those names.
		/// </summary>
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
			HorzAlignment imageAlignment, Image image, KeyShortcut shortcut, AppearanceObject appearance)
		{
			m_Kind = kind;
			m_Caption = caption;
			m_Enabled = enabled;
			m_Visible = visible;
			m_Image = image;
		}

		public ButtonPredefines Kind { get { return m_Kind; } }
		public string Caption { get { return m_Caption; } }
		public bool Enabled { get { return m_Enabled; } }
		public bool Visible { get { return m_Visible; } }
		public Image Image { get { return m_Image; } }
	}

	public class EditorButtonCollection : Collection<EditorButton>
	{
		public void AddRange(EditorButton[] buttons)
		{
			foreach (EditorButton button in buttons)
				Add(button);
		}
	}

	/// <summary>The items of a <see cref="ComboBoxEdit"/>: its WinForms combo box's items.</summary>
	public class ComboBoxItemCollection : IEnumerable
	{
		private readonly ComboBox m_Owner;

		internal ComboBoxItemCollection(ComboBox owner)
		{
			m_Owner = owner;
		}

		public int Count
		{
			get { return m_Owner.Items.Count; }
		}

		public object this[int index]
		{
			get { return m_Owner.Items[index]; }
		}

		public int Add(object item)
		{
			return m_Owner.Items.Add(item);
		}

		public void Clear()
		{
			m_Owner.Items.Clear();
		}

		public void BeginUpdate()
		{
			m_Owner.BeginUpdate();
		}

		public void EndUpdate()
		{
			m_Owner.EndUpdate();
		}

		public IEnumerator GetEnumerator()
		{
			return m_Owner.Items.GetEnumerator();
		}
	}

	public class ClosedEventArgs : EventArgs
	{
		private readonly PopupCloseMode m_CloseMode;

		public ClosedEventArgs(PopupCloseMode closeMode)
		{
			m_CloseMode = closeMode;
		}

		public PopupCloseMode CloseMode
		{
			get { return m_CloseMode; }
		}
	}

	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
	/// <summary>The settings of an editor; the editor (or grid column) that uses it applies them.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		private readonly AppearanceObject m_Appearance = new AppearanceObject();
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();
		private string m_Name = string.Empty;
		private bool m_AllowFocused = true;
		private bool m_ReadOnly;
		private BorderStyles m_BorderStyle;

		public event EventHandler PropertiesChanged;

		public string Name { get { return m_Name; } set { m_Name = value; } }
		public AppearanceObject Appearance { get { return m_Appearance; } }
		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }
		public bool AllowFocused { get { return m_AllowFocused; } set { m_AllowFocused = value; OnPropertiesChanged(); } }
		public bool ReadOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; OnPropertiesChanged(); } }
		public BorderStyles BorderStyle { get { return m_BorderStyle; } set { m_BorderStyle = value; OnPropertiesChanged(); } }

		protected void OnPropertiesChanged()
		{
			EventHandler handler = PropertiesChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public virtual void BeginInit()
		{
		}

		public virtual void EndInit()
		{
			OnPropertiesChanged();
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
	}

	/// <summary>Check box cells: the grid raises CheckedChanged with the cell's <see cref="CheckEdit"/> as sender.</summary>
	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private string m_Caption = string.Empty;

		public event EventHandler CheckedChanged;

		public string Caption { get { return m_Caption; } set { m_Caption = value; } }

		internal void RaiseCheckedChanged(CheckEdit editor)
		{
			EventHandler handler = CheckedChanged;
			if (handler != null)
				handler(editor, EventArgs.Empty);
		}
	}

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		private ContentAlignment m_PictureAlignment = ContentAlignment.MiddleCenter;
		private bool m_ShowMenu = true;

		/// <summary>
		/// PictureAlignment raises PropertiesChanged, but the picture stays centred in this stub,
		/// and ShowMenu is kept without any menu being shown, unlike DevExpress, which aligns the
		/// picture and offers a context menu.
		/// </summary>
		public ContentAlignment PictureAlignment { get { return m_PictureAlignment; } set { m_PictureAlignment = value; OnPropertiesChanged(); } }
		public bool ShowMenu { get { return m_ShowMenu; } set { m_ShowMenu = value; } }
	}

	public class RepositoryItemComboBox : RepositoryItem
	{
		private readonly ComboBoxItemCollection m_Items;
		/// <summary>
		/// The buttons, ButtonsStyle and PopupBorderStyle are stored but never shown or applied to
		/// the combo box in this stub, unlike DevExpress, where the editor draws its buttons.
		/// </summary>
		private readonly EditorButtonCollection m_Buttons = new EditorButtonCollection();
		private readonly ComboBox m_Owner;
		private BorderStyles m_ButtonsStyle;
		private PopupBorderStyles m_PopupBorderStyle;
		private TextEditStyles m_TextEditStyle;

		internal RepositoryItemComboBox(ComboBox owner)
		{
			m_Owner = owner;
			m_Items = new ComboBoxItemCollection(owner);
		}

		public ComboBoxItemCollection Items { get { return m_Items; } }
		public EditorButtonCollection Buttons { get { return m_Buttons; } }
		public BorderStyles ButtonsStyle { get { return m_ButtonsStyle; } set { m_ButtonsStyle = value; } }
		public PopupBorderStyles PopupBorderStyle { get { return m_PopupBorderStyle; } set { m_PopupBorderStyle = value; } }
		public int DropDownRows { get { return m_Owner.MaxDropDownItems; } set { m_Owner.MaxDropDownItems = Math.Max(1, value); } }
		public bool Sorted { get { return m_Owner.Sorted; } set { m_Owner.Sorted = value; } }

		/// <summary>HideTextEditor: the text can be chosen from the list only, never typed.</summary>
		public TextEditStyles TextEditStyle { get { return m_TextEditStyle; } set { m_TextEditStyle = value; } }
	}

	public class RepositoryItemCollection : Collection<RepositoryItem>
	{
		public void AddRange(RepositoryItem[] items)
		{
			foreach (RepositoryItem item in items)
				Add(item);
		}
	}
}

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
		/// <summary>
		/// The look and feel is kept but never applied in this stub, unlike DevExpress, where it
		/// chooses the skin and style the form is painted with.
		/// </summary>
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();

		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }
	}

	public class XtraUserControl : UserControl
	{
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();

		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }
	}

	public class SimpleButton : Button
	{
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();

		public SimpleButton()
		{
			ImageAlign = ContentAlignment.MiddleLeft;
			TextImageRelation = TextImageRelation.ImageBeforeText;
		}

		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }
	}

	public class LabelControl : Label
	{
		private readonly AppearanceObject m_Appearance = new AppearanceObject();

		public LabelControl()
		{
			AutoSize = true;
			m_Appearance.Changed += Appearance_Changed;
		}

		public AppearanceObject Appearance { get { return m_Appearance; } }

		private void Appearance_Changed(object sender, EventArgs e)
		{
			m_Appearance.ApplyTo(this);
			if (m_Appearance.Options.UseTextOptions)
				AutoEllipsis = m_Appearance.TextOptions.Trimming != Trimming.None && m_Appearance.TextOptions.Trimming != Trimming.Default;
		}
	}

	public class PanelControl : Panel, ISupportInitialize
	{
		private readonly AppearanceObject m_Appearance = new AppearanceObject();
		private BorderStyles m_BorderStyle;

		public PanelControl()
		{
			m_Appearance.Changed += Appearance_Changed;
			BorderStyle = BorderStyles.Default;
		}

		public AppearanceObject Appearance { get { return m_Appearance; } }

		public new BorderStyles BorderStyle
		{
			get { return m_BorderStyle; }
			set
			{
				m_BorderStyle = value;
				base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
					: value == BorderStyles.Style3D || value == BorderStyles.Default ? System.Windows.Forms.BorderStyle.Fixed3D
					: System.Windows.Forms.BorderStyle.FixedSingle;
			}
		}

		private void Appearance_Changed(object sender, EventArgs e)
		{
			m_Appearance.ApplyTo(this);
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}

	public class SplitterControl : Splitter
	{
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();

		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }
	}

	public class CheckEdit : CheckBox
	{
		private readonly RepositoryItemCheckEdit m_Properties = new RepositoryItemCheckEdit();

		public RepositoryItemCheckEdit Properties { get { return m_Properties; } }
	}

	public class PictureEdit : PictureBox
	{
		private readonly RepositoryItemPictureEdit m_Properties = new RepositoryItemPictureEdit();

		public PictureEdit()
		{
			SizeMode = PictureBoxSizeMode.CenterImage;
			m_Properties.PropertiesChanged += Properties_Changed;
			m_Properties.Appearance.Changed += Properties_Changed;
		}

		public RepositoryItemPictureEdit Properties { get { return m_Properties; } }

		/// <summary>The picture: an <see cref="Image"/>, or the bytes of one.</summary>
		public object EditValue
		{
			get { return Image; }
			set
			{
				byte[] data = value as byte[];
				Image = data != null ? Image.FromStream(new System.IO.MemoryStream(data)) : value as Image;
			}
		}

		private void Properties_Changed(object sender, EventArgs e)
		{
			m_Properties.Appearance.ApplyTo(this);
			if (m_Properties.BorderStyle == BorderStyles.NoBorder)
				BorderStyle = System.Windows.Forms.BorderStyle.None;
			SetStyle(ControlStyles.Selectable, m_Properties.AllowFocused);
		}
	}

	/// <summary>
	/// A drop-down list over a WinForms <see cref="ComboBox"/>. Its edit value may be a text that is not
	/// among the items (shown in the edit part); with HideTextEditor nothing can be typed there.
	/// </summary>
	public class ComboBoxEdit : ComboBox
	{
		private readonly RepositoryItemComboBox m_Properties;
		private object m_EditValue;
		private BorderStyles m_BorderStyle;

		public ComboBoxEdit()
		{
			DropDownStyle = ComboBoxStyle.DropDown;
			m_Properties = new RepositoryItemComboBox(this);
			m_Properties.Appearance.Changed += Appearance_Changed;
		}

		public RepositoryItemComboBox Properties { get { return m_Properties; } }

		public event ClosedEventHandler Closed;

		public object EditValue
		{
			get { return m_EditValue; }
			set
			{
				string text = value == null ? string.Empty : value.ToString();
				if (Text != text)
					Text = text;
				// after the text: a text equal to an item's selects that item, which sets the edit value too
				m_EditValue = value;
			}
		}

		/// <summary>A see-through colour is shown as it looks over the parent: a WinForms combo box can not be see-through.</summary>
		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				if (value.A < 255 && !value.IsEmpty)
				{
					Color under = Parent != null ? Parent.BackColor : SystemColors.Window;
					value = Color.FromArgb((value.R * value.A + under.R * (255 - value.A)) / 255,
						(value.G * value.A + under.G * (255 - value.A)) / 255, (value.B * value.A + under.B * (255 - value.A)) / 255);
				}
				base.BackColor = value;
			}
		}

		public bool IsPopupOpen
		{
			get { return DroppedDown; }
		}

		public BorderStyles BorderStyle
		{
			get { return m_BorderStyle; }
			set
			{
				m_BorderStyle = value;
				FlatStyle = value == BorderStyles.NoBorder ? FlatStyle.Flat : FlatStyle.Standard;
			}
		}

		/// <summary>The size that shows the widest of the items and the edit value, with the drop-down button.</summary>
		public Size CalcBestSize()
		{
			int width = TextRenderer.MeasureText(Text ?? string.Empty, Font).Width;
			foreach (object item in Items)
				width = Math.Max(width, TextRenderer.MeasureText(GetItemText(item), Font).Width);
			return new Size(width + SystemInformation.VerticalScrollBarWidth + 8, PreferredHeight);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			m_EditValue = SelectedItem;
			base.OnSelectedIndexChanged(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (m_Properties.TextEditStyle != TextEditStyles.Standard)
				e.Handled = true;
			base.OnKeyPress(e);
		}

		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed(e);
			// The close mode is always Normal in this stub, even when the list is cancelled, as
			// with Escape, unlike DevExpress, which reports Cancel then.
			ClosedEventHandler handler = Closed;
			if (handler != null)
				handler(this, new ClosedEventArgs(PopupCloseMode.Normal));
		}

		private void Appearance_Changed(object sender, EventArgs e)
		{
			m_Properties.Appearance.ApplyTo(this);
		}
	}
}

namespace DevExpress.XtraTab
{
	public class XtraTabPage : TabPage
	{
		private readonly PageAppearance m_Appearance;

		public XtraTabPage()
		{
			m_Appearance = new PageAppearance(this);
		}

		public PageAppearance Appearance { get { return m_Appearance; } }

		public class PageAppearance
		{
			private readonly AppearanceObject m_PageClient = new AppearanceObject();

			internal PageAppearance(Control page)
			{
				m_PageClient.Changed += delegate { m_PageClient.ApplyTo(page); };
			}

			public AppearanceObject PageClient { get { return m_PageClient; } }
		}
	}

	public class XtraTabControl : TabControl, ISupportInitialize
	{
		public XtraTabPage SelectedTabPage
		{
			get { return SelectedTab as XtraTabPage; }
			set { SelectedTab = value; }
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}
	}
}
