/*
 * Draws one segment of a horizontal breadcrumb bar: a caption above a dropdown, on an arrow-shaped
 * gradient background. Segments are linked to a previous and a next segment. Each one places
 * itself just right of its previous, and every location change cascades to the next, so dragging
 * any segment moves the root and the whole chain sideways. Background images are rendered again
 * whenever the size is recalculated, and OnPaint layers a tail image, chosen from the next
 * segment's fade and drag state, under the segment's own body image. A shared timer steps the fade
 * level from 255 down to 0 once the segment is neither active nor hovered, and dropdown selections
 * and finished drags are reported to registered handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using ZalriLio.Util;
using ZalriLio.ExceptionHunter.UI;

internal class Breadcrumb : UserControl
{
    /// <summary>
    /// Neighbours in the chain; the root has no previous and the last segment has no next, and the
    /// previous segment paints this one's tail area, so both must be kept in step.
    /// </summary>
    private Breadcrumb mPrevious;
    private Breadcrumb mNext;
    /// <summary>
    /// Fade level from 0 (fully faded) to 255 (fully active); OnPaint picks the body image from it
    /// and the previous segment picks its tail image from it.
    /// </summary>
    private int opacity;
    private bool mMouseOver;
    private bool mDragging;
    /// <summary>
    /// Re-entrancy guard for OnSelectedValueChanged, because that handler writes EditValue on the
    /// same combo box whose change event called it.
    /// </summary>
    private bool mAlreadyInOnSelectedValueChanged;
    /// <summary>
    /// Counts shared-timer ticks so the fade advances only on every fourth tick.
    /// </summary>
    private int mTimerCounter;
    private Cursor grabCursor;
    private Cursor grabbingCursor;
    /// <summary>
    /// Screen mouse position at drag start and the root's location at that moment; a drag moves the
    /// root by the mouse offset from these two values.
    /// </summary>
    private Point mMouseDownPosition;
    private Point mStartLocation;
    /// <summary>
    /// Kept as one delegate instance so SetFadeTimer adds and removes the same handler on the
    /// shared timer.
    /// </summary>
    private readonly System.Timers.ElapsedEventHandler mTimerHandler;
    private System.ComponentModel.IContainer components;
    private ComboBoxEdit comboBox;
    private LabelControl labelCaption;
    private bool mActivated = true;
    /// <summary>
    /// Number of fade steps between fully active and fully faded; it sets both the timer's step
    /// size and how many transition images are rendered.
    /// </summary>
    private int mSegmentCount = 2;
    private bool mDisplayDataTypeName = true;
    private bool mDisplayCombobox = true;
    /// <summary>
    /// Horizontal inset of the caption and combo box; counted twice in the width computed by
    /// ResizeAll.
    /// </summary>
    private int mMargin = 8;
    private bool mShowBackground = true;
    private bool mFadeEnabled = true;
    /// <summary>
    /// Eight pre-rendered images, in the order RefreshBreadcrumbImages adds them: 0 start body, 1
    /// active body, 2 dragging body, 3 last body, 4 start tail, 5 active tail, 6 dragging tail, 7
    /// last tail; OnPaint indexes them by these positions.
    /// </summary>
    private IList<Image> normalBreadcrumbImages = new List<Image>(4);
    /// <summary>
    /// Body images that blend between images 0 and 1, one per fade step.
    /// </summary>
    private IList<Image> normalBreadcrumbTransitionImages = new List<Image>(4);
    /// <summary>
    /// Tail images that blend between images 4 and 5, one per fade step, used when painting the
    /// tail of the previous segment's fade.
    /// </summary>
    private IList<Image> activeBreadcrumbTransitionImages = new List<Image>(4);
    /// <summary>
    /// Handlers for both events share one synchronized set, keyed by the static key objects at the
    /// end of the class.
    /// </summary>
    private readonly EventHandlerSet mEventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());

    /// <summary>
    /// Builds the child controls, sets styles for double-buffered painting on a transparent
    /// background, then sizes, renders and places the segment. The fade timer is not hooked up
    /// here; SetFadeTimer(true) has to be called for fading to run.
    /// </summary>
    public Breadcrumb()
    {
        InitializeComponent();
        // Clears the placeholder value set in InitializeComponent at run time only, so the
        // designer still shows sample text.
        if (!DesignMode)
            comboBox.EditValue = null;
        Assembly a = Assembly.GetAssembly(typeof (Breadcrumb));
        // Both cursors are loaded from resources embedded in this assembly; Dispose releases them.
        grabCursor = new Cursor(a.GetManifestResourceStream("ZalriLio.ExceptionHunter.UI.Explorer.open_hand.cur"));
        grabbingCursor = new Cursor(a.GetManifestResourceStream("ZalriLio.ExceptionHunter.UI.Explorer.hand_grab.cur"));
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        SetStyle(ControlStyles.UserPaint, true);
        comboBox.BackColor = Color.Transparent;
        BackColor = Color.Transparent;

        // RepositionComponents lays out the children and ends in ResizeAll, which sets the size
        // and renders the images; Reposition then places the segment after its previous one, if it
        // has one.
        RepositionComponents();
        Reposition();
        mTimerHandler = new System.Timers.ElapsedEventHandler(OnTimerElapsed);
    }

    /// <summary>
    /// Subscribes to or unsubscribes from the process-wide shared timer; subscribing twice adds the
    /// handler twice, so calls should alternate.
    /// </summary>
    public void SetFadeTimer(bool enabled)
    {
        if (enabled)
        {
            SharedTimer.Instance.Elapsed += mTimerHandler;
        }
        else
        {
            SharedTimer.Instance.Elapsed -= mTimerHandler;
        }
    }

    /// <summary>
    /// Advances the fade by one step on every fourth tick. System.Timers events arrive on a worker
    /// thread, so the call is first re-posted to the UI thread with BeginInvoke and the counter
    /// only changes there.
    /// </summary>
    private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        if (InvokeRequired)
        {
            BeginInvoke(new EventHandler<System.Timers.ElapsedEventArgs>(OnTimerElapsed), new object[] {sender, e});
            return;
        }
        mTimerCounter++;

        // No fading while active, while hovered, when already at 0, or on three ticks out of four.
        if (GetIsActive() || mMouseOver || opacity <= 0 || mTimerCounter % 4 != 0)
            return;

        // fade gradually
        if (mSegmentCount > 0)
        {
            // Moves the level down to the next step boundary. With mSegmentCount 2 the step is
            // 127: from 255, step is 0 and the new level is 255-127 = 128; from 128, step is 1 and
            // the level is 255-254 = 1; from 1, step is 2 and 255-381 is negative, so it is set to
            // 0.
            int opacityStep = 255 / mSegmentCount;
            int step = (255 - opacity) / opacityStep;
            int aTimesTheSame = 255 - opacityStep * (step + 1);
            // If the computed boundary is not below the current level, one more step is taken so
            // each tick lowers the level.
            if (aTimesTheSame >= opacity)
            {
                aTimesTheSame -= opacityStep;
            }
            if (aTimesTheSame <= 0) aTimesTheSame = 0;
            SetFadeLevel(aTimesTheSame);
        }
        else
        {
            SetFadeLevel(0); // fade at once
        }
    }

    /// <summary>
    /// Walks up the Parent chain and returns the nearest BreadcrumbCanvas ancestor, or null when
    /// the segment is not hosted in one.
    /// </summary>
    private BreadcrumbCanvas FindParentExplorer()
    {
        Control control = this;
        do
        {
            Control parent = control.Parent;
            if (parent is BreadcrumbCanvas)
                return parent as BreadcrumbCanvas;
            control = parent;
        } while (control != null);
        return null;
    }

    /// <summary>
    /// Recomputes the segment size from the canvas height and the widest visible child, renders the
    /// images again for that size and moves the next segment to the new right edge.
    /// </summary>
    private void ResizeAll()
    {
        BreadcrumbCanvas explorer = FindParentExplorer();
        
        // Fills the canvas height less one pixel, since Reposition puts the root at y 1; with no
        // canvas, 42 is used.
        int height = explorer == null ? 42 : explorer.Height - 1;
        int width = 0;
        if (mDisplayDataTypeName)
        {
            Size size = labelCaption.PreferredSize;
            width = size.Width;
        }
        // The combo box is given at least 64 pixels plus 10 percent. Example: best width 100 gives
        // 110, which wins over a 58-pixel caption.
        if (mDisplayCombobox)
        {
            width = Math.Max(width,
                             Math.Max(comboBox.CalcBestSize().Width, 64)*110/100);
        }
        // Adds both margins and half the height for the arrow tip. Continuing the example with
        // margin 8 and height 42: 110 + 16 + 21 = 147.
        width += 2*mMargin + height/2;

        if (Height != height || Width != width)
        {
            Size = new Size(width, height);
            // The canvas is invalidated because the change in size moves where the following
            // segments are drawn.
            if (explorer != null)
            {
                explorer.Invalidate();
            }
        }
        // Images are rendered on every call, even when the size is unchanged, so caption, item and
        // font changes that reach here also refresh them.
        RefreshBreadcrumbImages();
        if (mNext != null)
        {
            mNext.Reposition();
        }
    }

    /// <summary>
    /// Shows or hides the caption and combo box and centres them vertically. With both shown, the
    /// caption is centred on the upper quarter line and the combo box on the lower one; a single
    /// child is centred on the middle. Example: Height 42 and a caption 13 high gives y = 10 - 6 =
    /// 4.
    /// </summary>
    private void RepositionComponents()
    {
        labelCaption.Visible = mDisplayDataTypeName;
        comboBox.Visible = mDisplayCombobox;
        if (mDisplayDataTypeName)
        {
            if (mDisplayCombobox)
            {
                labelCaption.Location = new Point(mMargin, Height/4 - labelCaption.PreferredSize.Height/2);
                comboBox.Location = new Point(mMargin, Height*3/4 - comboBox.PreferredSize.Height/2);
            }
            else
            {
                labelCaption.Location = new Point(mMargin, Height/2 - labelCaption.PreferredSize.Height/2);
            }
        }
        else
        {
            if (mDisplayCombobox)
            {
                comboBox.Location = new Point(mMargin, Height/2 - comboBox.PreferredSize.Height/2);
            }
        }
        // Sizing comes after layout so the caption and combo widths are read with their new
        // visibility.
        ResizeAll();
        Invalidate();
    }

    /// <summary>
    /// The root sits at (0, 1); every other segment takes the previous segment's right edge and y.
    /// Setting Location raises OnLocationChanged, which repositions the next segment in turn.
    /// </summary>
    private void Reposition()
    {
        Point location;
        if (mPrevious == null)
        {
            location = new Point(0, 1);
        }
        else
        {
            Point previousLocation = mPrevious.Location;
            location = new Point(previousLocation.X + mPrevious.Width, previousLocation.Y);
        }
        if (Location != location)
        {
            Location = location;
        }
    }

    public bool GetShowCaption()
    {
        return mDisplayDataTypeName;
    }

    public void SetShowCaption(bool value)
    {
        if (mDisplayDataTypeName != value)
        {
            mDisplayDataTypeName = value;
            RepositionComponents();
        }
    }

    public string GetCaptionText()
    {
        return labelCaption.Text;
    }

    public void SetCaptionText(string value)
    {
        labelCaption.Text = value;
    }

    public bool GetShowSelector()
    {
        return mDisplayCombobox;
    }

    public void SetShowSelector(bool value)
    {
        if (mDisplayCombobox != value)
        {
            mDisplayCombobox = value;
            RepositionComponents();
        }
    }

    public IEnumerable GetItems()
    {
        ComboBoxItemCollection items = this.comboBox.Properties.Items;
        if (items != null)
            return items;
        return new ArrayList(0);
    }

    /// <summary>
    /// Replaces every combo item inside BeginUpdate/EndUpdate so the list is rebuilt as one batch.
    /// A null value throws when enumerated. The resize afterwards lets the combo box width follow
    /// the new items.
    /// </summary>
    public void SetItems(IEnumerable value)
    {
        ComboBoxItemCollection items = this.comboBox.Properties.Items;
        items.BeginUpdate();
        try
        {
            items.Clear();
            foreach (object item in value)
                items.Add(item);
        }
        finally
        {
            items.EndUpdate();
        }
        this.ResizeAll();
    }

    public object GetSelectedItem()
    {
        return comboBox.SelectedItem;
    }

    /// <summary>
    /// For a DropdownItem, the edit value shows its SelectedName; any other object is used as the
    /// edit value unchanged.
    /// </summary>
    public void SetSelectedItem(object value)
    {
        comboBox.SelectedItem = value;
        DropdownItem wrapper = value as DropdownItem;
        comboBox.EditValue = wrapper == null ? value : wrapper.SelectedName;
        ResizeAll();
    }

    public int GetItemMargin()
    {
        return mMargin;
    }

    public void SetItemMargin(int value)
    {
        if (mMargin != value)
        {
            mMargin = value;
            ResizeAll();
        }
    }

    public int GetSegmentCount()
    {
        return mSegmentCount;
    }

    /// <summary>
    /// Takes effect for the timer at once, but the transition images keep the old count until
    /// RefreshBreadcrumbImages runs again, for example from ResizeAll.
    /// </summary>
    public void SetSegmentCount(int value)
    {
        mSegmentCount = value;
    }

    /// <summary>
    /// Follows the previous links recursively up to the segment that has no previous one.
    /// </summary>
    public Breadcrumb GetRootCrumb()
    {
        if (mPrevious != null)
            return mPrevious.GetRootCrumb();
        return this;
    }

    public Breadcrumb GetParentCrumb()
    {
        return mPrevious;
    }

    /// <summary>
    /// Only the back link is set here; the caller also has to set the other segment's child link
    /// with SetChildCrumb so that repositioning and tail painting line up.
    /// </summary>
    public void SetParentCrumb(Breadcrumb value)
    {
        mPrevious = value;
        Reposition();
    }

    public Breadcrumb GetChildCrumb()
    {
        return mNext;
    }

    public void SetChildCrumb(Breadcrumb value)
    {
        mNext = value;
    }

    public bool GetIsActive()
    {
        return mActivated;
    }

    /// <summary>
    /// Activation jumps straight to full level so there is no fade-in. The previous segment is
    /// invalidated too, because it paints this segment's tail from this segment's state.
    /// </summary>
    public void SetIsActive(bool value)
    {
        if (mActivated != value)
        {
            mActivated = value;
            if (mActivated)
                SetFadeLevel(255); // avoid fade
            Invalidate();

            if (mPrevious != null)
                mPrevious.Invalidate();
        }
    }

    /// <summary>
    /// A non-root segment repaints itself and its previous segment right away, since the previous
    /// one draws this segment's tail. The root has no previous, so the whole canvas is repainted.
    /// </summary>
    private void Redraw()
    {
        if (mPrevious != null)
        {
            Invalidate();
            Update();
            mPrevious.Invalidate();
            mPrevious.Update();
        }
        else
        {
            BreadcrumbCanvas explorer = FindParentExplorer();
            if (explorer != null)
            {
                explorer.Invalidate();
                explorer.Update();
            }
        }
    }

    internal int GetFadeLevel()
    {
        return opacity;
    }

    /// <summary>
    /// The value is clamped into temp and compared with the current level; a redraw happens only
    /// when it differs.
    /// </summary>
    private void SetFadeLevel(int value)
    {
        int temp = value;
        if (temp < 0)
            temp = 0;
        else if (temp > 255)
            temp = 255;
        if (opacity != temp)
        {
            opacity = value;
            Redraw();
        }
    }

    public bool GetIsDragging()
    {
        return mDragging;
    }

    /// <summary>
    /// Changing the dragging state switches both the body image and the tail image of the previous
    /// segment, so a full Redraw is done.
    /// </summary>
    public void SetIsDragging(bool value)
    {
        if (mDragging != value)
        {
            mDragging = value;
            Redraw();
        }
    }

    public bool GetIsFadeEnabled()
    {
        return mFadeEnabled;
    }

    public void SetIsFadeEnabled(bool value)
    {
        mFadeEnabled = value;
    }

    /// <summary>
    /// The open-hand cursor is shown only for a segment that sits in a canvas and is linked to at
    /// least one other segment, because only then can it be dragged.
    /// </summary>
    private void ChangeCursor(Control control)
    {
        BreadcrumbCanvas explorer = FindParentExplorer();
        if (explorer != null)
        {
            if ((mPrevious != null) || (mNext != null))
            {
                control.Cursor = grabCursor;
                return;
            }
        }
        control.Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// Entering the segment clears the hover flag and activates it, which puts the fade level at
    /// 255.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e)
    {
        base.OnMouseEnter(e);
        mMouseOver = false;
        SetIsActive(true);

        ChangeCursor(this);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        base.OnMouseLeave(e);
        SetIsActive(false);

        Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// Records the screen mouse position and the root's location; DragIfNecessary measures all
    /// movement from these values.
    /// </summary>
    private void StartDragging()
    {
        SetIsDragging(true);
        mMouseDownPosition = Control.MousePosition;
        mStartLocation = GetRootCrumb().Location;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        StartDragging();
    }

    /// <summary>
    /// Moves the root horizontally by the mouse offset since StartDragging; every following segment
    /// follows through the location cascade. A lone segment, or a mouse that has not moved, changes
    /// nothing. The cursor change is applied to the control under the mouse.
    /// </summary>
    private void DragIfNecessary(Control control)
    {
        if (!GetIsDragging() || ((mPrevious == null) && (mNext == null)))
            return;

        Point mouseCurrent = Control.MousePosition;

        if (mouseCurrent == mMouseDownPosition)
        {
            return;
        }

        control.Cursor = grabbingCursor;

        Breadcrumb first = GetRootCrumb();

        // Example: root starting at x 0, mouse pressed at 300 and now at 340 puts the root at x
        // 40; its y stays the same.
        first.Location =
            new Point(
                mStartLocation.X + (mouseCurrent.X - mMouseDownPosition.X),
                first.Location.Y
                );

        BreadcrumbCanvas explorer = FindParentExplorer();
        if (explorer != null)
        {
            explorer.Invalidate();
            explorer.Update();
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        DragIfNecessary(this);
    }

    public void AddPositionChanged(EventHandler<ItemChangedArgs> handler)
    {
        mEventHandlers.AddHandler(PositionChangedEvent, handler);
    }

    public void RemovePositionChanged(EventHandler<ItemChangedArgs> handler)
    {
        mEventHandlers.RemoveHandler(PositionChangedEvent, handler);
    }

    /// <summary>
    /// Position changes carry index -1 and no item, since no selection is involved.
    /// </summary>
    private void FirePositionChangedEvent()
    {
        mEventHandlers.Fire(PositionChangedEvent, this, new ItemChangedArgs(this, -1, null));
    }

    /// <summary>
    /// The event fires only when the mouse has moved since the press, so a plain click is not
    /// reported as a move.
    /// </summary>
    private void StopDragging()
    {
        SetIsDragging(false);
        if (mMouseDownPosition != Control.MousePosition)
        {
            FirePositionChangedEvent();
        }
        // Both the segment and its caption get their cursor back, since a drag may have changed
        // either one.
        ChangeCursor(this);
        ChangeCursor(labelCaption);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        StopDragging();
    }

    /// <summary>
    /// Caption mouse events go to the same drag logic, so the segment can also be dragged by its
    /// caption.
    /// </summary>
    private void OnControlMouseDown(object sender, MouseEventArgs e)
    {
        StartDragging();
    }

    private void OnControlMouseUp(object sender, MouseEventArgs e)
    {
        StopDragging();
    }

    private void OnControlMouseMove(object sender, MouseEventArgs e)
    {
        DragIfNecessary(labelCaption);
    }

    /// <summary>
    /// A press followed by a release at a different screen position counts as a drag and raises no
    /// Click.
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
        if (mMouseDownPosition != Control.MousePosition) return; // ignore drags
        base.OnClick(e);
    }

    /// <summary>
    /// Caption clicks go through OnClick so the same drag check applies.
    /// </summary>
    private void OnControlClick(object sender, EventArgs e)
    {
        OnClick(EventArgs.Empty);
    }

    /// <summary>
    /// Sets the level to full directly, without SetFadeLevel, so only this segment is invalidated
    /// and the previous segment's tail is not redrawn.
    /// </summary>
    private void MouseHover()
    {
        if (mMouseOver)
            return; // avoid flicking when moving over the text
        mMouseOver = true;
        opacity = 255;
        Invalidate();
    }

    private void OnControlMouseEnter(object sender, EventArgs e)
    {
        MouseHover();
        ChangeCursor(labelCaption);
    }

    /// <summary>
    /// Gives the combo box a plain border and a background derived from the window colour while the
    /// mouse is over it.
    /// </summary>
    private void HighlightCombobox()
    {
        comboBox.BorderStyle = BorderStyles.Simple;
        comboBox.BackColor = ColorUtils.DeriveColor(SystemColors.Window, Color.Transparent, 1, 3);
    }

    private void OnCbMouseEnter(object sender, EventArgs e)
    {
        HighlightCombobox();
        MouseHover();
    }

    private void OnCbMouseMove(object sender, MouseEventArgs e)
    {
        HighlightCombobox();
    }

    private void MouseRelease()
    {
        if (!mMouseOver)
            return;

        labelCaption.ForeColor = ForeColor;
        mMouseOver = false;
    }

    private void OnControlMouseLeave(object sender, EventArgs e)
    {
        MouseRelease();

        // restore default cursor
        labelCaption.Cursor = Cursors.Arrow;
    }

    private void MouseLeave()
    {
        comboBox.BorderStyle = BorderStyles.NoBorder;
        comboBox.BackColor = Color.Transparent;
    }

    /// <summary>
    /// The highlight stays while the dropdown is open; OnCbClosed removes it when the popup closes.
    /// </summary>
    private void CbMouseLeave(object sender, EventArgs e)
    {
        if (!comboBox.IsPopupOpen)
            MouseLeave();

        MouseRelease();
    }

    public void AddSelectionChanged(EventHandler<ItemChangedArgs> handler)
    {
        mEventHandlers.AddHandler(SelectionChangedEvent, handler);
    }

    public void RemoveSelectionChanged(EventHandler<ItemChangedArgs> handler)
    {
        mEventHandlers.RemoveHandler(SelectionChangedEvent, handler);
    }

    /// <summary>
    /// The index is read from the combo box when the event fires, and the item is passed in by the
    /// caller.
    /// </summary>
    private void FireSelectionChangedEvent(object selectedItem)
    {
        mEventHandlers.Fire(SelectionChangedEvent, this, new ItemChangedArgs(this, comboBox.SelectedIndex, selectedItem));
    }

    /// <summary>
    /// Swaps a DropdownItem's display name into the edit value, resizes for the new text and raises
    /// SelectionChanged. The flag stops the EditValue write from re-entering this handler.
    /// </summary>
    private void OnSelectedValueChanged(object sender, EventArgs e)
    {
        if (mAlreadyInOnSelectedValueChanged)
        {
            return;
        }

        try
        {
            mAlreadyInOnSelectedValueChanged = true;
            object selectedItem = comboBox.SelectedItem;
            DropdownItem wrapper = selectedItem as DropdownItem;
            if (wrapper != null)
            {
                comboBox.EditValue = wrapper.SelectedName;
            }
            ResizeAll();
            FireSelectionChangedEvent(selectedItem);
        }
        finally
        {
            mAlreadyInOnSelectedValueChanged = false;
        }
    }

    /// <summary>
    /// Keeps the chain contiguous: each move of this segment shifts the next one, which shifts its
    /// own next, and so on down the chain.
    /// </summary>
    protected override void OnLocationChanged(EventArgs e)
    {
        base.OnLocationChanged(e);
        if (mNext != null)
        {
            mNext.Reposition();
        }
    }

    private void OnCbClosed(object sender, ClosedEventArgs e)
    {
        MouseLeave();
    }

    private void OnCbFontChanged(object sender, EventArgs e)
    {
        ResizeAll();
    }

    private void OnCaptionFontChanged(object sender, EventArgs e)
    {
        ResizeAll();
    }

    public bool GetShowBackground()
    {
        return mShowBackground;
    }

    public void SetShowBackground(bool value)
    {
        if (mShowBackground != value)
        {
            mShowBackground = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Fills the arrow-shaped body in two halves: the upper half with a vertical gradient between
    /// the two colours, the lower half with a reflection derived from them. Example, width 147 and
    /// height 42: upper polygon (0,2), (127,2), (147,21), (0,21); lower polygon (0,21), (147,21),
    /// (126,40), (0,40).
    /// </summary>
    private void DrawFilledInSections(Graphics g, Color leftColor, Color rightColor)
    {
        int height = Height;
        int width = Width;

        // left side

        using (Brush gradientFillBrush = new LinearGradientBrush(
                                             new Rectangle(0, 1, width, height/2 + 1),
                                             leftColor,
                                             rightColor,
                                             LinearGradientMode.Vertical))
        {
            Point[] leftPoints1 =
                {
                    new Point(0, 2),
                    new Point(width - height/2 + 1, 2),
                    new Point(width, height/2),
                    new Point(0, height/2),
                };
            GraphicsPath gradientFillPath = new GraphicsPath();
            try
            {
                gradientFillPath.AddPolygon(leftPoints1);
                g.FillPath(gradientFillBrush, gradientFillPath);
            }
            finally
            {
                if (gradientFillPath != null)
                    gradientFillPath.Dispose();
            }
        }

        // left side reflection

        Color reflection = ColorUtils.DeriveColor(rightColor, ColorUtils.Darkness(rightColor), 8, 1);

        using (Brush gradientReflectionBrush = new LinearGradientBrush(
                                                   new Rectangle(0, height/2 - 1, width, height/2),
                                                   reflection,
                                                   ColorUtils.DeriveColor(reflection, leftColor, 5, 3),
                                                   LinearGradientMode.Vertical))
        {
            Point[] leftPoints2 =
                {
                    new Point(0, height/2),
                    new Point(width, height/2),
                    new Point(width - height/2, height - 2),
                    new Point(0, height - 2),
                };
            GraphicsPath gradientReflectionPath = new GraphicsPath();
            try
            {
                gradientReflectionPath.AddPolygon(leftPoints2);
                g.FillPath(gradientReflectionBrush, gradientReflectionPath);
            }
            finally
            {
                if (gradientReflectionPath != null)
                    gradientReflectionPath.Dispose();
            }
        }
    }

    /// <summary>
    /// Fills only the triangles on the right edge, starting half the height in from it. OnPaint
    /// draws this tail before the body image, so the body covers the arrow tip and the tail shows
    /// only in the corners beside it.
    /// </summary>
    private void DrawFilledInSectionsTail(Graphics g, Color leftColor, Color rightColor)
    {
        int height = Height;
        int width = Width;

        // right side

        using (Brush gradientFillBrush = new LinearGradientBrush(
                                             new Rectangle(0, 1, width, height/2 + 1),
                                             leftColor,
                                             rightColor,
                                             LinearGradientMode.Vertical))
        {
            Point[] rightPoints1 =
                {
                    new Point(width - height/2, 2),
                    new Point(width, 2),
                    new Point(width, height - 2),
                };
            GraphicsPath gradientFillPath = new GraphicsPath();
            try
            {
                gradientFillPath.AddPolygon(rightPoints1);
                g.FillPath(gradientFillBrush, gradientFillPath);
            }
            finally
            {
                if (gradientFillPath != null)
                    gradientFillPath.Dispose();
            }
        }

        // right side reflection

        Color reflection = ColorUtils.DeriveColor(rightColor, ColorUtils.Darkness(rightColor), 8, 1);

        using (Brush gradientReflectionBrush = new LinearGradientBrush(
                                                   new Rectangle(0, height/2 - 1, width, height/2),
                                                   reflection,
                                                   ColorUtils.DeriveColor(reflection, leftColor, 5, 3),
                                                   LinearGradientMode.Vertical))
        {
            Point[] rightPoints2 =
                {
                    new Point(width, height/2),
                    new Point(width, height - 2),
                    new Point(width - height/2, height - 2),
                };
            GraphicsPath gradientReflectionPath = new GraphicsPath();
            try
            {
                gradientReflectionPath.AddPolygon(rightPoints2);
                g.FillPath(gradientReflectionBrush, gradientReflectionPath);
            }
            finally
            {
                if (gradientReflectionPath != null)
                    gradientReflectionPath.Dispose();
            }
        }
    }

    /// <summary>
    /// Draws the outline in layers: colour n traces the chevron edge shifted left by count-1-n
    /// pixels, so the last colour is outermost. Example with three colours: colors[0] is 2 pixels
    /// in and colors[2] is on the edge. Rows 0 and height-1 use the last colour; rows 1 and
    /// height-2 use the first.
    /// </summary>
    private void DrawHighlightLines(Graphics g, Color[] colors)
    {
        int width = Width;
        int height = Height;
        int count = colors.Length;

        for (int n = 0; n < count; n++)
        {
            using (Pen pen = new Pen(colors[n]))
            {
                g.DrawLine(pen,
                           width - height/2 - (count - 1 - n), 0,
                           width - (count - 1 - n), height/2);
                g.DrawLine(pen,
                           width - (count - 1 - n), height/2,
                           width - height/2 - (count - 1 - n), height);
            }
        }

        using (Pen pen = new Pen(colors[count - 1]))
        {
            g.DrawLine(pen, 0, 0, width - height/2, 0);
            g.DrawLine(pen, 0, height - 1, width - height/2, height - 1);
        }

        using (Pen pen = new Pen(colors[0]))
        {
            g.DrawLine(pen, 0, 1, width - height/2 - (count - 1), 1);
            g.DrawLine(pen, 0, height - 2, width - height/2 - (count - 1) + 1, height - 2);
        }
    }

    private Image DrawNormalStart()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSections(g, GradientPalette.GetStartTopColor(), GradientPalette.GetStartBottomColor());
            DrawHighlightLines(g, GradientPalette.GetStartHighlights());
        }
        return image;
    }

    private Image DrawNormalMiddleOrEnd()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSections(g, GradientPalette.GetTopColor(255), GradientPalette.GetBottomColor(255));
            DrawHighlightLines(g, GradientPalette.GetHighlights());
        }
        return image;
    }

    /// <summary>
    /// Each transition image is the start body overlaid by the active body at falling alpha.
    /// Matrix33 does integer division before the float division; with mSegmentCount 2 the step is
    /// 127, so image 0 uses alpha 1 - 127/255 ≈ 0.50 and image 1 uses 1 - 254/255 ≈ 0.004.
    /// </summary>
    private void DrawNormalTransitions()
    {
        int width = Width;
        int height = Height;
        for (int n = 0; n < mSegmentCount; n++)
        {
            Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
            using (Graphics g = Graphics.FromImage(image))
            {
                // Depends on images 0 and 1 being in the list already, which is why
                // RefreshBreadcrumbImages calls this right after adding them.
                g.DrawImage(normalBreadcrumbImages[0], 0, 0);

                ColorMatrix colorMatrix = new ColorMatrix();
                colorMatrix.Matrix33 = 1 - 255/mSegmentCount*(n + 1)/255f;

                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    imageAttributes.SetColorMatrix(colorMatrix);

                    g.DrawImage(normalBreadcrumbImages[1],
                                new Rectangle(0, 0, width, height), 0, 0, width, height,
                                GraphicsUnit.Pixel, imageAttributes);
                }
            }
            normalBreadcrumbTransitionImages.Add(image);
        }
    }

    private Image DrawNormalEnd()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSections(g, GradientPalette.GetBottomColor(255), GradientPalette.GetTopColor(255));
            DrawHighlightLines(g, GradientPalette.GetHighlights());
        }
        return image;
    }

    private Image DrawLastEnd()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSections(g, GradientPalette.GetEndTopColor(), GradientPalette.GetEndBottomColor());
            DrawHighlightLines(g, GradientPalette.GetEndHighlights());
        }
        return image;
    }

    /// <summary>
    /// Draws only the top and bottom edge lines across the tail triangles, using the same colour
    /// order as DrawHighlightLines.
    /// </summary>
    private void DrawHighlightLinesTail(Graphics g, Color[] colors)
    {
        int width = Width;
        int height = Height;
        int count = colors.Length;

        using (Pen pen = new Pen(colors[count - 1]))
        {
            g.DrawLine(pen, width - height/2, 0, width - 1, 0);
            g.DrawLine(pen, width - height/2, height - 1, width - 1, height - 1);
        }

        using (Pen pen = new Pen(colors[0]))
        {
            g.DrawLine(pen, width - height/2 + 1, 1, width - 1, 1);
            g.DrawLine(pen, width - height/2 + 1, height - 2, width - 1, height - 2);
        }
    }

    private Image DrawNormalStartTail()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSectionsTail(g, GradientPalette.GetStartTopColor(), GradientPalette.GetStartBottomColor());
            DrawHighlightLinesTail(g, GradientPalette.GetStartHighlights());
        }
        return image;
    }

    private Image DrawNormalMiddleOrEndTail()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSectionsTail(g, GradientPalette.GetTopColor(255), GradientPalette.GetBottomColor(255));
            DrawHighlightLinesTail(g, GradientPalette.GetHighlights());
        }
        return image;
    }

    /// <summary>
    /// Same blending as DrawNormalTransitions, but between tail images 4 and 5, with the results
    /// going to the active transition list.
    /// </summary>
    private void DrawNormalTransitionsTail()
    {
        int width = Width;
        int height = Height;
        for (int n = 0; n < mSegmentCount; n++)
        {
            Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.DrawImage(normalBreadcrumbImages[4], 0, 0);

                ColorMatrix colorMatrix = new ColorMatrix();
                colorMatrix.Matrix33 = 1 - 255/mSegmentCount*(n + 1)/255f;

                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    imageAttributes.SetColorMatrix(colorMatrix);

                    g.DrawImage(normalBreadcrumbImages[5],
                                new Rectangle(0, 0, width, height), 0, 0, width, height,
                                GraphicsUnit.Pixel, imageAttributes);
                }
            }
            activeBreadcrumbTransitionImages.Add(image);
        }
    }

    private Image DrawNormalEndTail()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSectionsTail(g, GradientPalette.GetBottomColor(255), GradientPalette.GetTopColor(255));
            DrawHighlightLinesTail(g, GradientPalette.GetHighlights());
        }
        return image;
    }

    private Image DrawNormalLastEnd()
    {
        Image image = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
        using (Graphics g = Graphics.FromImage(image))
        {
            DrawFilledInSectionsTail(g, GradientPalette.GetEndTopColor(), GradientPalette.GetEndBottomColor());
            DrawHighlightLinesTail(g, GradientPalette.GetEndHighlights());
        }
        return image;
    }

    /// <summary>
    /// Disposes every image and then empties the list, so the lists can be refilled without keeping
    /// disposed bitmaps.
    /// </summary>
    private static void DisposeAllImages(ICollection<Image> images)
    {
        foreach (Image image in images)
        {
            image.Dispose();
        }
        images.Clear();
    }

    /// <summary>
    /// The order of the Add calls fixes the indexes used in OnPaint, and each transition pass runs
    /// only after the two images it blends have been added.
    /// </summary>
    private void RefreshBreadcrumbImages()
    {
        DisposeAllImages(normalBreadcrumbImages);
        DisposeAllImages(normalBreadcrumbTransitionImages);
        DisposeAllImages(activeBreadcrumbTransitionImages);

        normalBreadcrumbImages.Add(DrawNormalStart());
        normalBreadcrumbImages.Add(DrawNormalMiddleOrEnd());
        DrawNormalTransitions();
        normalBreadcrumbImages.Add(DrawNormalEnd());
        normalBreadcrumbImages.Add(DrawLastEnd());
        normalBreadcrumbImages.Add(DrawNormalStartTail());
        normalBreadcrumbImages.Add(DrawNormalMiddleOrEndTail());
        DrawNormalTransitionsTail();
        normalBreadcrumbImages.Add(DrawNormalEndTail());
        normalBreadcrumbImages.Add(DrawNormalLastEnd());
    }

    /// <summary>
    /// Paints in two layers: first the tail from the next segment's state, then this segment's own
    /// body. Images are rendered first if none exist yet.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        if (normalBreadcrumbImages.Count == 0)
        {
            RefreshBreadcrumbImages();
        }

        Graphics g = e.Graphics;
        if (mNext != null)
        {
            // Tail choice: the next segment being last gives image 7; fade off, or idle at level
            // 0, gives the start tail 4; dragging gives 6; full level, or no transition images,
            // gives 5; otherwise a transition image.
            if (mNext.GetChildCrumb() == null)
            {
                g.DrawImage(normalBreadcrumbImages[7], 0, 0);
            }
            else if (!mNext.GetIsFadeEnabled() || (!mNext.GetIsDragging() && mNext.GetFadeLevel() == 0))
            {
                g.DrawImage(normalBreadcrumbImages[4], 0, 0);
            }
            else if (mNext.GetIsFadeEnabled())
            {
                if (mNext.GetIsDragging())
                {
                    g.DrawImage(normalBreadcrumbImages[6], 0, 0);
                }
                else if (mNext.GetFadeLevel() == 255 || ((mNext.GetFadeLevel() > 0) && (activeBreadcrumbTransitionImages.Count == 0)))
                {
                    g.DrawImage(normalBreadcrumbImages[5], 0, 0);
                }
                else if (mNext.GetFadeLevel() > 0)
                {
                    // Turns the next segment's level into a transition index. Example:
                    // mSegmentCount 2 and level 128 gives 127/127 = 1; indexes past the end are
                    // clamped to the last image.
                    int a = (255 - mNext.GetFadeLevel())/(255/mNext.mSegmentCount);
                    g.DrawImage(activeBreadcrumbTransitionImages[(a >= activeBreadcrumbTransitionImages.Count) ? activeBreadcrumbTransitionImages.Count - 1 : (a)], 0, 0);
                }
            }
        }

        // The last segment always draws the last body image and ignores fade and drag state.
        if (mNext == null)
        {
            g.DrawImage(normalBreadcrumbImages[3], 0, 0);
            return;
        }

        if (!GetIsFadeEnabled() || (!GetIsDragging() && GetFadeLevel() == 0))
        {
            g.DrawImage(normalBreadcrumbImages[0], 0, 0);
            return;
        }

        if (GetIsFadeEnabled())
        {
            if (GetIsDragging())
            {
                g.DrawImage(normalBreadcrumbImages[2], 0, 0);
                return;
            }
            if (GetFadeLevel() == 255 || ((GetFadeLevel() > 0) && (normalBreadcrumbTransitionImages.Count == 0)))
            {
                g.DrawImage(normalBreadcrumbImages[1], 0, 0);
                return;
            }
            if (GetFadeLevel() > 0)
            {
                // Same mapping as for the tail, this time on this segment's own level and
                // transition list.
                int a = (255 - GetFadeLevel())/(255/mSegmentCount);
                g.DrawImage(normalBreadcrumbTransitionImages[(a >= normalBreadcrumbTransitionImages.Count) ? normalBreadcrumbTransitionImages.Count - 1 : (a)], 0, 0);
            }
        }
    }

    /// <summary>
    /// The cursors are disposed in try/finally so the open-hand cursor is still released if
    /// disposing the other one throws. An InvalidOperationException from base disposal is caught
    /// and ignored.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        if (disposing)
        {
            try
            {
                if (null != grabbingCursor)
                {
                    grabbingCursor.Dispose();
                    grabbingCursor = null;
                }
            }
            finally
            {
                if (null != grabCursor)
                {
                    grabCursor.Dispose();
                    grabCursor = null;
                }
            }
        }
        try
        {
            base.Dispose(disposing);
        }
        catch (InvalidOperationException)
        {
            
        }
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
        this.comboBox = new DevExpress.XtraEditors.ComboBoxEdit();
        this.labelCaption = new DevExpress.XtraEditors.LabelControl();
        ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).BeginInit();
        this.SuspendLayout();
        // 
        // m_Combobox
        // 
        this.comboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.comboBox.EditValue = "ZalriLio.SqlPrompt.Engine.dll";
        this.comboBox.Location = new System.Drawing.Point(3, 22);
        this.comboBox.Name = "m_Combobox";
        this.comboBox.Properties.AllowFocused = false;
        this.comboBox.Properties.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
        this.comboBox.Properties.Appearance.Options.UseBackColor = true;
        this.comboBox.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        serializableAppearanceObject1.BackColor = System.Drawing.Color.Transparent;
        serializableAppearanceObject1.BackColor2 = System.Drawing.Color.Transparent;
        serializableAppearanceObject1.BorderColor = System.Drawing.Color.Transparent;
        serializableAppearanceObject1.Options.UseBackColor = true;
        serializableAppearanceObject1.Options.UseBorderColor = true;
        this.comboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, ((System.Drawing.Image)(null)), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1)});
        this.comboBox.Properties.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
        this.comboBox.Properties.DropDownRows = 10;
        this.comboBox.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
        this.comboBox.Properties.LookAndFeel.UseWindowsXPTheme = true;
        this.comboBox.Properties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Flat;
        this.comboBox.Properties.Sorted = true;
        this.comboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        this.comboBox.Size = new System.Drawing.Size(182, 18);
        this.comboBox.TabIndex = 1;
        this.comboBox.MouseEnter += new System.EventHandler(this.OnCbMouseEnter);
        this.comboBox.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.OnCbClosed);
        this.comboBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnCbMouseMove);
        this.comboBox.MouseLeave += new System.EventHandler(this.CbMouseLeave);
        this.comboBox.SelectedValueChanged += new System.EventHandler(this.OnSelectedValueChanged);
        // 
        // m_LabelCaption
        // 
        this.labelCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.labelCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
        this.labelCaption.Appearance.Options.UseFont = true;
        this.labelCaption.Location = new System.Drawing.Point(5, 5);
        this.labelCaption.Name = "m_LabelCaption";
        this.labelCaption.Size = new System.Drawing.Size(58, 13);
        this.labelCaption.TabIndex = 2;
        this.labelCaption.Text = "Assembly:";
        this.labelCaption.MouseLeave += new System.EventHandler(this.OnControlMouseLeave);
        this.labelCaption.Click += new System.EventHandler(this.OnControlClick);
        this.labelCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
        this.labelCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseMove);
        this.labelCaption.FontChanged += new System.EventHandler(this.OnCaptionFontChanged);
        this.labelCaption.MouseEnter += new System.EventHandler(this.OnControlMouseEnter);
        this.labelCaption.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseUp);
        this.labelCaption.TextChanged += new System.EventHandler(this.OnCbFontChanged);
        // 
        // Breadcrumb
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.labelCaption);
        this.Controls.Add(this.comboBox);
        this.Name = "Breadcrumb";
        this.Size = new System.Drawing.Size(224, 42);
        ((System.ComponentModel.ISupportInitialize)(this.comboBox.Properties)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    /// <summary>
    /// Identity-only keys that separate the two event kinds in the shared handler set.
    /// </summary>
    private static readonly object SelectionChangedEvent = new object();
    private static readonly object PositionChangedEvent = new object();
}
