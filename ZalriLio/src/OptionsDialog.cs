/*
 * Options dialog whose designer code lays out an OptionsPanel above OK and Cancel buttons. The
 * constructor then hands the controller to that panel. Each button sets DialogResult and closes
 * the form.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;

using DevExpress.XtraEditors;

class OptionsDialog : XtraForm
   {
   public OptionsDialog( AnalysisOptionsComponent controller )
      {
      InitializeComponent();

      // Must come after InitializeComponent, which assigns null to Controller.
      m_OptionsPanel.Controller = controller;
      }

   void OnCancelButtonClick( object sender, EventArgs e )
      {
      DialogResult = DialogResult.Cancel;
      Close();
      }

   void OnOkButtonClick( object sender, EventArgs e )
      {
      DialogResult = DialogResult.OK;
      Close();
      }

   protected override void Dispose( bool disposing )
      {
      if (disposing && (components != null))
         {
         components.Dispose();
         }

      base.Dispose( disposing );
      }

   void InitializeComponent()
      {
      ComponentResourceManager resources = new ComponentResourceManager( typeof(OptionsDialog) );
      m_ButtonsPanel = new PanelControl();
      m_CancelButton = new SimpleButton();
      m_OkButton = new SimpleButton();
      m_TopPanel = new PanelControl();
      m_OptionsPanel = new OptionsPanel();
      ((ISupportInitialize)(m_ButtonsPanel)).BeginInit();
      m_ButtonsPanel.SuspendLayout();
      ((ISupportInitialize)(m_TopPanel)).BeginInit();
      m_TopPanel.SuspendLayout();
      SuspendLayout();
      // 
      // m_ButtonsPanel
      // 
      m_ButtonsPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      m_ButtonsPanel.Controls.Add( m_CancelButton );
      m_ButtonsPanel.Controls.Add( m_OkButton );
      resources.ApplyResources( m_ButtonsPanel, "m_ButtonsPanel" );
      m_ButtonsPanel.Name = "m_ButtonsPanel";
      // 
      // m_CancelButton
      // 
      resources.ApplyResources( m_CancelButton, "m_CancelButton" );
      m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      m_CancelButton.Name = "m_CancelButton";
      m_CancelButton.Click += OnCancelButtonClick;
      // 
      // m_OkButton
      // 
      resources.ApplyResources( m_OkButton, "m_OkButton" );
      m_OkButton.Name = "m_OkButton";
      m_OkButton.Click += OnOkButtonClick;
      // 
      // m_TopPanel
      // 
      m_TopPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      m_TopPanel.Controls.Add( m_OptionsPanel );
      resources.ApplyResources( m_TopPanel, "m_TopPanel" );
      m_TopPanel.Name = "m_TopPanel";
      // 
      // m_OptionsPanel
      // 
      m_OptionsPanel.Controller = null;
      resources.ApplyResources( m_OptionsPanel, "m_OptionsPanel" );
      m_OptionsPanel.Name = "m_OptionsPanel";
      // 
      // OptionsForm
      // 
      AcceptButton = m_OkButton;
      resources.ApplyResources( this, "$this" );
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = m_CancelButton;
      Controls.Add( m_TopPanel );
      Controls.Add( m_ButtonsPanel );
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "OptionsForm";
      ShowInTaskbar = false;
      ((ISupportInitialize)(m_ButtonsPanel)).EndInit();
      m_ButtonsPanel.ResumeLayout( false );
      ((ISupportInitialize)(m_TopPanel)).EndInit();
      m_TopPanel.ResumeLayout( false );
      ResumeLayout( false );
      }

   IContainer components;
   PanelControl m_ButtonsPanel;
   SimpleButton m_CancelButton;
   SimpleButton m_OkButton;
   PanelControl m_TopPanel;
   OptionsPanel m_OptionsPanel;
   }
