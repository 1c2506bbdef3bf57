/*
 * A tab page that shows one signature text with an Insert button and a link to the function's web
 * page above it. The parameterless constructor builds the layout by hand: an inner panel inset 5
 * pixels by the tab's own Padding and resize handler, a read-only text box filling that panel, and
 * a PaddedPanel docked at the top that holds the button on the left and the link on the right. The
 * signature constructor fills the text, stores the URL in the link's Tag and keeps the signature
 * for Insert. The alternate-API constructor shows plain text and hides Insert. Clicks go to
 * SearchController.InsertSignature and SearchController.OpenUrl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PInvokeDotNetAddIn.PInvoke;

namespace PInvokeDotNetAddIn
{
    public class SignatureTab : TabPage
    {
		/// <summary>
		/// Stays null for the alternate-API tab, which is why the Insert handler checks it.
		/// </summary>
		private SignatureInfo signature = null;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// The namespace's own Padding class, not the Windows Forms one.
        /// </summary>
        private Padding padding = new Padding(0);
        private PaddedPanel panel2;
        private System.Windows.Forms.RichTextBox signatureTextBox;
		private System.Windows.Forms.Button insertButton;
		private System.Windows.Forms.LinkLabel pinvokedotnetLink;
        private System.ComponentModel.IContainer components = null;
        
        public SignatureTab(string function, SignatureInfo signature) : this()
        {
			// A '|' in the stored signature marks a line break, so "a|b" shows as two lines.
			this.signatureTextBox.Text = signature.Signature.Replace('|', '\n');
			// The URL is kept as the link's Tag and read back with ToString when the link is
			// clicked.
			this.pinvokedotnetLink.Tag = signature.Url;
            this.Text = function;
			this.signature = signature;
        }

		public SignatureTab(string alternateManagedAPI, string linkUrl) : this()
		{
			this.signatureTextBox.Text = alternateManagedAPI;
			this.pinvokedotnetLink.Tag = linkUrl;
			this.Text = "Alternate Managed API";
			this.insertButton.Visible = false;
		}

        public SignatureTab()
        {
            // InitializeComponent only creates the components container; every visible control is
            // built below.
            InitializeComponent();
            
            panel1 = new Panel();
            // A DllNotFoundException from this call is ignored, so the tab is still built when a
            // native library is missing.
            try {
                InsertForm.InvokeStaticConstructor();
            }
            catch(System.DllNotFoundException){}

            Controls.Add(panel1);
            this.Resize += new EventHandler(PaddableTab_Resize);
            // Set after panel1 exists, because the setter sizes it; for example, a 300 by 200 tab
            // gives panel1 290 by 190 at (5, 5).
            Padding = new Padding(5);

            signatureTextBox = new RichTextBox();
            signatureTextBox.Text = "This is a signature";
            signatureTextBox.Location = new System.Drawing.Point(0, 0);
            signatureTextBox.Size = new System.Drawing.Size(50, 50);
            signatureTextBox.Dock = DockStyle.Fill;
            signatureTextBox.ReadOnly = true;
            signatureTextBox.BackColor = SystemColors.Window;                                         
            panel1.Controls.Add(this.signatureTextBox);

            panel2 = new PaddedPanel();
            panel2.Dock = DockStyle.Top;
            panel2.Padding = new Padding(0, 0, 0, 5);
            // Added after the Fill text box, because docking is laid out starting from the
            // last-added control; panel2 therefore takes the top strip and the text box fills what
            // is left.
            panel1.Controls.Add(panel2);

            insertButton = new Button();
            insertButton.Text = "&Insert";
            insertButton.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // Added through PaddedPanel.Controls, so the button goes into the inner panel and sits
            // inside the padding.
            panel2.Controls.Add(insertButton);
            insertButton.Location = new Point(0, 0);
            insertButton.Click += new EventHandler(insertButton_Click);

            pinvokedotnetLink = new LinkLabel();
            pinvokedotnetLink.Text = "Go to function on PInvoke.net";
            pinvokedotnetLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pinvokedotnetLink.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            pinvokedotnetLink.Height = insertButton.Height;
            pinvokedotnetLink.Width = panel2.Width;
            // With Width equal to panel2's width, Left comes out as 0, so the link spans the strip
            // with its text aligned right; the Right anchor keeps that edge in place as the strip
            // widens.
            pinvokedotnetLink.Left = panel2.Width - pinvokedotnetLink.Width;
            pinvokedotnetLink.LinkClicked += new LinkLabelLinkClickedEventHandler(pInvokeLink_LinkClicked);
            panel2.Controls.Add(pinvokedotnetLink);
            // The 5-pixel bottom padding is added so that the inner panel is exactly the button's
            // height, leaving a gap above the text box.
            panel2.Height = insertButton.Height + panel2.Padding.Vertical;
        }

        private void insertButton_Click(object sender, EventArgs e)
        {
            if(signature != null)
            {
                SearchController.InsertSignature(signature);
            }
        }

        private void pInvokeLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SearchController.OpenUrl(pinvokedotnetLink.Tag.ToString());
        }

        /// <summary>
        /// The same inset arithmetic as PaddedPanel, applied to panel1 inside the tab.
        /// </summary>
        private void PaddableTab_Resize(object sender, EventArgs e)
        {
            panel1.Size = new System.Drawing.Size(Size.Width - Padding.Horizontal,
                Size.Height - Padding.Vertical);
            panel1.Location = new System.Drawing.Point(Padding.Left, Padding.Top);
        }
        
        /// <summary>
        /// This hides TabPage's own Padding, so Windows Forms layout ignores it; the inset is
        /// applied only through this setter and the resize handler.
        /// </summary>
        public Padding Padding
        {
            get
            {
                return padding;
            }
            set
            {
               padding = value;
               PaddableTab_Resize(this, new EventArgs());
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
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
