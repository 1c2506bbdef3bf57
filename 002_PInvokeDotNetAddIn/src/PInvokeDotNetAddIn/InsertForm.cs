/*
 * Builds and drives the search dialog: a search box and button, a tree of results grouped by
 * source, and a panel with a summary, a language selector and one tab per signature. A search
 * passes the box text to Utility.DoSearch, which fills the tree through SetSearchResults, and a
 * tree selection or language change rebuilds the tabs through SetSignature. DisplayMessage puts
 * text in the status label. The last form constructed is published through a static Singleton so
 * other code can reach it.
 */
using System;
using System.Windows.Forms;

namespace PInvokeDotNetAddIn
{
    public sealed partial class InsertForm : System.Windows.Forms.Form
    {
        System.Windows.Forms.TreeView  m_ResultsTree;
        System.Windows.Forms.TextBox m_SearchBox;
        System.Windows.Forms.Button m_SearchButton;
        System.Windows.Forms.Panel m_BottomPanel;
        System.Windows.Forms.Label m_GetANTSLabel;
        System.Windows.Forms.Button m_CloseButton;
        /// <summary>
        /// Holds the status label, the summary and the signature tabs; its padding is set to zero
        /// in the constructor.
        /// </summary>
        PaddedPanel m_ResultsPanel;
        System.Windows.Forms.Panel m_SignaturePanel;
        System.Windows.Forms.TabControl m_SignatureTabs;
        SignatureTab m_SampleTab;
        System.Windows.Forms.Panel m_SummaryPadding;
        System.Windows.Forms.RichTextBox m_Summary;
        System.Windows.Forms.LinkLabel m_GetANTSLink;
        System.Windows.Forms.Label m_SignaturePanelLabel;
        System.Windows.Forms.Label m_SearchResultsLabel;
        System.Windows.Forms.LinkLabel m_PInvokeLink;
        /// <summary>
        /// Overlays the results tree at nearly the same bounds and shows an animated image while a
        /// search runs.
        /// </summary>
        System.Windows.Forms.PictureBox m_SearchingAnimation;
        System.Windows.Forms.PictureBox m_ZalriLioLogo;
        System.Windows.Forms.ComboBox m_LanguageCombo;
        System.Windows.Forms.Label m_NoSignaturesForLanguageLabel;
        System.Windows.Forms.Label m_LanguageComboLabel;
        
        System.ComponentModel.Container m_Components = null;
        ResizingRichLabel m_StatusText;
        /// <summary>
        /// Fills the results panel over the signature area and starts hidden.
        /// </summary>
        System.Windows.Forms.PictureBox m_GettingSignatureAnimation;

        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created form, not
        /// necessarily one that is still open.
        /// </summary>
        static InsertForm s_Singleton;

        /// <summary>
        /// Reports whether visual styles are on; used only to pick the status label background.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("UxTheme", EntryPoint = "IsThemeActive")]
        static internal extern bool IsThemeActive();

        //=================================================================>

        public static InsertForm Singleton { get { return s_Singleton; } }

        //=================================================================>

        public InsertForm()
        {
            m_Components = null;
            
            s_Singleton = this;

            // Must run before anything below, because every control field is null until
            // InitializeComponent creates it.
            InitializeComponent();
            
            // The cast relies on the language enum following the combo item order: All languages,
            // C#, VB, Other. The SelectedIndexChanged handler wired in InitializeComponent fires
            // here, but the SelectedValueChanged handler is wired only further down, so the tree
            // handler is not replayed during construction.
            m_LanguageCombo.SelectedIndex = (int)Utility.GetSelectedLanguage();

            UpdateSignature(0);

            m_ResultsPanel.Padding = new Padding(0);

            // Makes Enter in the search box click Search.
            this.AcceptButton = m_SearchButton;

            m_StatusText.LinkClicked += new LinkClickedEventHandler(OnLinkClicked);
            this.Activated += new EventHandler(OnActivated);

            m_Summary.TextChanged += new EventHandler(OnSummaryResize);
            m_Summary.Resize += new EventHandler(OnSummaryResize);
            m_LanguageCombo.SelectedValueChanged += new EventHandler(OnLanguageCombo_SelectedValueChanged);
            m_ZalriLioLogo.Click += new EventHandler(OnZalriLioLogo_Clicked);

            try 
            {
                // If UxTheme cannot be loaded the call throws DllNotFoundException, and the label
                // keeps the Control background set in InitializeComponent.
                if (IsThemeActive())
                {
                    m_StatusText.BackColor = System.Drawing.SystemColors.Window;
                }
            }
            catch (DllNotFoundException)
            {
                // Do nothing (not Win XP).
            }
        }

