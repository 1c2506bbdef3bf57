// Stand-in for the DevExpress WinForms library (not served by any package registry here):
// appearances, look-and-feel settings, image collections and tool tips, over WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.Data
{
	public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

	/// <summary>Look-and-feel settings; WinForms draws its own controls, so they are kept, not painted.</summary>
	public class UserLookAndFeel
	{
		private static readonly UserLookAndFeel s_Default = new UserLookAndFeel();

		public static UserLookAndFeel Default
		{
			get { return s_Default; }
		}

		private LookAndFeelStyle m_Style = LookAndFeelStyle.Flat;
		private bool m_UseWindowsXPTheme;
		private bool m_UseDefaultLookAndFeel = true;

		public LookAndFeelStyle Style
		{
			get { return m_UseDefaultLookAndFeel && this != s_Default ? s_Default.Style : m_Style; }
			set { m_Style = value; }
		}

		public bool UseWindowsXPTheme
		{
			get { return m_UseDefaultLookAndFeel && this != s_Default ? s_Default.UseWindowsXPTheme : m_UseWindowsXPTheme; }
			set { m_UseWindowsXPTheme = value; }
		}

		public bool UseDefaultLookAndFeel
		{
			get { return m_UseDefaultLookAndFeel; }
			set { m_UseDefaultLookAndFeel = value; }
		}
	}
}

namespace DevExpress.Utils
{
	public enum WordWrap { Default, Wrap, NoWrap }

