using System.Windows.Forms;

/// <summary>
/// Shows one control at a time, filling the panel; Transition swaps the shown control for another.
/// </summary>
internal class TransitionPanel : Panel
{
    private Control m_Control;

    public TransitionPanel()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
    }

    /// <summary>
    /// The control currently shown, or null.
    /// </summary>
    public Control Control
    {
        get { return m_Control; }
    }

    public void Transition(Control control)
    {
        if (InvokeRequired)
        {
            Invoke(new MethodInvoker(delegate { Transition(control); }));
            return;
        }
        if (control == m_Control)
        {
            return;
        }
        SuspendLayout();
        try
        {
            Control previous = m_Control;
            m_Control = control;
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                if (control.Parent != this)
                {
                    Controls.Add(control);
                }
                control.Visible = true;
                control.BringToFront();
            }
            if (previous != null && previous != control)
            {
                Controls.Remove(previous);
            }
        }
        finally
        {
            ResumeLayout(true);
        }
    }
}