        void OnSummaryResize(object s, EventArgs e) { }
        
        void OnZalriLioLogo_Clicked(object s, EventArgs e)
        {
            Utility.LaunchProcess("http://www.vendor.example/about/network.htm");        
        }

        void OnLanguageCombo_SelectedValueChanged(object s, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that case is skipped.
            if(m_LanguageCombo.SelectedIndex >= 0)
            {
                // Replays the tree's AfterSelect handler with the current node so the signatures
                // are rebuilt for the new language; the node is null if nothing in the tree is
                // selected.
                OnResultsTreeSelectedIndexChanged(s, new TreeViewEventArgs(m_ResultsTree.SelectedNode));
            }
        }
        
        void OnLinkClicked(object sender, LinkClickedEventArgs e)
        {
            if(e.LinkText.ToLower().StartsWith("http://")) Utility.LaunchProcess(e.LinkText);
        }
        
        void OnActivated(object s, EventArgs e)
        {
            // Puts the caret in the search box whenever the window is activated.
            m_SearchBox.Focus();
        }
        
        protected override void Dispose(bool disposing)
        {
            if(disposing && m_Components != null)
                m_Components.Dispose();
            
            base.Dispose(disposing);
        }

        //-----------------------------------------------------------------
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertForm));
            this.m_ResultsTree = new System.Windows.Forms.TreeView();
            this.m_SearchBox = new System.Windows.Forms.TextBox();
            this.m_SearchButton = new System.Windows.Forms.Button();
            this.m_BottomPanel = new System.Windows.Forms.Panel();
            this.m_GetANTSLink = new System.Windows.Forms.LinkLabel();
            this.m_CloseButton = new System.Windows.Forms.Button();
            this.m_GetANTSLabel = new System.Windows.Forms.Label();
            this.m_SignaturePanelLabel = new System.Windows.Forms.Label();
            this.m_SearchResultsLabel = new System.Windows.Forms.Label();
            this.m_PInvokeLink = new System.Windows.Forms.LinkLabel();
            this.m_SearchingAnimation = new System.Windows.Forms.PictureBox();
            this.m_ZalriLioLogo = new System.Windows.Forms.PictureBox();
            this.m_LanguageCombo = new System.Windows.Forms.ComboBox();
            this.m_LanguageComboLabel = new System.Windows.Forms.Label();
            this.m_ResultsPanel = new PaddedPanel();
            this.m_GettingSignatureAnimation = new System.Windows.Forms.PictureBox();
            this.m_SignaturePanel = new System.Windows.Forms.Panel();
            this.m_SignatureTabs = new System.Windows.Forms.TabControl();
            this.m_NoSignaturesForLanguageLabel = new System.Windows.Forms.Label();
            this.m_SampleTab = new SignatureTab();
            this.m_StatusText = new ResizingRichLabel(false);
            this.m_SummaryPadding = new System.Windows.Forms.Panel();
            this.m_Summary = new System.Windows.Forms.RichTextBox();
            this.m_BottomPanel.SuspendLayout();
            this.m_ResultsPanel.SuspendLayout();
            this.m_SignaturePanel.SuspendLayout();
            this.m_SignatureTabs.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ResultsTree
            // 
            this.m_ResultsTree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.m_ResultsTree.Location = new System.Drawing.Point(12, 60);
            this.m_ResultsTree.Name = "m_ResultsTree";
            this.m_ResultsTree.Size = new System.Drawing.Size(190, 344);
            this.m_ResultsTree.TabIndex = 0;
            this.m_ResultsTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnResultsTreeSelectedIndexChanged);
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
            this.m_SearchButton.Click += new System.EventHandler(this.OnSearchButtonClick);
            // 
            // m_BottomPanel
            // 
            this.m_BottomPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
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
            this.m_BottomPanel.BackColor = System.Drawing.Color.Transparent;
            // 
            // m_GetANTSLink
            // 
            this.m_GetANTSLink.AutoSize = true;
            this.m_GetANTSLink.Location = new System.Drawing.Point(178, 10);
            this.m_GetANTSLink.Name = "m_GetANTSLink";
            this.m_GetANTSLink.Size = new System.Drawing.Size(120, 13);
            this.m_GetANTSLink.TabIndex = 4;
            this.m_GetANTSLink.TabStop = true;
            this.m_GetANTSLink.Tag = "http://www.vendor.example/products/profiler/";
            this.m_GetANTSLink.Text = "ZalriLio ANTS Profiler";
            this.m_GetANTSLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnGetANTSClicked);
            // 
            // m_CloseButton
            // 
            this.m_CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.m_CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_CloseButton.Location = new System.Drawing.Point(566, 10);
            this.m_CloseButton.Name = "m_CloseButton";
            this.m_CloseButton.Size = new System.Drawing.Size(75, 23);
            this.m_CloseButton.TabIndex = 3;
            this.m_CloseButton.Text = "&Close";
            this.m_CloseButton.Click += new System.EventHandler(this.OnCloseButtonClicked);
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
            this.m_PInvokeLink.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.m_PInvokeLink.AutoSize = true;
            this.m_PInvokeLink.Location = new System.Drawing.Point(415, 17);
            this.m_PInvokeLink.Name = "m_PInvokeLink";
            this.m_PInvokeLink.Size = new System.Drawing.Size(65, 13);
            this.m_PInvokeLink.TabIndex = 9;
            this.m_PInvokeLink.TabStop = true;
            this.m_PInvokeLink.Tag = "http://www.pinvoke.net";
            this.m_PInvokeLink.Text = "PInvoke.net";
            this.m_PInvokeLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnPInvokeLinkClicked);
            // 
            // m_SearchingAnimation
            // 
            this.m_SearchingAnimation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left));
            this.m_SearchingAnimation.BackColor = System.Drawing.SystemColors.Window;
            this.m_SearchingAnimation.Image = ((System.Drawing.Image)(resources.GetObject("m_SearchingAnimation.Image")));
            this.m_SearchingAnimation.Location = new System.Drawing.Point(15, 62);
            this.m_SearchingAnimation.Name = "m_SearchingAnimation";
            this.m_SearchingAnimation.Size = new System.Drawing.Size(185, 340);
            this.m_SearchingAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.m_SearchingAnimation.TabIndex = 10;
            this.m_SearchingAnimation.TabStop = false;
            // 
            // m_ZalriLioLogo
            // 
            this.m_ZalriLioLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
            this.m_ZalriLioLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_ZalriLioLogo.Image = ((System.Drawing.Image)(resources.GetObject("m_ZalriLioLogo.Image")));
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
            this.m_LanguageCombo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.m_LanguageCombo.TabIndex = 11;
            this.m_LanguageCombo.SelectedIndexChanged += new System.EventHandler(this.OnLanguageComboChangedSelectedIndex);
            // 
            // m_LanguageComboLabel
            // 
            this.m_LanguageComboLabel.Text = "Language:";
            this.m_LanguageComboLabel.Name = "m_LanguageComboLabel";
            this.m_LanguageComboLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.m_LanguageComboLabel.Width = this.m_LanguageComboLabel.PreferredWidth;
            this.m_LanguageComboLabel.Left = this.m_LanguageCombo.Left - 3 - this.m_LanguageComboLabel.Width;
            this.m_LanguageComboLabel.Top = this.m_LanguageCombo.Top + 2;
            // 
            // m_ResultsPanel
            // 
            this.m_ResultsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ResultsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_ResultsPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ResultsPanel.Controls.Add(this.m_GettingSignatureAnimation);
            this.m_ResultsPanel.Controls.Add(this.m_SignaturePanel);
            this.m_ResultsPanel.Controls.Add(this.m_StatusText);
            this.m_ResultsPanel.Controls.Add(this.m_SummaryPadding);
            this.m_ResultsPanel.Controls.Add(this.m_Summary);
            this.m_ResultsPanel.Location = new System.Drawing.Point(208, 60);
            this.m_ResultsPanel.Name = "m_ResultsPanel";
            this.m_ResultsPanel.Size = new System.Drawing.Size(412, 344);
            this.m_ResultsPanel.TabIndex = 5;
            // 
            // m_GettingSignatureAnimation
            // 
            this.m_GettingSignatureAnimation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_GettingSignatureAnimation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_GettingSignatureAnimation.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_GettingSignatureAnimation.BackColor = System.Drawing.SystemColors.Window;
            this.m_GettingSignatureAnimation.Image = ((System.Drawing.Image)(resources.GetObject("m_GettingSignatureAnimation.Image")));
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
            this.m_SignaturePanel.Controls.Add(this.m_NoSignaturesForLanguageLabel);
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
            // m_NoSignaturesForLanguageLabel
            // 
            this.m_NoSignaturesForLanguageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_NoSignaturesForLanguageLabel.Text = "There are no signatures for the language you have selected. Please select a different language.";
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
            this.m_Summary.Text = "";
            // 
            // Box
            // 
            var m_Box = new System.Windows.Forms.Panel();
            m_Box.BackColor = System.Drawing.SystemColors.Control;
            m_Box.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            m_Box.Height = this.m_BottomPanel.Height;
            m_Box.Location = new System.Drawing.Point(-5, this.m_BottomPanel.Top + 2);
            m_Box.Width = 10;

            //
            // InsertForm
            // 
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_CloseButton;
            this.ClientSize = new System.Drawing.Size(632, 455);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Controls.Add(this.m_SearchingAnimation);
            this.Controls.Add(this.m_PInvokeLink);
            this.Controls.Add(this.m_SearchResultsLabel);
            this.Controls.Add(this.m_SignaturePanelLabel);
            this.Controls.Add(this.m_ZalriLioLogo);
            this.Controls.Add(this.m_ResultsPanel);
            this.Controls.Add(m_Box);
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

        //-----------------------------------------------------------------
        
        private void OnCloseButtonClicked(object sender, System.EventArgs e)
        {
            Close();
        }

        //-----------------------------------------------------------------

        internal void SetSearchResults(SourceResults[] results)
        {
            // BeginUpdate and EndUpdate keep the tree from repainting once for each added node.
            m_ResultsTree.BeginUpdate();
            m_ResultsTree.Nodes.Clear();
            foreach (SourceResults sourceResults in results)
            {
                // One expanded root node per source, with one child per function name.
                TreeNode sourceNode = new TreeNode(sourceResults.GetSource());
                foreach (PInvoke.FunctionInfo function in sourceResults.GetFunctions())
                    sourceNode.Nodes.Add(function.Function);
                sourceNode.Expand();
                m_ResultsTree.Nodes.Add(sourceNode);
            }
            m_ResultsTree.EndUpdate();

            // Covers an empty results array, and also sources that returned no functions still
            // count as nodes, so the message appears only when there are no sources at all.
            if (m_ResultsTree.Nodes.Count < 1)
            {
                DisplayMessage("No matches for your search term.\n\nTry a broader search term or visit http://www.pinvoke.net/ to contribute missing signatures.\n");
            }
        }

        //-----------------------------------------------------------------

        internal void FocusSearchResults()
        {
            m_ResultsTree.Focus();
            // Selecting the first root raises AfterSelect, which loads that node's details.
            if (m_ResultsTree.Nodes.Count > 0)
                m_ResultsTree.SelectedNode = m_ResultsTree.Nodes[0];
        }

        //-----------------------------------------------------------------

        internal void SetSignature(PInvokeInfo[] signatures, string summary, string sampleLanguage, string sampleDeclaration, bool addLanguageToCaption)
        {
            m_SignatureTabs.TabPages.Clear();

            int signatureCount = 0;

            // There may be multiple signatures, so iterate through displaying one for each

            foreach (PInvokeInfo pinvokeInfo in signatures)
            {
                foreach (PInvoke.SignatureInfo signature in pinvokeInfo.GetSignatures())
                {
                    // The number keeps counting across every PInvokeInfo, so two entries with 2
                    // and 1 signatures give tabs Signature 1, 2 and 3.
                    string caption = "Signature " + (++signatureCount);

                    if (addLanguageToCaption) caption += " (" + signature.Language + ")";

                    m_SignatureTabs.TabPages.Add(new SignatureTab(caption, signature));
                }
            }

            // final tab, which is our sample signature

            if (sampleLanguage != null) m_SignatureTabs.TabPages.Add(new SignatureTab(sampleLanguage, sampleDeclaration));
            
            // Fill out the summary panel

            if (summary != null)
            {
                m_Summary.Text = summary;
            }
            else
            {
                m_Summary.Text = "There is no summary information available for this signature";
            }

            // done! Cleanup a bit before we go...

            if (m_SignatureTabs.TabPages.Count < 1)
            {
                // With zero tabs, the tab control is swapped for the label asking for another
                // language.
                m_SignatureTabs.Visible = false;
                m_NoSignaturesForLanguageLabel.Visible = true;
            }
            else
            {
                m_SignatureTabs.Visible = true;
                m_NoSignaturesForLanguageLabel.Visible = false;
            }

            // Returns focus to the tree so keyboard navigation through results continues.
            m_ResultsTree.Focus();
        }

        //-----------------------------------------------------------------

        internal void SetInitialState()
        {
            // Same placeholder as the designer text; SelectAll below lets the first keystroke
            // replace it.
            m_SearchBox.Text = "Function or module name";
            m_ResultsTree.Nodes.Clear();
            UpdateSignature(0);
            m_SearchBox.Focus();
            m_SearchBox.SelectAll();
        }

        //-----------------------------------------------------------------

        internal void DisplayMessage(string message)
        {
            m_StatusText.Text = message;
            // Passes 4, one past the combo's item indices 0 to 3.
            UpdateSignature(4);
        }

        //-----------------------------------------------------------------
        
        void OnLanguageComboChangedSelectedIndex(object sender, System.EventArgs e)
        {
            UpdateSignature(m_LanguageCombo.SelectedIndex);
        }

        //-----------------------------------------------------------------
                
        void OnSearchButtonClick(object sender, System.EventArgs e)
        {
            // Passes the box text unchanged, including the placeholder if the user never edited
            // it.
            Utility.DoSearch(m_SearchBox.Text);
        }

        //-----------------------------------------------------------------
        
        void OnPInvokeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The Tag holds the address set in InitializeComponent; a Tag left null would throw
            // here.
            Utility.LaunchProcess(m_PInvokeLink.Tag.ToString());
        }

        //-----------------------------------------------------------------

        void OnGetANTSClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Uses the same Tag pattern as the PInvoke.net link.
            Utility.LaunchProcess(m_GetANTSLink.Tag.ToString());
        }
    }
}
