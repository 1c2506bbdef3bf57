/*
 * Hosts a MessageView and passes its message target through to it. The Close button, which is also
 * the Accept and Cancel button, detaches the target and then disposes the form. Clear Messages
 * empties the target's list, and the target then reports that as a change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal class AnalysisMessagesForm : Form
{
	/// <summary>
	/// Instantiates a new Dialog to be shown
	/// </summary>
	public AnalysisMessagesForm()
	{
		this.InitializeComponent();
	}

	internal AnalysisMessageTarget GetMessages()
	{
		return this.m_MessageView.GetMessageList();
	}

	internal void SetMessages(AnalysisMessageTarget value)
	{
		this.m_MessageView.SetMessageList(value);
	}

	void OnCloseClick(object sender, EventArgs e)
	{
		try
		{
			UIManager.SaveSizeLocation(this, false);
			this.m_MessageView.SetMessageList(null);
		}
		finally
		{
			// Disposing in finally closes the form even if detaching the list throws.
			base.Dispose();
		}
	}

	void OnClearClick(object sender, EventArgs e)
	{
		AnalysisMessageTarget expr_06 = this.GetMessages();
		if (expr_06 != null)
		{
			expr_06.GetMessages().Clear();
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(AnalysisMessagesForm));
		this.m_MessageView = new MessageView();
		this.m_CloseButton = new Button();
		this.m_Clear = new Button();
		base.SuspendLayout();
		this.m_MessageView.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom | AnchorStyles.Top);
		this.m_MessageView.SetMessageList(null);
		this.m_MessageView.SetInfoIcon(null);
		this.m_MessageView.SetWarningIcon(null);
		this.m_MessageView.SetErrorIcon(null);
		this.m_MessageView.Location = new System.Drawing.Point(0, 0);
		this.m_MessageView.Name = "m_MessageView";
		this.m_MessageView.Size = new System.Drawing.Size(592, 360);
		this.m_MessageView.TabIndex = 0;
		this.m_CloseButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
		this.m_CloseButton.DialogResult = DialogResult.Cancel;
		this.m_CloseButton.Location = new System.Drawing.Point(505, 371);
		this.m_CloseButton.Name = "m_CloseButton";
		this.m_CloseButton.Size = new System.Drawing.Size(75, 23);
		this.m_CloseButton.TabIndex = 1;
		this.m_CloseButton.Text = "Close";
		this.m_CloseButton.UseVisualStyleBackColor = true;
		this.m_CloseButton.Click += this.OnCloseClick;
		this.m_Clear.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
		this.m_Clear.AutoSize = true;
		this.m_Clear.Location = new System.Drawing.Point(13, 371);
		this.m_Clear.Name = "m_Clear";
		this.m_Clear.Size = new System.Drawing.Size(125, 23);
		this.m_Clear.TabIndex = 2;
		this.m_Clear.Text = "Clear Messages";
		this.m_Clear.UseVisualStyleBackColor = true;
		this.m_Clear.Click += this.OnClearClick;
		this.AcceptButton = (IButtonControl)this.m_CloseButton;
		base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		base.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = (IButtonControl)this.m_CloseButton;
		base.ClientSize = new System.Drawing.Size(592, 406);
		base.Controls.Add(this.m_Clear);
		base.Controls.Add(this.m_CloseButton);
		base.Controls.Add(this.m_MessageView);
		base.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		base.Name = "MessageDialog";
		base.ShowInTaskbar = false;
		this.Text = "Analysis Messages";
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	private IContainer components;

	private MessageView m_MessageView;

	private Button m_CloseButton;

	private Button m_Clear;
}
