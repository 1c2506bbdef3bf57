/*
 * A control that shows one signature as read-only Courier New text, under a title strip and beside
 * a language label, a radio button and a coloured bar. Hovering over any part switches the strip,
 * label, radio and bar to system highlight colours, and leaving restores the fixed colours.
 * Clicking the title or language label toggles the radio. SelectionChanged is raised only when the
 * radio becomes checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

internal sealed class SignatureItem : UserControl {
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	private Label m_ColourPanel;
	private TextBox m_SignatureText;
	private Label m_TopLabel;
	private Label m_LanguageLabel;
	private RadioButton m_Radio;
	/// <summary>
	/// Backing delegate for SelectionChanged.
	/// </summary>
	private EventHandler checkEvent;

	public SignatureItem() {
		InitializeComponent();

		m_SignatureText.BackColor = SystemColors.Window;

		m_Radio.CheckedChanged += new EventHandler(m_Panel_CheckChanged);
	}

	public override string Text {
		get { return m_SignatureText.Text; }
		set { m_SignatureText.Text = value; }
	}

	/// <summary>
	/// Height is the title height plus rows × (line height + 2), truncated to an int. Example: with
	/// a 16-pixel title and a line height of 12.5, 3 rows give 16 + (int)43.5 = 59.
	/// </summary>
	public void SetLineCount(int rows) {
		Height = m_TopLabel.Height + (int)((m_SignatureText.Font.GetHeight() + 2) * rows);
	}

	public string Title {
		get { return m_TopLabel.Text; }
		set { m_TopLabel.Text = value; }
	}

	public string Language {
		get { return m_LanguageLabel.Text; }
		set { m_LanguageLabel.Text = value; }
	}

	#region Component Designer generated code
	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		if( disposing ) {
			if (components != null) 
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.m_ColourPanel = new System.Windows.Forms.Label();
		this.m_SignatureText = new System.Windows.Forms.TextBox();
		this.m_TopLabel = new System.Windows.Forms.Label();
		this.m_LanguageLabel = new System.Windows.Forms.Label();
		this.m_Radio = new System.Windows.Forms.RadioButton();
		this.SuspendLayout();
		// 
		// m_ColourPanel
		// 
		this.m_ColourPanel.BackColor = Color.FromArgb(255,223,140);
		this.m_ColourPanel.Dock = System.Windows.Forms.DockStyle.Left;
		this.m_ColourPanel.Location = new System.Drawing.Point(0, 0);
		this.m_ColourPanel.Name = "label1";
		this.m_ColourPanel.Size = new System.Drawing.Size(8, 56);
		this.m_ColourPanel.TabIndex = 0;
		this.m_ColourPanel.MouseEnter += new System.EventHandler(this.HighlightOn);
		this.m_ColourPanel.MouseLeave += new System.EventHandler(this.HighlightOff);
		// 
		// m_SignatureText
		// 
		this.m_SignatureText.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.m_SignatureText.Dock = System.Windows.Forms.DockStyle.Fill;
		this.m_SignatureText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
		this.m_SignatureText.Location = new System.Drawing.Point(56, 16);
		this.m_SignatureText.Multiline = true;
		this.m_SignatureText.Name = "textBox1";
		this.m_SignatureText.ReadOnly = true;
		this.m_SignatureText.Size = new System.Drawing.Size(376, 40);
		this.m_SignatureText.TabIndex = 10;
		this.m_SignatureText.Text = "";
		this.m_SignatureText.MouseEnter += new System.EventHandler(this.HighlightOn);
		this.m_SignatureText.MouseLeave += new System.EventHandler(this.HighlightOff);
		// 
		// m_TopLabel
		// 
		this.m_TopLabel.BackColor = Color.FromArgb(255,223,140);
		this.m_TopLabel.Dock = System.Windows.Forms.DockStyle.Top;
		this.m_TopLabel.ForeColor = Color.FromArgb(64, 0, 64);
		this.m_TopLabel.Location = new System.Drawing.Point(56, 0);
		this.m_TopLabel.Name = "topLabel";
		this.m_TopLabel.Size = new System.Drawing.Size(376, 16);
		this.m_TopLabel.TabIndex = 9;
		this.m_TopLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.m_TopLabel.Click += new System.EventHandler(this.m_TopLabel_Click);
		this.m_TopLabel.MouseEnter += new System.EventHandler(this.HighlightOn);
		this.m_TopLabel.MouseLeave += new System.EventHandler(this.HighlightOff);
		// 
		// m_LanguageLabel
		// 
		this.m_LanguageLabel.BackColor = Color.FromArgb(255,223,140);
		this.m_LanguageLabel.Dock = System.Windows.Forms.DockStyle.Left;
		this.m_LanguageLabel.ForeColor = Color.FromArgb(64, 0, 64);
		this.m_LanguageLabel.Location = new System.Drawing.Point(24, 0);
		this.m_LanguageLabel.Name = "languageLabel";
		this.m_LanguageLabel.Size = new System.Drawing.Size(32, 56);
		this.m_LanguageLabel.TabIndex = 8;
		this.m_LanguageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
		this.m_LanguageLabel.Click += new System.EventHandler(this.m_LanguageLabel_Click);
		this.m_LanguageLabel.MouseEnter += new System.EventHandler(this.HighlightOn);
		this.m_LanguageLabel.MouseLeave += new System.EventHandler(this.HighlightOff);
		// 
		// m_Radio
		// 
		this.m_Radio.BackColor = Color.FromArgb(255,223,140);
		this.m_Radio.Dock = System.Windows.Forms.DockStyle.Left;
		this.m_Radio.Location = new System.Drawing.Point(8, 0);
		this.m_Radio.Name = "radioButton";
		this.m_Radio.Size = new System.Drawing.Size(16, 56);
		this.m_Radio.TabIndex = 7;
		this.m_Radio.MouseEnter += new System.EventHandler(this.HighlightOn);
		this.m_Radio.MouseLeave += new System.EventHandler(this.HighlightOff);
		// 
		// Item
		// 
		this.Controls.Add(this.m_SignatureText);
		this.Controls.Add(this.m_TopLabel);
		this.Controls.Add(this.m_LanguageLabel);
		this.Controls.Add(this.m_Radio);
		this.Controls.Add(this.m_ColourPanel);
		this.Name = "Item";
		this.Size = new System.Drawing.Size(432, 56);
		this.ResumeLayout(false);

	}
	#endregion

	#region Event Handlers / Methods
	private void HighlightOn(object e, EventArgs s) {
		m_TopLabel.BackColor = SystemColors.Highlight;
		m_TopLabel.ForeColor = SystemColors.HighlightText;

		m_LanguageLabel.BackColor = SystemColors.Highlight;
		m_LanguageLabel.ForeColor = SystemColors.HighlightText;

		m_Radio.BackColor = SystemColors.Highlight;
		m_Radio.ForeColor = SystemColors.HighlightText;

		m_ColourPanel.BackColor = SystemColors.Highlight;
		m_ColourPanel.ForeColor = SystemColors.HighlightText;
	}

	/// <summary>
	/// These colours must match the ones set in InitializeComponent. The signature text is never
	/// recoloured.
	/// </summary>
	private void HighlightOff(object e, EventArgs s) {
		m_TopLabel.BackColor = Color.FromArgb(255,223,140);
		m_TopLabel.ForeColor = Color.FromArgb(64, 0, 64);

		m_LanguageLabel.BackColor = Color.FromArgb(255,223,140);
		m_LanguageLabel.ForeColor = Color.FromArgb(64, 0, 64);

		m_Radio.BackColor = Color.FromArgb(255,223,140);
		m_Radio.ForeColor = Color.FromArgb(64, 0, 64);

		m_ColourPanel.BackColor = Color.FromArgb(255,223,140);
		m_ColourPanel.ForeColor = Color.FromArgb(64, 0, 64);
	}

	public bool Checked {
		get { return m_Radio.Checked; }
		set { m_Radio.Checked = value; }
	}

	public event EventHandler SelectionChanged {
		// Synchronized add and remove lock on the instance while the delegate is combined or
		// removed.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { checkEvent = (EventHandler)Delegate.Combine(checkEvent, value); }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { checkEvent = (EventHandler)Delegate.Remove(checkEvent, value); }
	}

	private void m_Panel_CheckChanged(object e, EventArgs s) {
		// The local copy keeps a remove between the null check and the call from leaving a null
		// delegate. Handlers receive null as their EventArgs.
		EventHandler handler = checkEvent;
		if (m_Radio.Checked && handler != null) {
			handler(this, null);
		}
	}

	/// <summary>
	/// Unchecking also raises CheckedChanged, but SelectionChanged stays silent for it.
	/// </summary>
	private void m_LanguageLabel_Click(object e, EventArgs s) {
		m_Radio.Checked = !m_Radio.Checked;
	}

	private void m_TopLabel_Click(object e, EventArgs s) {
		m_Radio.Checked = !m_Radio.Checked;
	}
	#endregion

}
