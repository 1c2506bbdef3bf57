/*
 * Draws one frame of a spinner image sequence, centred, and moves to the next frame every 80 ms
 * while its timer runs; Spin starts and stops that timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A small animated busy indicator; it turns through the twelve SpinnerImages frames while Spin is set.
/// </summary>
internal class WaitSpinner : Control
{
    private readonly Timer m_Timer = new Timer();
    private int m_Frame;

    public WaitSpinner()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        m_Timer.Interval = 80;
        m_Timer.Tick += new EventHandler(OnTick);
        Size = new Size(16, 16);
    }

    public bool Spin
    {
        get { return m_Timer.Enabled; }
        set
        {
            m_Timer.Enabled = value;
            // Repaints at once so the current frame shows on start. The frame index is kept, so
            // spinning resumes where it stopped.
            Invalidate();
        }
    }

    private void OnTick(object sender, EventArgs e)
    {
        // Wraps around the frame array: with n frames, frame n-1 is followed by frame 0.
        m_Frame = (m_Frame + 1) % SpinnerImages.SpinFrames.Length;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Image frame = SpinnerImages.SpinFrames[m_Frame];
        if (frame != null)
        {
            e.Graphics.DrawImage(frame, (Width - frame.Width) / 2, (Height - frame.Height) / 2, frame.Width, frame.Height);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            m_Timer.Dispose();
        }
        base.Dispose(disposing);
    }
}
