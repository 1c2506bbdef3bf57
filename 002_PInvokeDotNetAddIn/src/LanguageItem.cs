/*
 * A user control that shows one signature as a selectable row: a read-only multiline text box with
 * a header label and a language label above and beside it, and a radio button on the left. All
 * five child controls share one MouseEnter and one MouseLeave handler, so the row changes to the
 * system highlight colours as a unit and returns to its fixed pale yellow and dark purple colours
 * as a unit. Clicking either label toggles the radio button. When the radio button becomes
 * checked, the control raises its own CheckedChanged event, so a parent can react to the selection
 * of a row.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class LanguageItem : UserControl
{
    private Label label1;
    private TextBox textBox1;
    private Label topLabel;
    private Label languageLabel;
    private RadioButton radioButton;

    private System.ComponentModel.Container components = null;

    public LanguageItem()
    {
        this.InitializeComponent();
        textBox1.BackColor = System.Drawing.SystemColors.Window;
        // Hooked after InitializeComponent because the radio button only exists once that method
        // has run.
        radioButton.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
    }

    /// <summary>
    /// Overridden so that setting Text on the row fills the signature box rather than the control's
    /// own caption.
    /// </summary>
    public override string Text
    {
        get
        {
            return textBox1.Text;
        }
        set
        {
            textBox1.Text = value;
        }
    }

    /// <summary>
    /// The height is the header label plus lineCount text lines of font height plus 2 pixels each,
    /// truncated after multiplying; for example, a 16-pixel header, a 13-pixel font and 3 lines
    /// give 16 + 45 = 61.
    /// </summary>
    public void SetVisibleLines(int lineCount)
    {
        this.Height = topLabel.Height + 
            (int)((textBox1.Font.GetHeight() + 2) * lineCount);
    }

    public string TopText
    {
        get
        {
            return topLabel.Text;
        }
        set
        {
            topLabel.Text = value;
        }
    }

    public string LanguageText
    {
        get
        {
            return languageLabel.Text;
        }
        set
        {
            languageLabel.Text = value;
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

    private void InitializeComponent()
    {
        this.label1 = new System.Windows.Forms.Label();
        this.textBox1 = new System.Windows.Forms.TextBox();
        this.topLabel = new System.Windows.Forms.Label();
        this.languageLabel = new System.Windows.Forms.Label();
        this.radioButton = new System.Windows.Forms.RadioButton();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(223)), ((System.Byte)(140)));
        this.label1.Dock = System.Windows.Forms.DockStyle.Left;
        this.label1.Location = new System.Drawing.Point(0, 0);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(8, 56);
        this.label1.TabIndex = 0;
        this.label1.MouseEnter += new System.EventHandler(this.MouseEnter);
        this.label1.MouseLeave += new System.EventHandler(this.MouseLeave);
        // 
        // textBox1
        // 
        this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
        this.textBox1.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
        this.textBox1.Location = new System.Drawing.Point(56, 16);
        this.textBox1.Multiline = true;
        this.textBox1.Name = "textBox1";
        this.textBox1.ReadOnly = true;
        this.textBox1.Size = new System.Drawing.Size(376, 40);
        this.textBox1.TabIndex = 10;
        this.textBox1.Text = "";
        this.textBox1.MouseEnter += new System.EventHandler(this.MouseEnter);
        this.textBox1.MouseLeave += new System.EventHandler(this.MouseLeave);
        // 
        // topLabel
        // 
        this.topLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(223)), ((System.Byte)(140)));
        this.topLabel.Dock = System.Windows.Forms.DockStyle.Top;
        this.topLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(64)));
        this.topLabel.Location = new System.Drawing.Point(56, 0);
        this.topLabel.Name = "topLabel";
        this.topLabel.Size = new System.Drawing.Size(376, 16);
        this.topLabel.TabIndex = 9;
        this.topLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.topLabel.Click += new System.EventHandler(this.topLabel_Click);
        this.topLabel.MouseEnter += new System.EventHandler(this.MouseEnter);
        this.topLabel.MouseLeave += new System.EventHandler(this.MouseLeave);
        // 
        // languageLabel
        // 
        this.languageLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(223)), ((System.Byte)(140)));
        this.languageLabel.Dock = System.Windows.Forms.DockStyle.Left;
        this.languageLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(0)), ((System.Byte)(64)));
        this.languageLabel.Location = new System.Drawing.Point(24, 0);
        this.languageLabel.Name = "languageLabel";
        this.languageLabel.Size = new System.Drawing.Size(32, 56);
        this.languageLabel.TabIndex = 8;
        this.languageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.languageLabel.Click += new System.EventHandler(this.languageLabel_Click);
        this.languageLabel.MouseEnter += new System.EventHandler(this.MouseEnter);
        this.languageLabel.MouseLeave += new System.EventHandler(this.MouseLeave);
        // 
        // radioButton
        // 
        this.radioButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(223)), ((System.Byte)(140)));
        this.radioButton.Dock = System.Windows.Forms.DockStyle.Left;
        this.radioButton.Location = new System.Drawing.Point(8, 0);
        this.radioButton.Name = "radioButton";
        this.radioButton.Size = new System.Drawing.Size(16, 56);
        this.radioButton.TabIndex = 7;
        this.radioButton.MouseEnter += new System.EventHandler(this.MouseEnter);
        this.radioButton.MouseLeave += new System.EventHandler(this.MouseLeave);
        // 
        // Item
        // 
        this.Controls.Add(this.textBox1);
        this.Controls.Add(this.topLabel);
        this.Controls.Add(this.languageLabel);
        this.Controls.Add(this.radioButton);
        this.Controls.Add(this.label1);
        this.Name = "Item";
        this.Size = new System.Drawing.Size(432, 56);
        this.ResumeLayout(false);

    }

    /// <summary>
    /// The text box and the other children call this too, but the text box keeps its own colours;
    /// only the four coloured strips change.
    /// </summary>
    private void MouseEnter(object sender, EventArgs e)
    {
        topLabel.BackColor = SystemColors.Highlight;
        topLabel.ForeColor = SystemColors.HighlightText;
        languageLabel.BackColor = SystemColors.Highlight;
        languageLabel.ForeColor = SystemColors.HighlightText;
        radioButton.BackColor = SystemColors.Highlight;
        radioButton.ForeColor = SystemColors.HighlightText;
        label1.BackColor = SystemColors.Highlight;
        label1.ForeColor = SystemColors.HighlightText;
    }

    /// <summary>
    /// These literal colours must match the ones set in InitializeComponent, or a row will look
    /// different after the first hover.
    /// </summary>
    private void MouseLeave(object sender, System.EventArgs e)
    {
        topLabel.BackColor = Color.FromArgb(255, 223, 140);			
        topLabel.ForeColor = Color.FromArgb(64, 0, 64);			
        languageLabel.BackColor = Color.FromArgb(255, 223, 140);			
        languageLabel.ForeColor = Color.FromArgb(64, 0, 64);			
        radioButton.BackColor = Color.FromArgb(255, 223, 140);			
        radioButton.ForeColor = Color.FromArgb(64, 0, 64);			
        label1.BackColor = Color.FromArgb(255, 223, 140);			
        label1.ForeColor = Color.FromArgb(64, 0, 64);
    }

    /// <summary>
    /// Setting this to true goes through the radio button's handler, so it raises CheckedChanged
    /// just as a click does.
    /// </summary>
    public bool Selected
    {
        get
        {
            return radioButton.Checked;
        }
        set
        {
            radioButton.Checked = value;
        }
    }

    public event EventHandler CheckedChanged;
    /// <summary>
    /// Fires only when the button becomes checked, with null EventArgs; clearing it raises nothing.
    /// Because each radio button sits alone in its own control, checking one row does not clear the
    /// radio buttons in other rows.
    /// </summary>
    private void radioButton_CheckedChanged(object sender, EventArgs e)
    {
        if(radioButton.Checked)
        {
            EventHandler handler = CheckedChanged;
            if(handler != null)
            {
                handler(this, null);
            }
        }
    }

    /// <summary>
    /// This is a toggle, so clicking the label of a checked row unchecks it, and that raises no
    /// event.
    /// </summary>
    private void languageLabel_Click(object sender, EventArgs e)
    {
        radioButton.Checked = !radioButton.Checked;
    }

    private void topLabel_Click(object sender, EventArgs e)
    {
        radioButton.Checked = !radioButton.Checked;
    }
}
