/*
 * Hosts a DevExpress bar manager with one bar holding one large button, and exposes the button's
 * glyph and enabled state. It re-raises the button's click, double click, press and down-changed
 * events to handlers registered through the Add and Remove methods. Mouse down and up on the bar's
 * top dock control raise the same down-changed event. IsCursorOver relies on the nested
 * MouseHoldTracker, which samples the left mouse button on the shared timer for all instances at
 * once and records where a press started.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using ZalriLio.Util;
using Timer=System.Timers.Timer;
using UserControl=System.Windows.Forms.UserControl;

// Wraps a DevExpress.XtraBars.BarLargeButtonItem, for aesthetic
// purposes does *not* use a nested control system.  This game
// *requires* bar managers.  Ugly, but not literally, for once.
internal class ToolsBarButton : UserControl
{
    private bool m_IsMouseDown;
    private IContainer components;
    private BarManager m_BarManager;
    private Bar m_ToolsBar;
    private BarLargeButtonItem m_Button;
    private BarDockControl m_BarDockControlTop;
    private BarDockControl m_BarDockControlBottom;
    private BarDockControl m_BarDockControlLeft;
    private BarDockControl m_BarDockControlRight;
    /// <summary>
    /// Handlers for all four events live in this set, each under its own static key object.
    /// </summary>
    private readonly EventHandlerSet m_EventHandler = EventHandlerSet.Synchronized(new EventHandlerSet());

    public ToolsBarButton()
	{
		// required for Windows Form Designer support
		InitializeComponent();
	}

    public Image Glyph
    {
        get {
            return m_Button.Glyph;
        }
        set {
            m_Button.Glyph = value;
        }
    }

    public bool IsCursorOver 
    {
        get
        {
            bool isDown;
            Point position;
            // Both values are read under the tracker's lock, so they come from the same sample.
            lock (MouseHoldTracker.SyncRoot)
            {
                isDown = MouseHoldTracker.IsLeftButtonDown;
                position = MouseHoldTracker.MousePosition;
            }
            if (isDown)
            {
                // The position is in screen coordinates and is where the press was first seen, not
                // where the cursor is now. The result is true only while the left button is held
                // and that point lies inside this control.
                if (this.ClientRectangle.Contains(this.PointToClient(position)))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool Active
    {
        set
        {
        }
    }

    private static readonly object DownChangedEvent = new object();
    public void AddDownChanged(EventHandler<EventArgs> handler)
    {
        m_EventHandler.AddHandler(DownChangedEvent, handler);
    }

    public void RemoveDownChanged(EventHandler<EventArgs> handler)
    {
        m_EventHandler.RemoveHandler(DownChangedEvent, handler);
    }

    private static readonly object ClickEvent = new object();
    public void AddClick(EventHandler<EventArgs> handler)
    {
        m_EventHandler.AddHandler(ClickEvent, handler);
    }

    public void RemoveClick(EventHandler<EventArgs> handler)
    {
        m_EventHandler.RemoveHandler(ClickEvent, handler);
    }

    private static readonly object DoubleClickEvent = new object();
    public void AddDoubleClick(EventHandler<EventArgs> handler)
    {
        m_EventHandler.AddHandler(DoubleClickEvent, handler);
    }

    public void RemoveDoubleClick(EventHandler<EventArgs> handler)
    {
        m_EventHandler.RemoveHandler(DoubleClickEvent, handler);
    }

    private static readonly object PressEvent = new object();
    public void AddPress(EventHandler<EventArgs> handler)
    {
        m_EventHandler.AddHandler(PressEvent, handler);
    }

    public void RemovePress(EventHandler<EventArgs> handler)
    {
        m_EventHandler.RemoveHandler(PressEvent, handler);
    }

    private void OnDownChanged(object sender, ItemClickEventArgs e)
    {
        m_EventHandler.Fire(DownChangedEvent, this, EventArgs.Empty);
    }

    private void OnClick( object sender, ItemClickEventArgs e )
    {
        m_EventHandler.Fire(ClickEvent, this, EventArgs.Empty);
    }

    private void OnDoubleClick(object sender, ItemClickEventArgs e)
    {
        m_EventHandler.Fire(DoubleClickEvent, this, EventArgs.Empty);
    }

    private void OnPress(object sender, ItemClickEventArgs e)
    {
        m_EventHandler.Fire(PressEvent, this, EventArgs.Empty);
    }

    /// <summary>
    /// This hides Control.Enabled and sets the inner button instead; code holding a plain Control
    /// reference still reaches the base property.
    /// </summary>
    public new bool Enabled
    {
        get
        {
            return m_Button.Enabled;
        }
        set
        {
            m_Button.Enabled = value;
        }
    }

    private void FireDownChanged()
    {
        m_EventHandler.Fire(DownChangedEvent, this, EventArgs.Empty);
    }

    private void OnMouseDown(object sender, MouseEventArgs e)
    {
        m_IsMouseDown = true;
        FireDownChanged();
    }

    private void OnMouseUp(object sender, MouseEventArgs e)
    {
        m_IsMouseDown = false;
        FireDownChanged();
    }

    protected override void Dispose(bool disposing)
    {
        // An InvalidOperationException while disposing the components is ignored, so the base
        // disposal still runs.
        if (disposing && components != null)
        {
            try
            {
                components.Dispose();
            }
            catch (InvalidOperationException)
            {
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the bar manager, the single bar docked at the top and its one button. It wires the
    /// button's item events to the On handlers and the top dock control's mouse events to
    /// OnMouseDown and OnMouseUp.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ToolsBarButton));
        this.m_BarManager = new BarManager(this.components);
        this.m_ToolsBar = new Bar();
        this.m_Button = new BarLargeButtonItem();
        this.m_BarDockControlTop = new BarDockControl();
        this.m_BarDockControlBottom = new BarDockControl();
        this.m_BarDockControlLeft = new BarDockControl();
        this.m_BarDockControlRight = new BarDockControl();
        ((ISupportInitialize)(this.m_BarManager)).BeginInit();
        this.SuspendLayout();
        // 
        // m_BarManager
        // 
        this.m_BarManager.Bars.AddRange(new Bar[] { this.m_ToolsBar });
        this.m_BarManager.DockControls.Add(this.m_BarDockControlTop);
        this.m_BarManager.DockControls.Add(this.m_BarDockControlBottom);
        this.m_BarManager.DockControls.Add(this.m_BarDockControlLeft);
        this.m_BarManager.DockControls.Add(this.m_BarDockControlRight);
        this.m_BarManager.Form = this;
        this.m_BarManager.Items.AddRange(new BarItem[] { this.m_Button });
        this.m_BarManager.MaxItemId = 4;
        // 
        // m_ToolsBar
        // 
        this.m_ToolsBar.BarName = "Tools";
        this.m_ToolsBar.DockCol = 0;
        this.m_ToolsBar.DockRow = 0;
        this.m_ToolsBar.DockStyle = BarDockStyle.Top;
        this.m_ToolsBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(this.m_Button) });
        this.m_ToolsBar.OptionsBar.AllowQuickCustomization = false;
        this.m_ToolsBar.OptionsBar.DisableCustomization = true;
        this.m_ToolsBar.OptionsBar.DrawDragBorder = false;
        this.m_ToolsBar.OptionsBar.RotateWhenVertical = false;
        this.m_ToolsBar.OptionsBar.UseWholeRow = true;
        this.m_ToolsBar.Text = "Tools";
        // 
        // m_Button
        // 
        this.m_Button.Alignment = BarItemLinkAlignment.Left;
        this.m_Button.Glyph = ((Image)(resources.GetObject("m_Button.Glyph")));
        this.m_Button.Id = 3;
        this.m_Button.MinSize = new Size(18, 40);
        this.m_Button.Name = "m_Button";
        this.m_Button.ItemDoubleClick += new ItemClickEventHandler(this.OnDoubleClick);
        this.m_Button.ItemClick += new ItemClickEventHandler(this.OnClick);
        this.m_Button.ItemPress += new ItemClickEventHandler(this.OnPress);
        this.m_Button.DownChanged += new ItemClickEventHandler(this.OnDownChanged);
        // 
        // m_BarDockControlTop
        // 
        this.m_BarDockControlTop.MouseDown += new MouseEventHandler(this.OnMouseDown);
        this.m_BarDockControlTop.MouseUp += new MouseEventHandler(this.OnMouseUp);
        // 
        // ToolsBarButton
        // 
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.m_BarDockControlLeft);
        this.Controls.Add(this.m_BarDockControlRight);
        this.Controls.Add(this.m_BarDockControlBottom);
        this.Controls.Add(this.m_BarDockControlTop);
        this.Name = "SeriouslyCheekyButton";
        this.Size = new Size(22, 44);
        ((ISupportInitialize)(this.m_BarManager)).EndInit();
        this.ResumeLayout(false);
    }

    private static class MouseHoldTracker
    {
        /// <summary>
        /// The position recorded whenever a sample finds the left button up.
        /// </summary>
        private static readonly Point NotClicking = new Point(int.MinValue, int.MaxValue);
        internal static readonly object SyncRoot = new object();
        private static bool m_IsMouseDown;
        private static Point m_MousePosition = new Point(int.MinValue, int.MinValue);
        /// <summary>
        /// Starts at -1, so the first tick moves it to 0 and takes a sample.
        /// </summary>
        private static int m_Count = -1;
        private static System.Timers.ElapsedEventHandler m_TimerHandler;

        static MouseHoldTracker()
        {
            m_TimerHandler = new System.Timers.ElapsedEventHandler(OnTimerTick);
            // Subscribed once per process; the unload and exit handlers take the subscription off
            // again.
            SharedTimer.Instance.Elapsed += m_TimerHandler;
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(OnAppDomainUnload);
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
        }

        private static void OnAppDomainUnload(object sender, EventArgs e)
        {
            CleanUp();
        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            CleanUp();
        }

        private static void OnTimerTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Counts 0 to 4 and wraps, so only every fifth tick samples the mouse: every 250 ms at
            // the shared timer's 50 ms interval.
            m_Count++;

            if (m_Count > 4)
            {
                m_Count = 0;
            }

            if (m_Count != 0)
            {
                return;
            }

            // Elapsed runs on a thread-pool thread because the timer has no synchronizing object,
            // so the state changes under the same lock IsCursorOver reads with.
            lock (SyncRoot)
            {
                if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
                {
                    // The position is taken only when a press is first seen, so it stays at the
                    // press point while the button is held.
                    if (!m_IsMouseDown)
                    {
                        m_IsMouseDown = true;
                        m_MousePosition = Control.MousePosition;
                        return;
                    }
                }
                else
                {
                    m_IsMouseDown = false;
                    m_MousePosition = NotClicking;
                }
            }
        }

        private static void CleanUp()
        {
            if (m_TimerHandler != null)
            {
                try
                {
                    Timer timer = SharedTimer.Instance;

                    if (timer != null)
                    {
                        try
                        {
                            timer.Elapsed -= m_TimerHandler;
                        }
                        catch (ObjectDisposedException)
                        {
                        }
                    }
                }
                finally
                {
                    // Cleared even if removal fails, so whichever of the unload and exit calls
                    // comes second does nothing.
                    m_TimerHandler = null;
                }
            }
        }

        internal static bool IsLeftButtonDown { get { return m_IsMouseDown; } }

        internal static Point MousePosition { get { return m_MousePosition; } }
    }
}
