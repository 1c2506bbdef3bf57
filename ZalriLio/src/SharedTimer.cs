using System.Timers;

/// <summary>
/// One timer that drives all the small animations (breadcrumb fading, mouse hold tracking), so
/// that they do not each need a timer of their own.
/// </summary>
internal static class SharedTimer
{
    private static readonly Timer s_Timer = CreateTimer();

    private static Timer CreateTimer()
    {
        Timer timer = new Timer(50);
        timer.AutoReset = true;
        timer.Enabled = true;
        return timer;
    }

    internal static Timer Instance
    {
        get { return s_Timer; }
    }
}
