/*
 * Draws a message, word-wrapped and horizontally centred in grey system text, with an optional
 * image centred above it, and centres the pair vertically in the control. Setting Message, Image
 * or MessageFont invalidates the control, and OnPaint works out the whole layout again from the
 * current client size.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A plain panel that shows a message (with an optional image above it) in its middle, used where a
/// view has nothing to show.
/// </summary>
internal class EmptyMessagePanel : Control
{
    private string m_Message = string.Empty;
    private Image m_Image;
    private Font m_MessageFont;

    public EmptyMessagePanel()
    {
        // User painting is double-buffered, and ResizeRedraw makes a resize repaint and re-centre
        // the content.
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    public string Message
    {
        get { return m_Message; }
        set
        {
            // Null is stored as an empty string, so OnPaint has a string to measure.
            m_Message = value == null ? string.Empty : value;
            Invalidate();
        }
    }

    /// <summary>
    /// The image drawn above the message; may be null.
    /// </summary>
    public Image Image
    {
        get { return m_Image; }
        set
        {
            m_Image = value;
            Invalidate();
        }
    }

    public Font MessageFont
    {
        // Falls back to the control's own Font until a font is set.
        get { return m_MessageFont == null ? Font : m_MessageFont; }
        set
        {
            m_MessageFont = value;
            Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Graphics g = e.Graphics;
        // The text gets a 20-pixel margin on each side, so with a client width of 40 or less
        // nothing is drawn.
        int width = ClientSize.Width - 40;
        if (width <= 0)
        {
            return;
        }
        Size textSize = TextRenderer.MeasureText(g, m_Message, MessageFont, new Size(width, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);
        int imageHeight = m_Image == null ? 0 : m_Image.Height + 12;
        // With a 475-pixel-high client, 26 pixels of text and a 48-pixel image (60 with its
        // 12-pixel gap), top is (475 - 26 - 60) / 2 = 194. Content taller than the client is
        // pinned 8 pixels from the top.
        int top = (ClientSize.Height - textSize.Height - imageHeight) / 2;
        if (top < 8)
        {
            top = 8;
        }
        if (m_Image != null)
        {
            g.DrawImage(m_Image, (ClientSize.Width - m_Image.Width) / 2, top, m_Image.Width, m_Image.Height);
            top += imageHeight;
        }
        Rectangle textBounds = new Rectangle(20, top, width, textSize.Height);
        TextRenderer.DrawText(g, m_Message, MessageFont, textBounds, SystemColors.GrayText, TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter);
    }
}
