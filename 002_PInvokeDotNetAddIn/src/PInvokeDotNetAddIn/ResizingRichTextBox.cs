/*
 * A rich text box that fits its height to its text, plus a borderless subclass that behaves like a
 * label. While m_Resize is true, every text change and every resize sets the height to the
 * preferred height plus the vertical position of the last character. The handler unhooks itself
 * from Resize while it sets Height, so its own change does not trigger it again. ResizingRichLabel
 * removes the border, shows the normal cursor, hides the selection and passes focus to its parent,
 * so the user can read the text but cannot keep a caret in it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PInvokeDotNetAddIn
{
    public class ResizingRichTextBox : RichTextBox
    {
        /// <summary>
        /// Protected so that the subclass can turn sizing off; it is true while the base
        /// constructor runs, so one sizing pass always happens.
        /// </summary>
        protected bool m_Resize = true;
        private System.ComponentModel.IContainer components = null;

        public ResizingRichTextBox()
        {
            InitializeComponent();
            Resize += new EventHandler(ResizingRichTextBox_SelectionChanged);
            TextChanged += new EventHandler(ResizingRichTextBox_TextChanged);
            // Runs one sizing pass at construction, before any text is set.
            ResizingRichTextBox_SelectionChanged(null, null);
        }

        private void ResizingRichTextBox_TextChanged(object sender, EventArgs e)                                             
        {
            ResizingRichTextBox_SelectionChanged(sender, e);
        }

        private void ResizingRichTextBox_SelectionChanged(object sender, EventArgs e)                              
        {
            if (m_Resize) {
                // PreferredHeight covers one line plus the borders, so adding the top of the last
                // character fits every line; for example, a preferred height of 20 and a last
                // character at Y 45 give 66.
                // Mono throws for GetPositionFromCharIndex(-1), so empty text is measured at the top.
                Point p = TextLength > 0 ? GetPositionFromCharIndex(TextLength - 1) : Point.Empty;
                // Without this unhook, setting Height would raise Resize and run this handler
                // again from inside itself.
                this.Resize -= new EventHandler(ResizingRichTextBox_SelectionChanged);
                this.Height = this.PreferredHeight + p.Y + 1;
                this.Resize += new EventHandler(ResizingRichTextBox_SelectionChanged);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }

    public class ResizingRichLabel : ResizingRichTextBox
    {
        /// <summary>
        /// this() runs first, including the base sizing pass, so the flag only affects later text
        /// changes and resizes.
        /// </summary>
        public ResizingRichLabel(bool resize):this()
        {
            m_Resize = resize;
        }

        private System.ComponentModel.IContainer components = null;

        public ResizingRichLabel()
        {
            InitializeComponent();
            BorderStyle = BorderStyle.None;
            Cursor = Cursors.Default;
            HideSelection = true;
            GotFocus += new EventHandler(ResizingRichLabel_GotFocus);
            SelectionChanged += new EventHandler(ResizingRichLabel_SelectionChanged);
        }

        /// <summary>
        /// Moves focus to the parent, so the control never keeps keyboard focus.
        /// </summary>
        private void ResizingRichLabel_GotFocus(object sender, EventArgs e)                                         
        {
            Parent.Focus();
        }

        private void ResizingRichLabel_SelectionChanged(object sender, EventArgs e)                                              
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
