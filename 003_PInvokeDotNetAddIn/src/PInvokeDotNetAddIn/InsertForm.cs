/*
 * A search dialog: the user enters a function or module name, matches appear in a tree as module
 * nodes with function children, and picking a function shows its summary and one tab per
 * signature. The button, the tree and the language combo hand work to SearchController, and the
 * internal methods take results back in. SetViewState switches the right-hand panes, and
 * ChangeStatus shows or hides the two busy animations. ChangeStatus also keeps the previous status
 * in m_Status, which decides the view once work ends. The constructor stores itself as the static
 * Singleton.
 */
namespace PInvokeDotNetAddIn {
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	public sealed partial class InsertForm : Form {
        #region Vairables

        /// <summary>
        /// Restored by ResetSearch; it equals the text the designer first puts in m_SearchBox.
        /// </summary>
        private const string c_StartText = "Function or module name";

        #endregion

        #region UI controls

        private TreeView m_ResultsTree;
        private TextBox m_SearchBox;
        private Button m_SearchButton;
        private Panel m_BottomPanel;
        private Label m_GetANTSLabel;
        private Button m_CloseButton;
        private PaddedPanel m_ResultsPanel;
        private Panel m_SignaturePanel;
        private TabControl m_SignatureTabs;
        private SignatureTab m_SampleTab;
        private Panel m_SummaryPadding;
        private TextBox m_Summary;
        private LinkLabel m_GetANTSLink;
        private Label m_SignaturePanelLabel;
        private Label m_SearchResultsLabel;
        private LinkLabel m_PInvokeLink;
        private PictureBox m_SearchingAnimation;
        private PictureBox m_ZalriLioLogo;
        private ComboBox m_LanguageCombo;
        private Label m_SignaturePanelNoTabsLabel;
        private Label m_LanguageComboLabel;
        private System.ComponentModel.Container components = null;
        ResizingRichLabel m_StatusText;
        private PictureBox m_GettingSignatureAnimation;
        /// <summary>
        /// The status passed to the previous ChangeStatus call, read when NoWorkToDo arrives.
        /// </summary>
        private PInvoke.WorkerStatus m_Status = PInvoke.WorkerStatus.NoWorkToDo;

        #endregion

        #region DLL Imports

        /// <summary>
        /// Missing UxTheme makes the call throw DllNotFoundException, which the constructor
        /// catches.
        /// </summary>
        [DllImport("UxTheme")]
        internal extern static bool IsThemeActive();

        #endregion

        #region Singleton

        /// <summary>
        /// Returns the most recently constructed form, or null before any is built.
        /// </summary>
        public static InsertForm Singleton {
            get { return s_Singleton; }
        }
        static InsertForm s_Singleton;

        #endregion 

        public InsertForm() {
            s_Singleton = this;

            //
            // Required for Windows Form Designer support
            //  
            InitializeComponent();
			
            // Combo index and Language are converted by plain casts here and in the handlers, so
            // the item order must line up with the enum values. This assignment fires
            // SelectedIndexChanged, which is wired in InitializeComponent. SelectedValueChanged is
            // subscribed further down, so it is not raised here.
            m_LanguageCombo.SelectedIndex = (int)SearchController.DetectLanguage();

            // Hides the summary, signatures, status text and animations until the first search.
            SetViewState(0);

            //
            // Provides a padding area around the main content
            //
            m_ResultsPanel.Padding = new Padding(0);

            //
            // Allow the enter key to start the search
            //
            AcceptButton = m_SearchButton;

            //
            // Handle content changes
            //
            m_StatusText.LinkClicked += new LinkClickedEventHandler(m_StatusText_LinkClicked);
            // Each activation puts focus back in the search box.
            Activated += new EventHandler(InsertForm_Activated);
            m_Summary.TextChanged += new EventHandler(m_Summary_TextChanged);
            m_Summary.Resize += new EventHandler(m_Summary_TextChanged);
            m_LanguageCombo.SelectedValueChanged += new EventHandler(m_LanguageCombo_SelectedValueChanged);

            //
            // ZalriLio link
            //
            m_ZalriLioLogo.Click += new EventHandler(ZalriLioLogo_Click);

            //
            // New style
            //
            try {
                // On a themed desktop the status text takes the window background instead of the
                // control colour.
                if (IsThemeActive()) {
                    m_StatusText.BackColor = SystemColors.Window;		
                }
            } catch (DllNotFoundException) {
                /* Ignore */
            }
        }

        /// <summary>
        /// Shows a vertical scroll bar only when the last character's top plus one line height
        /// passes the box height. Example: with a height of 105, Y = 90 and PreferredHeight = 20,
        /// 110 &gt; 105, so the bar is shown. Both handlers are detached first so that setting
        /// ScrollBars, which can change the layout, cannot re-enter this method.
        /// </summary>
        private void m_Summary_TextChanged(object e, EventArgs s) {
            m_Summary.TextChanged -= new EventHandler(m_Summary_TextChanged);
            m_Summary.Resize -= new EventHandler(m_Summary_TextChanged);

            // Mono throws for GetPositionFromCharIndex(-1), so an empty summary is not measured.
            if (m_Summary.Text.Length > 0 && m_Summary.GetPositionFromCharIndex(m_Summary.Text.Length - 1).Y + m_Summary.PreferredHeight > m_Summary.Height) {
                m_Summary.ScrollBars = ScrollBars.Vertical;
            } else {
                m_Summary.ScrollBars = ScrollBars.None;
            }

            // Reattached for later text and size changes.
            m_Summary.TextChanged += new EventHandler(m_Summary_TextChanged);
            m_Summary.Resize += new EventHandler(m_Summary_TextChanged);
		}

        private void ZalriLioLogo_Click(object e, EventArgs s) {
            SearchController.OpenUrl("http://www.tools-vendor.example/about/network.htm");
        }

		/// <summary>
		/// Reloads the current selection in the new language; SelectedNode may be null, and the
		/// selection handler ignores that.
		/// </summary>
		private void m_LanguageCombo_SelectedValueChanged(object e, EventArgs s) {
			if (m_LanguageCombo.SelectedIndex >= 0) {
				m_ResultsTree_AfterSelect(e, new TreeViewEventArgs(m_ResultsTree.SelectedNode));
			}
		}

		private void m_StatusText_LinkClicked(object e, LinkClickedEventArgs s) {
			if (s.LinkText.ToLower().StartsWith("http://")) {
				SearchController.OpenUrl(s.LinkText);
			}
		}

		private void InsertForm_Activated(object e, EventArgs s) {
			m_SearchBox.Focus();		
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager manager = new System.ComponentModel.ComponentResourceManager(typeof(InsertForm));
			this.m_ResultsTree = new System.Windows.Forms.TreeView();
			this.m_SearchBox = new System.Windows.Forms.TextBox();
			this.m_SearchButton = new System.Windows.Forms.Button();
			this.m_BottomPanel = new System.Windows.Forms.Panel();
			this.m_GetANTSLink = new System.Windows.Forms.LinkLabel();
			this.m_CloseButton = new System.Windows.Forms.Button();
			this.m_GetANTSLabel = new System.Windows.Forms.Label();
			this.m_SearchResultsLabel = new System.Windows.Forms.Label();
			this.m_SignaturePanelLabel = new System.Windows.Forms.Label();
			this.m_PInvokeLink = new System.Windows.Forms.LinkLabel();
			this.m_SearchingAnimation = new System.Windows.Forms.PictureBox();
			this.m_ZalriLioLogo = new System.Windows.Forms.PictureBox();
			this.m_LanguageCombo = new System.Windows.Forms.ComboBox();
			this.m_LanguageComboLabel = new System.Windows.Forms.Label();
			this.m_ResultsPanel = new PInvokeDotNetAddIn.PaddedPanel();
			this.m_GettingSignatureAnimation = new System.Windows.Forms.PictureBox();
			this.m_SignaturePanel = new System.Windows.Forms.Panel();
			this.m_SignatureTabs = new System.Windows.Forms.TabControl();
			this.m_SignaturePanelNoTabsLabel = new System.Windows.Forms.Label();
			this.m_SampleTab = new PInvokeDotNetAddIn.SignatureTab();
			this.m_StatusText = new PInvokeDotNetAddIn.ResizingRichLabel(false);
			this.m_SummaryPadding = new System.Windows.Forms.Panel();
			this.m_Summary = new System.Windows.Forms.TextBox();
			this.m_BottomPanel.SuspendLayout();
			this.m_ResultsPanel.SuspendLayout();
			this.m_SignaturePanel.SuspendLayout();
			this.m_SignatureTabs.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ResultsTree
			// 
			this.m_ResultsTree.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.m_ResultsTree.Location = new System.Drawing.Point(12, 60);
			this.m_ResultsTree.Name = "m_ResultsTree";
			this.m_ResultsTree.Size = new System.Drawing.Size(190, 344);
			this.m_ResultsTree.TabIndex = 0;
			this.m_ResultsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_ResultsTree_AfterSelect);
			// 
			// m_SearchBox
			// 
			this.m_SearchBox.Location = new System.Drawing.Point(12, 14);
			this.m_SearchBox.Name = "m_SearchBox";
			this.m_SearchBox.Size = new System.Drawing.Size(190, 20);
			this.m_SearchBox.TabIndex = 1;
			this.m_SearchBox.Text = "Function or module name";
			this.m_SearchBox.MaxLength = 255;
			// 
			// m_SearchButton
			// 
			this.m_SearchButton.Location = new System.Drawing.Point(208, 12);
			this.m_SearchButton.Name = "m_SearchButton";
			this.m_SearchButton.Size = new System.Drawing.Size(75, 23);
			this.m_SearchButton.TabIndex = 2;
			this.m_SearchButton.Text = "&Search";
			this.m_SearchButton.Click += new System.EventHandler(this.m_SearchButton_Click);
			// 
			// m_BottomPanel
			// 
			this.m_BottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_BottomPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_BottomPanel.Controls.Add(this.m_GetANTSLink);
			this.m_BottomPanel.Controls.Add(this.m_CloseButton);
			this.m_BottomPanel.Controls.Add(this.m_GetANTSLabel);
			this.m_BottomPanel.ForeColor = System.Drawing.SystemColors.ControlText;
			this.m_BottomPanel.Location = new System.Drawing.Point(-23, 410);
			this.m_BottomPanel.Name = "m_BottomPanel";
			this.m_BottomPanel.Size = new System.Drawing.Size(698, 47);
			this.m_BottomPanel.TabIndex = 4;
			this.m_BottomPanel.BackColor = Color.Transparent;

			// 
			// m_GetANTSLink
			// 
			this.m_GetANTSLink.AutoSize = true;
			this.m_GetANTSLink.Location = new System.Drawing.Point(178, 10);
			this.m_GetANTSLink.Name = "m_GetANTSLink";
			this.m_GetANTSLink.Size = new System.Drawing.Size(120, 13);
			this.m_GetANTSLink.TabIndex = 4;
			this.m_GetANTSLink.TabStop = true;
			this.m_GetANTSLink.Tag = "http://www.tools-vendor.example/products/profiler/";
			this.m_GetANTSLink.Text = "ZalriLio ANTS Profiler";
			this.m_GetANTSLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_Link_LinkClicked);
			// 
			// m_CloseButton
			// 
			this.m_CloseButton.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_CloseButton.Location = new System.Drawing.Point(566, 10);
			this.m_CloseButton.Name = "m_CloseButton";
			this.m_CloseButton.Size = new System.Drawing.Size(75, 23);
			this.m_CloseButton.TabIndex = 3;
			this.m_CloseButton.Text = "&Close";
			this.m_CloseButton.Click += new System.EventHandler(this.m_CloseButton_Click);
			// 
			// m_GetANTSLabel
			// 
			this.m_GetANTSLabel.AutoSize = true;
			this.m_GetANTSLabel.Location = new System.Drawing.Point(33, 10);
			this.m_GetANTSLabel.Name = "m_GetANTSLabel";
			this.m_GetANTSLabel.Size = new System.Drawing.Size(147, 13);
			this.m_GetANTSLabel.TabIndex = 0;
			this.m_GetANTSLabel.Text = "If you need to profile code, try";
			// 
			// m_SignaturePanelLabel
			// 
			this.m_SignaturePanelLabel.AutoSize = true;
			this.m_SignaturePanelLabel.Location = new System.Drawing.Point(205, 44);
			this.m_SignaturePanelLabel.Name = "m_SignaturePanelLabel";
			this.m_SignaturePanelLabel.Size = new System.Drawing.Size(55, 13);
			this.m_SignaturePanelLabel.TabIndex = 7;
			this.m_SignaturePanelLabel.Text = "Function description:";
			// 
			// m_SearchResultsLabel
			// 
			this.m_SearchResultsLabel.AutoSize = true;
			this.m_SearchResultsLabel.Location = new System.Drawing.Point(9, 44);
			this.m_SearchResultsLabel.Name = "m_SearchResultsLabel";
			this.m_SearchResultsLabel.Size = new System.Drawing.Size(77, 13);
			this.m_SearchResultsLabel.TabIndex = 8;
			this.m_SearchResultsLabel.Text = "Search results:";
			// 
			// m_PInvokeLink
			// 
			this.m_PInvokeLink.Anchor = ((AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right));
			this.m_PInvokeLink.AutoSize = true;
			this.m_PInvokeLink.Location = new System.Drawing.Point(415, 17);
			this.m_PInvokeLink.Name = "m_PInvokeLink";
			this.m_PInvokeLink.Size = new System.Drawing.Size(65, 13);
			this.m_PInvokeLink.TabIndex = 9;
			this.m_PInvokeLink.TabStop = true;
			this.m_PInvokeLink.Tag = "http://www.pinvoke.net";
			this.m_PInvokeLink.Text = "PInvoke.net";
			this.m_PInvokeLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.m_Link_LinkClicked);
			// 
			// m_SearchingAnimation
			// 
			this.m_SearchingAnimation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.m_SearchingAnimation.BackColor = System.Drawing.SystemColors.Window;
			this.m_SearchingAnimation.Image = ((System.Drawing.Image)(manager.GetObject("m_SearchingAnimation.Image")));
			this.m_SearchingAnimation.Location = new System.Drawing.Point(15, 62);
			this.m_SearchingAnimation.Name = "m_SearchingAnimation";
			this.m_SearchingAnimation.Size = new System.Drawing.Size(185, 340);
			this.m_SearchingAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.m_SearchingAnimation.TabIndex = 10;
			this.m_SearchingAnimation.TabStop = false;
			// 
			// m_ZalriLioLogo
			// 
			this.m_ZalriLioLogo.Anchor = ((AnchorStyles) (AnchorStyles.Top | AnchorStyles.Right));
			this.m_ZalriLioLogo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.m_ZalriLioLogo.Image = ((System.Drawing.Image)(manager.GetObject("m_ZalriLioLogo.Image")));
			this.m_ZalriLioLogo.Location = new System.Drawing.Point(486, 8);
			this.m_ZalriLioLogo.Name = "m_ZalriLioLogo";
			this.m_ZalriLioLogo.Size = new System.Drawing.Size(134, 42);
			this.m_ZalriLioLogo.TabIndex = 6;
			this.m_ZalriLioLogo.TabStop = false;
			// 
			// m_LanguageCombo
			// 
			this.m_LanguageCombo.Items.AddRange(new object[] {
																 "All languages",
																 "C#",
																 "VB",
                                                                 "Other"});
			this.m_LanguageCombo.Location = new System.Drawing.Point(317, 5);
			this.m_LanguageCombo.Name = "m_LanguageCombo";
			this.m_LanguageCombo.Size = new System.Drawing.Size(93, 21);
            this.m_LanguageCombo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.m_LanguageCombo.TabIndex = 11;
			this.m_LanguageCombo.SelectedIndexChanged += new EventHandler(m_LanguageCombo_SelectedIndexChanged);
			// 
			// m_LanguageComboLabel
			// 
			this.m_LanguageComboLabel.Text = "Language:";
			this.m_LanguageComboLabel.Name = "m_LanguageComboLabel";
			this.m_LanguageComboLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.m_LanguageComboLabel.Width = this.m_LanguageComboLabel.PreferredWidth;
			this.m_LanguageComboLabel.Left = m_LanguageCombo.Left - m_LanguageComboLabel.Width - 3;
			this.m_LanguageComboLabel.Top = m_LanguageCombo.Top + 2;
			// 
			// m_ResultsPanel
			// 
			this.m_ResultsPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_ResultsPanel.BackColor = System.Drawing.SystemColors.Control;
			this.m_ResultsPanel.Controls.Add(this.m_GettingSignatureAnimation);
			this.m_ResultsPanel.Controls.Add(this.m_SignaturePanel);
			this.m_ResultsPanel.Controls.Add(this.m_StatusText);
			this.m_ResultsPanel.Controls.Add(this.m_SummaryPadding);
			this.m_ResultsPanel.Controls.Add(this.m_Summary);
			this.m_ResultsPanel.Location = new System.Drawing.Point(208, 60);
			this.m_ResultsPanel.Name = "m_ResultsPanel";
			this.m_ResultsPanel.Size = new System.Drawing.Size(412, 344);
			this.m_ResultsPanel.TabIndex = 5;
			this.m_ResultsPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;

			// 
			// m_GettingSignatureAnimation
			// 
			this.m_GettingSignatureAnimation.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.m_GettingSignatureAnimation.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_GettingSignatureAnimation.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_GettingSignatureAnimation.BackColor = System.Drawing.SystemColors.Window;
			this.m_GettingSignatureAnimation.Image = ((System.Drawing.Image)(manager.GetObject("m_GettingSignatureAnimation.Image")));
			this.m_GettingSignatureAnimation.Location = new System.Drawing.Point(0, 0);
			this.m_GettingSignatureAnimation.Name = "m_GettingSignatureAnimation";
			this.m_GettingSignatureAnimation.Size = new System.Drawing.Size(408, 340);
			this.m_GettingSignatureAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.m_GettingSignatureAnimation.TabIndex = 11;
			this.m_GettingSignatureAnimation.TabStop = false;
			this.m_GettingSignatureAnimation.Visible = false;

			// 
			// m_SignaturePanel
			// 
			this.m_SignaturePanel.Controls.Add(this.m_SignatureTabs);
			this.m_SignaturePanel.Controls.Add(this.m_SignaturePanelNoTabsLabel);
			this.m_SignaturePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_SignaturePanel.Location = new System.Drawing.Point(0, 124);
			this.m_SignaturePanel.Name = "m_SignaturePanel";
			this.m_SignaturePanel.Size = new System.Drawing.Size(408, 216);
			this.m_SignaturePanel.TabIndex = 3;
			// 
			// m_SignatureTabs
			// 
			this.m_SignatureTabs.Controls.Add(this.m_SampleTab);
			this.m_SignatureTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_SignatureTabs.Location = new System.Drawing.Point(0, 0);
			this.m_SignatureTabs.Name = "m_SignatureTabs";
			this.m_SignatureTabs.SelectedIndex = 0;
			this.m_SignatureTabs.Size = new System.Drawing.Size(408, 216);
			this.m_SignatureTabs.TabIndex = 0;
			// 
			// m_SignaturePanelNoTabsLabel
			// 
			this.m_SignaturePanelNoTabsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_SignaturePanelNoTabsLabel.Text = "There are no signatures for the language you have selected. Please select a differ" +
				"ent language.";
			// 
			// m_SampleTab
			// 
			this.m_SampleTab.Location = new System.Drawing.Point(4, 22);
			this.m_SampleTab.Name = "m_SampleTab";
			this.m_SampleTab.Size = new System.Drawing.Size(400, 190);
			this.m_SampleTab.TabIndex = 0;
			this.m_SampleTab.Text = "Signature 1";
			// 
			// m_StatusText
			// 
			this.m_StatusText.BackColor = System.Drawing.SystemColors.Control;
			this.m_StatusText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_StatusText.Cursor = System.Windows.Forms.Cursors.Default;
			this.m_StatusText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_StatusText.Location = new System.Drawing.Point(0, 110);
			this.m_StatusText.Name = "m_StatusText";
			this.m_StatusText.Size = new System.Drawing.Size(408, 14);
			this.m_StatusText.TabIndex = 4;
			this.m_StatusText.Text = "ASDasd";
			// 
			// m_SummaryPadding
			// 
			this.m_SummaryPadding.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_SummaryPadding.Location = new System.Drawing.Point(0, 105);
			this.m_SummaryPadding.Name = "m_SummaryPadding";
			this.m_SummaryPadding.Size = new System.Drawing.Size(408, 30);
			this.m_SummaryPadding.TabIndex = 12;
			this.m_SummaryPadding.Controls.Add(this.m_LanguageCombo);
			this.m_SummaryPadding.Controls.Add(this.m_LanguageComboLabel);
			// 
			// m_Summary
			// 
			this.m_Summary.Multiline = true;
			this.m_Summary.BackColor = System.Drawing.SystemColors.Window;
			this.m_Summary.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_Summary.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_Summary.Location = new System.Drawing.Point(0, 0);
			this.m_Summary.Name = "m_Summary";
			this.m_Summary.Size = new System.Drawing.Size(408, 105);
			this.m_Summary.TabIndex = 2;
			this.m_Summary.TabStop = false;
			this.m_Summary.ReadOnly = true;
			this.m_Summary.Text = string.Empty;

            //
            //m_BottomFiller
            //
            Panel m_BottomFiller = new Panel();
            m_BottomFiller.BackColor = SystemColors.Control;
            m_BottomFiller.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_BottomFiller.Height = m_BottomPanel.Height;
		    m_BottomFiller.Location = new Point(-5, m_BottomPanel.Top + 2);
            m_BottomFiller.Width = 10;
			
			// InsertForm
	
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_CloseButton;
			this.ClientSize = new System.Drawing.Size(632, 455);
			this.Icon = ((System.Drawing.Icon)(manager.GetObject("$this.Icon")));
			this.Controls.Add(this.m_SearchingAnimation);
			this.Controls.Add(this.m_PInvokeLink);
			this.Controls.Add(this.m_SearchResultsLabel);
			this.Controls.Add(this.m_SignaturePanelLabel);
			this.Controls.Add(this.m_ZalriLioLogo);
			this.Controls.Add(this.m_ResultsPanel);
			this.Controls.Add(m_BottomFiller);
			this.Controls.Add(this.m_BottomPanel);
			this.Controls.Add(this.m_SearchButton);
			this.Controls.Add(this.m_SearchBox);
			this.Controls.Add(this.m_ResultsTree);
			this.MinimumSize = new System.Drawing.Size(620, 420);
			this.Name = "InsertForm";
			this.Text = "PInvoke.net";
			this.BackColor = System.Drawing.SystemColors.Control;
			this.m_BottomPanel.ResumeLayout(false);
			this.m_BottomPanel.PerformLayout();
			this.m_ResultsPanel.ResumeLayout(false);
			this.m_SignaturePanel.ResumeLayout(false);
			this.m_SignatureTabs.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Events

        private void m_CloseButton_Click(object e, EventArgs s) {
            Close();
        }

        /// <summary>
        /// Rebuilds the tree with one expanded module node per group and a child node per function
        /// name. BeginUpdate and EndUpdate keep it from repainting per node. An empty result
        /// switches to the status view; otherwise the view is left unchanged.
        /// </summary>
        internal void ShowResults(ModuleGroup[] results) {
            //
            // Populate function tree
            //
            m_ResultsTree.BeginUpdate();
            m_ResultsTree.Nodes.Clear();
            foreach (ModuleGroup list in results) {
                TreeNode node = new TreeNode(list.Name);
                foreach (PInvoke.FunctionInfo fi in list.Functions)
                    node.Nodes.Add(fi.Function);
                node.Expand();
                m_ResultsTree.Nodes.Add(node);
            }
            m_ResultsTree.EndUpdate();

            //
            // Set status
            //
            if (m_ResultsTree.Nodes.Count < 1) {
                ShowStatus("No matches for your search term.\n\nTry a broader search term or visit http://www.pinvoke.net/ to contribute missing signatures.\n");
            }
        }

        /// <summary>
        /// Selects the first module node, but selection only loads signatures for function nodes,
        /// so this moves focus without loading anything.
        /// </summary>
        internal void SelectFirstResult() {
            m_ResultsTree.Focus();
            if (m_ResultsTree.Nodes.Count > 0) {
                m_ResultsTree.SelectedNode = m_ResultsTree.Nodes[0];
            }
        }

        /// <summary>
        /// Tab numbers run on across all modules: modules with 2 and 1 signatures give "Signature
        /// 1" to "Signature 3", and with showLanguage on, " (C#)"-style suffixes are added. The
        /// extra tab goes last, only when extraTitle is not null. The view state is not changed
        /// here.
        /// </summary>
        internal void ShowSignatures(ModuleSignatures[] signatures, string summary, string extraTitle, string extraText, bool showLanguage) {
            //
            // Clear old tabs
            //
            m_SignatureTabs.TabPages.Clear();

            //
            // Add tabs for each signature
            //
            int signatureNumber = 0;
            foreach (ModuleSignatures o in signatures) {
                foreach (PInvoke.SignatureInfo signature in o.Signatures) {
                    // Pre-increment makes the numbering start at 1.
                    string title = "Signature " + ++signatureNumber;
                    if (showLanguage) {
                        title += " (" + signature.Language + ")";
                    }
                    m_SignatureTabs.TabPages.Add(new SignatureTab(title, signature));
                }
            }

            //
            // Add an extra tab if one was given
            //
            if (extraTitle != null) {
                m_SignatureTabs.TabPages.Add(new SignatureTab(extraTitle, extraText));
            }

            //
            // Set new summary text
            //
            if (summary != null) {
                m_Summary.Text = summary;
            } else {
                //
                // Reset text if for some reason data is incomplete
                //
                m_Summary.Text = "There is no summary information available for this signature";
            }

            //
            // Set view depending on whether there are any signature tabs
            //
            if (m_SignatureTabs.TabPages.Count < 1) {
                // With neither signatures nor an extra tab, the label asking for another language
                // replaces the tabs.
                m_SignatureTabs.Visible = false;
                m_SignaturePanelNoTabsLabel.Visible = true;
            } else {
                m_SignatureTabs.Visible = true;
                m_SignaturePanelNoTabsLabel.Visible = false;
            }

            m_ResultsTree.Focus();
        }

        /// <summary>
        /// Puts the placeholder back, empties the tree and returns to the start view. Selecting all
        /// the text lets the next keystroke replace it.
        /// </summary>
        internal void ResetSearch() {
            m_SearchBox.Text = c_StartText;
            m_ResultsTree.Nodes.Clear();
            SetViewState(0);
            m_SearchBox.Focus();
            m_SearchBox.SelectAll();
        }

        /// <summary>
        /// State 4 shows only the status text, hiding the summary, signatures and both animations.
        /// </summary>
        internal void ShowStatus(string message) {
            m_StatusText.Text = message;
            SetViewState(4);
        }

        /// <summary>
        /// The two lookup states show their animation and bring it in front of the other controls.
        /// NoWorkToDo chooses the view from the previous status, and any other status only hides
        /// the animations.
        /// </summary>
        internal void ChangeStatus(PInvoke.WorkerStatus status) {
            switch (status) {
                case PInvoke.WorkerStatus.LookingUpSearchResults:
                    m_SearchingAnimation.Visible = true;
                    m_SearchingAnimation.BringToFront();
                    break;
                case PInvoke.WorkerStatus.LookingUpSignatures:
                    m_GettingSignatureAnimation.Visible = true;
                    m_GettingSignatureAnimation.BringToFront();
                    break;
                default:
                    //
                    // Work done shows its outcome: the signatures that have arrived, or a finished search's results
                    // in place of an earlier message; an error only stops the animations
                    //
                    if (status == PInvoke.WorkerStatus.NoWorkToDo) {
                        // Example: LookingUpSignatures then NoWorkToDo gives state 3, which shows
                        // the summary and signature panel. LookingUpSearchResults then NoWorkToDo
                        // gives state 0.
                        SetViewState(m_Status == PInvoke.WorkerStatus.LookingUpSignatures ? 3 : 0);
                    } else {
                        m_SearchingAnimation.Visible = false;
                        m_GettingSignatureAnimation.Visible = false;
                    }
                    break;
            }
            // Stored after the switch, since the NoWorkToDo branch needs the status from before
            // this call.
            m_Status = status;
        }

        /// <summary>
        /// 0 is the start view and 4 a status message; any other state shows the chosen function's
        /// summary and signatures.
        /// </summary>
        internal void SetViewState(int state) {
            // Both animations are hidden in every state. Example: state 4 leaves only the status
            // text visible, and state 3 shows the summary, its padding row and the signature
            // panel.
            bool signatures = state != 0 && state != 4;
            m_SearchingAnimation.Visible = false;
            m_GettingSignatureAnimation.Visible = false;
            m_StatusText.Visible = state == 4;
            m_Summary.Visible = signatures;
            m_SummaryPadding.Visible = signatures;
            m_SignaturePanel.Visible = signatures;
        }

        /// <summary>
        /// Runs this class's static initialization before a signature tab is built.
        /// </summary>
        internal static void InvokeStaticConstructor() {
            // A type's static initialization runs at most once, so repeated calls do nothing
            // further.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(InsertForm).TypeHandle);
        }

        private void m_ResultsTree_AfterSelect(object e, TreeViewEventArgs s) {
            //
            // Only a function node, under its module's node, has signatures
            //
            if (s.Node == null || s.Node.Parent == null) {
                return;
            }
            // Sends the node text as the function name, the parent text as the module, and the
            // combo index cast to Language.
            SearchController.LoadSignatures(s.Node.Text, s.Node.Parent.Text, (Language)m_LanguageCombo.SelectedIndex);
        }

        #endregion

        private void m_LanguageCombo_SelectedIndexChanged(object e, EventArgs s) {
			// Passes on each index change, including the one made in the constructor.
			SearchController.SetLanguage((Language)m_LanguageCombo.SelectedIndex);
		}

        private void m_SearchButton_Click(object e, EventArgs s) {
            // Sends the box text as it stands, even when it is still the placeholder.
            SearchController.SearchFunction2(m_SearchBox.Text);
        }

        private void m_Link_LinkClicked(object e, LinkLabelLinkClickedEventArgs s) {
            // Every LinkLabel wired here must have its URL in Tag; a null Tag would throw on
            // ToString.
            SearchController.OpenUrl(((LinkLabel)e).Tag.ToString());
        }

    }
}
