/*
 * Centres a busy spinner and a grey message in a window-coloured panel. It lays them out again
 * whenever the text or the panel size changes, and it animates the spinner only while the panel is
 * visible.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Shown by the explorer while it works: a spinner and a message in the middle of the panel.
/// </summary>
internal class WaitPanel : Panel
{
    private readonly WaitSpinner m_Spinner = new WaitSpinner();
    private readonly Label m_Message = new Label();

    public WaitPanel()
    {
        BackColor = SystemColors.Window;
        m_Spinner.MinimumSize = new Size(16, 16);
        m_Message.AutoSize = true;
        m_Message.ForeColor = SystemColors.GrayText;
        Controls.Add(m_Spinner);
        Controls.Add(m_Message);
    }

    public void SetMessage(string message)
    {
        m_Message.Text = message;
        Arrange();
    }

    protected override void OnVisibleChanged(System.EventArgs e)
    {
        base.OnVisibleChanged(e);
        m_Spinner.Spin = Visible;
    }

    protected override void OnResize(System.EventArgs e)
    {
        base.OnResize(e);
        Arrange();
    }

    private void Arrange()
    {
        // The spinner, a 6-pixel gap and the message are centred as one row. For example, a
        // 400x200 client area, a 16-pixel spinner and a 100-pixel message give width 122, left
        // 139, and a spinner top of 92.
        int width = m_Spinner.Width + 6 + m_Message.PreferredWidth;
        int left = (ClientSize.Width - width) / 2;
        int top = ClientSize.Height / 2;
        m_Spinner.Location = new Point(left, top - m_Spinner.Height / 2);
        m_Message.Location = new Point(left + m_Spinner.Width + 6, top - m_Message.PreferredHeight / 2);
    }
}