	public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }

	public enum HorzAlignment { Default, Near, Center, Far }

	public enum ToolTipType { Default, Standard, SuperTip }

	public class AppearanceOptions
	{
		private readonly AppearanceObject m_Owner;
		private bool m_UseBackColor, m_UseBorderColor, m_UseForeColor, m_UseFont, m_UseTextOptions;

		internal AppearanceOptions(AppearanceObject owner)
		{
			m_Owner = owner;
		}

		public bool UseBackColor { get { return m_UseBackColor; } set { m_UseBackColor = value; m_Owner.OnChanged(); } }
		public bool UseBorderColor { get { return m_UseBorderColor; } set { m_UseBorderColor = value; m_Owner.OnChanged(); } }
		public bool UseForeColor { get { return m_UseForeColor; } set { m_UseForeColor = value; m_Owner.OnChanged(); } }
		public bool UseFont { get { return m_UseFont; } set { m_UseFont = value; m_Owner.OnChanged(); } }
		public bool UseTextOptions { get { return m_UseTextOptions; } set { m_UseTextOptions = value; m_Owner.OnChanged(); } }
	}

	public class TextOptions
	{
		private readonly AppearanceObject m_Owner;
		private WordWrap m_WordWrap;
		private Trimming m_Trimming;

		internal TextOptions(AppearanceObject owner)
		{
			m_Owner = owner;
		}

		public WordWrap WordWrap { get { return m_WordWrap; } set { m_WordWrap = value; m_Owner.OnChanged(); } }
		public Trimming Trimming { get { return m_Trimming; } set { m_Trimming = value; m_Owner.OnChanged(); } }
	}

	/// <summary>Colours, font and text options of one element; the control that owns it applies it on each change.</summary>
	public class AppearanceObject
	{
		private Color m_BackColor = Color.Empty, m_BackColor2 = Color.Empty, m_BorderColor = Color.Empty, m_ForeColor = Color.Empty;
		private Font m_Font;
		private LinearGradientMode m_GradientMode;
		private readonly AppearanceOptions m_Options;
		private readonly TextOptions m_TextOptions;

		public AppearanceObject()
		{
			m_Options = new AppearanceOptions(this);
			m_TextOptions = new TextOptions(this);
		}

		public event EventHandler Changed;

		public Color BackColor { get { return m_BackColor; } set { m_BackColor = value; OnChanged(); } }
		public Color BackColor2 { get { return m_BackColor2; } set { m_BackColor2 = value; OnChanged(); } }
		public Color BorderColor { get { return m_BorderColor; } set { m_BorderColor = value; OnChanged(); } }
		public Color ForeColor { get { return m_ForeColor; } set { m_ForeColor = value; OnChanged(); } }
		public LinearGradientMode GradientMode { get { return m_GradientMode; } set { m_GradientMode = value; OnChanged(); } }

		public Font Font
		{
			get { return m_Font ?? Control.DefaultFont; }
			set { m_Font = value; OnChanged(); }
		}

		public AppearanceOptions Options
		{
			get { return m_Options; }
		}

		public TextOptions TextOptions
		{
			get { return m_TextOptions; }
		}

		internal void OnChanged()
		{
			EventHandler handler = Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>Sets the colours and font this appearance uses on a control.</summary>
		internal void ApplyTo(Control control)
		{
			if (m_Options.UseBackColor && !m_BackColor.IsEmpty)
				control.BackColor = m_BackColor;
			if (m_Options.UseForeColor && !m_ForeColor.IsEmpty)
				control.ForeColor = m_ForeColor;
			if (m_Options.UseFont && m_Font != null)
				control.Font = m_Font;
		}

		/// <summary>Sets the colours and font this appearance uses on a grid or tree cell style.</summary>
		internal void ApplyTo(DataGridViewCellStyle style, bool selection)
		{
			if (m_Options.UseBackColor && !m_BackColor.IsEmpty)
			{
				if (selection)
					style.SelectionBackColor = m_BackColor;
				else
					style.BackColor = m_BackColor;
			}
			if (m_Options.UseForeColor && !m_ForeColor.IsEmpty)
			{
				if (selection)
					style.SelectionForeColor = m_ForeColor;
				else
					style.ForeColor = m_ForeColor;
			}
			if (m_Options.UseFont && m_Font != null)
				style.Font = m_Font;
		}
	}

	public class SerializableAppearanceObject : AppearanceObject
	{
	}

	public struct KeyShortcut
	{
		private readonly Keys m_Key;

		public KeyShortcut(Keys key)
		{
			m_Key = key;
		}

		public Keys Key
		{
			get { return m_Key; }
		}
	}

	/// <summary>
	/// The images of an <see cref="ImageCollection"/> as a .resx stores them: from a string, a list of
	/// base64 images separated by ';'; from bytes, one image strip cut into squares of its height.
	/// </summary>
	[TypeConverter(typeof(ImageCollectionStreamerConverter))]
	public class ImageCollectionStreamer
	{
		private readonly List<Image> m_Images = new List<Image>();

		public ImageCollectionStreamer(IEnumerable<Image> images)
		{
			m_Images.AddRange(images);
		}

		public IList<Image> Images
		{
			get { return m_Images; }
		}

		/// <summary>
		/// Squares are cut from the left and a leftover narrower than the height is dropped: a 40
		/// by 16 strip gives two 16 by 16 images, and its last 8 columns are lost. A strip of
		/// height 0 gives no images.
		/// </summary>
		internal static ImageCollectionStreamer FromStrip(byte[] data)
		{
			List<Image> images = new List<Image>();
			using (Bitmap strip = new Bitmap(new MemoryStream(data)))
			{
				int size = strip.Height;
				for (int x = 0; size > 0 && x + size <= strip.Width; x += size)
					images.Add(strip.Clone(new Rectangle(x, 0, size, size), strip.PixelFormat));
			}
			return new ImageCollectionStreamer(images);
		}

		internal static ImageCollectionStreamer FromList(string text)
		{
			List<Image> images = new List<Image>();
			foreach (string part in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				images.Add(new Bitmap(new MemoryStream(Convert.FromBase64String(part.Trim()))));
			return new ImageCollectionStreamer(images);
		}
	}

	public class ImageCollectionStreamerConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || sourceType == typeof(byte[]) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is byte[])
				return ImageCollectionStreamer.FromStrip((byte[])value);
			if (value is string)
				return ImageCollectionStreamer.FromList((string)value);
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>A list of images shared by controls, as a WinForms <see cref="ImageList"/> can hold them.</summary>
	public class ImageCollection : Component, ISupportInitialize
	{
		private readonly List<Image> m_Images = new List<Image>();
		private ImageList m_ImageList;

		public ImageCollection()
		{
		}

		public ImageCollection(IContainer container)
		{
			container.Add(this);
		}

		public IList<Image> Images
		{
			get { return m_Images; }
		}

		public ImageCollectionStreamer ImageStream
		{
			get { return new ImageCollectionStreamer(m_Images); }
			set
			{
				m_Images.Clear();
				if (value != null)
					m_Images.AddRange(value.Images);
				m_ImageList = null;
			}
		}

		/// <summary>The images as an <see cref="ImageList"/> (sized by the first image) for WinForms controls.</summary>
		internal ImageList ToImageList()
		{
			// The list is built on the first call and kept. Images added to Images after that do
			// not reach it; only setting ImageStream clears it, so the next call rebuilds it.
			if (m_ImageList == null)
			{
				m_ImageList = new ImageList();
				m_ImageList.ColorDepth = ColorDepth.Depth32Bit;
				if (m_Images.Count > 0)
					m_ImageList.ImageSize = m_Images[0].Size;
				foreach (Image image in m_Images)
					m_ImageList.Images.Add(image);
			}
			return m_ImageList;
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_ImageList != null)
				m_ImageList.Dispose();
			base.Dispose(disposing);
		}
	}

	public class ToolTipItem
	{
		private string m_Text = string.Empty;

		public string Text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}

	public class SuperToolTipSetupArgs
	{
		private readonly ToolTipItem m_Title = new ToolTipItem();
		private readonly ToolTipItem m_Contents = new ToolTipItem();

		public ToolTipItem Title
		{
			get { return m_Title; }
		}

		public ToolTipItem Contents
		{
			get { return m_Contents; }
		}
	}

	public class SuperToolTip
	{
		private string m_Text = string.Empty;

		/// <summary>
		/// Title and contents become one plain string, the title on its own line, while the library
		/// shows them as separate formatted items of the tip.
		/// </summary>
		public void Setup(SuperToolTipSetupArgs args)
		{
			m_Text = args.Title.Text.Length == 0 ? args.Contents.Text : args.Title.Text + "\r\n" + args.Contents.Text;
		}

		/// <summary>The text the tip shows.</summary>
		public string Text
		{
			get { return m_Text; }
		}
	}

	public class ToolTipControlInfo
	{
		private object m_Object;
		private SuperToolTip m_SuperTip;
		private string m_Text;

		/// <summary>What the tip is for: while it stays the same, the shown tip stays.</summary>
		public object Object { get { return m_Object; } set { m_Object = value; } }
		public SuperToolTip SuperTip { get { return m_SuperTip; } set { m_SuperTip = value; } }
		public string Text { get { return m_Text; } set { m_Text = value; } }
	}

	public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
	{
		private readonly Control m_SelectedControl;
		private readonly Point m_ControlMousePosition;
		private ToolTipControlInfo m_Info;

		public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point controlMousePosition)
		{
			m_SelectedControl = control;
			m_ControlMousePosition = controlMousePosition;
		}

		public Control SelectedControl { get { return m_SelectedControl; } }
		public Point ControlMousePosition { get { return m_ControlMousePosition; } }
		public ToolTipControlInfo Info { get { return m_Info; } set { m_Info = value; } }
	}

	public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

	/// <summary>
	/// Shows tool tips over the controls it serves: as the mouse moves it asks GetActiveObjectInfo
	/// what to show, and shows it with a WinForms <see cref="ToolTip"/>.
	/// </summary>
	public class ToolTipController : Component
	{
		private readonly ToolTip m_ToolTip = new ToolTip();
		private readonly Dictionary<Control, SuperToolTip> m_SuperTips = new Dictionary<Control, SuperToolTip>();
		private readonly List<Control> m_Controls = new List<Control>();
		private object m_ShownObject;
		/// <summary>
		/// This is stored but never read: every tip, a super tip included, shows as plain text in a
		/// WinForms ToolTip.
		/// </summary>
		private ToolTipType m_ToolTipType;

		public ToolTipController()
		{
		}

		public ToolTipController(IContainer container)
		{
			container.Add(this);
		}

		public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

		public int AutoPopDelay
		{
			get { return m_ToolTip.AutoPopDelay; }
			set { m_ToolTip.AutoPopDelay = value; }
		}

		public int ReshowDelay
		{
			get { return m_ToolTip.ReshowDelay; }
			set { m_ToolTip.ReshowDelay = value; }
		}

		public ToolTipType ToolTipType
		{
			get { return m_ToolTipType; }
			set { m_ToolTipType = value; }
		}

		/// <summary>A fixed tip for <paramref name="control"/>; null takes it away.</summary>
		public void SetSuperTip(Control control, SuperToolTip tip)
		{
			if (tip == null)
			{
				m_SuperTips.Remove(control);
				m_ToolTip.SetToolTip(control, null);
				return;
			}
			m_SuperTips[control] = tip;
			// The tip's text is copied now, so a later Setup on the same SuperToolTip does not
			// change the shown text until SetSuperTip is called again.
			m_ToolTip.SetToolTip(control, tip.Text);
		}

		/// <summary>Starts serving a control: its mouse moves ask for the tip to show.</summary>
		internal void Attach(Control control)
		{
			if (control == null || m_Controls.Contains(control))
				return;
			m_Controls.Add(control);
			control.MouseMove += Control_MouseMove;
			control.MouseLeave += Control_MouseLeave;
		}

		internal void Detach(Control control)
		{
			if (control == null || !m_Controls.Remove(control))
				return;
			control.MouseMove -= Control_MouseMove;
			control.MouseLeave -= Control_MouseLeave;
		}

		private void Control_MouseMove(object sender, MouseEventArgs e)
		{
			Control control = (Control)sender;
			ToolTipControllerGetActiveObjectInfoEventHandler handler = GetActiveObjectInfo;
			if (handler == null)
				return;
			ToolTipControllerGetActiveObjectInfoEventArgs args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, e.Location);
			handler(this, args);
			ToolTipControlInfo info = args.Info;
			if (info == null)
			{
				Hide(control);
				return;
			}
			if (m_ShownObject != null && m_ShownObject.Equals(info.Object))
				return;
			m_ShownObject = info.Object;
			string text = info.SuperTip != null ? info.SuperTip.Text : info.Text;
			m_ToolTip.Show(text ?? string.Empty, control, e.X + 12, e.Y + 18, AutoPopDelay);
		}

		private void Control_MouseLeave(object sender, EventArgs e)
		{
			Hide((Control)sender);
		}

		private void Hide(Control control)
		{
			if (m_ShownObject == null)
				return;
			m_ShownObject = null;
			m_ToolTip.Hide(control);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (Control control in m_Controls.ToArray())
					Detach(control);
				m_ToolTip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
