/*
 * Shows the assemblies an AssemblyLocator could not resolve in a grid, lets the user locate them
 * or mark them ignored, and applies those choices when OK is pressed. Assigning Engine subscribes
 * to the locator's events, remembers its search paths, calls Resolve and synchronizes the
 * AssemblyList the grid is bound to. Locator start and finish events adjust a shared busy counter,
 * and each UI update is posted back with BeginInvoke. UpdateLocatorsBusy swaps between the spinner
 * tab and the grid tab, and UpdateButtons recomputes the enabled buttons after each change. Cancel
 * restores the remembered search paths; OK queues loads and sets filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ZalriLio.Exceptions.Engine;
using ZalriLio.ExceptionHunter.UI.Locator;
using Trace = System.Diagnostics.Trace;

internal class LocatorForm : XtraForm
{
    #region Fields

    /// <summary>
    /// The locator attached through Engine, or null when none is attached.
    /// </summary>
    private AssemblyLocator _locator;
    /// <summary>
    /// Snapshot of the engine's search paths taken when a locator is attached. Cancel restores it,
    /// and so does replacing one locator with another.
    /// </summary>
    private List<string> _originalSearchPath;
    /// <summary>
    /// Number of locator runs in progress. Event handlers change it with Interlocked, and the
    /// UI-thread code reads it. Zero means idle, which is what enables OK, Locate and the selection
    /// buttons.
    /// </summary>
    private int _locatorsBusy;

    /// <summary>
    /// Icons drawn in the Status column and set through ResolvedIcon and UnresolvedIcon. A null
    /// image means no icon is drawn.
    /// </summary>
    private Image _checkMarkImage;
    private Image _exclamationMarkImage;
    private System.ComponentModel.IContainer components;
    private SimpleButton m_OkButton;
    private SimpleButton m_CancelButton;
    private LabelControl m_InfoLabel;
    private SimpleButton m_LocateButton;
    private SimpleButton m_SelectNoneButton;
    private SimpleButton m_SelectAllButton;
    private DevExpress.XtraGrid.GridControl m_MissingGrid;
    private GridView m_MissingGridView;
    private GridColumn m_DontAskAgainColumn;
    private RepositoryItemCheckEdit m_DontAskAgainEdit;
    private GridColumn m_StatusColumn;
    private GridColumn m_NameColumn;
    private GridColumn m_VersionColumn;
    private GridColumn m_CultureColumn;
    private GridColumn m_PublicKeyColumn;
    private GridColumn m_LocationColumn;
    private AssemblyList m_MissingAssemblies;
    private RepositoryItemTextEdit m_StatusEdit;
    private WaitSpinner m_Spinner;
    private DevExpress.XtraTab.XtraTabControl m_StatusTab;
    private DevExpress.XtraTab.XtraTabPage m_GridTab;
    private DevExpress.XtraTab.XtraTabPage m_SpinTab;
    private PanelControl panelControl1;

    #endregion

    #region Constructors

    public LocatorForm()
    {
        InitializeComponent();

        // Clearing Engine on dispose removes this form's handlers from the locator.
        Disposed += delegate { Engine = null; };

        // With the list still empty, Item() is null and Count is 0, so Locate, Select All and
        // Select None all start disabled.
        UpdateButtons();

        m_Spinner.Spin = false;
        m_Spinner.Visible = false;
    }

    #endregion

    #region Properties

    public AssemblyLocator Engine
    {
        get { return _locator; }
        set
        {
            if (_locator != null)
            {
                // Unsubscribe locator busyness events
                _locator.LocatorDidStart -= OnLocatorDidStart;
                _locator.LocatorDidFinish -= OnLocatorDidFinish;

                // Unsubscribe assembly events
                _locator.Engine.NewAssemblyLoaded -= OnAssemblyResolutionsStarted;
                _locator.AssemblyResolutionsStarted -= OnAssemblyResolutionsStarted;

                // Revert back to our original search path
                if (_originalSearchPath != null && value != null)
                {
                    _locator.Engine.SetSearchPaths(_originalSearchPath);
                }
            }

            _locator = value;

            if (_locator != null)
            {
                // BeginInvoke below needs a window handle, so one is ensured before any posting.
                if (Handle == IntPtr.Zero)
                {
                    CreateHandle();
                }

                // Keep track of our original search paths
                _originalSearchPath = new List<string>(_locator.Engine.SearchPaths);

                // The finish handler is attached before LocatorIsBusy is read, and the start
                // handler after. A run already under way therefore counts as 1, and its finish
                // event brings the count back to 0.
                _locatorsBusy = 0;

                // Subscribe to some locator busyness events
                _locator.LocatorDidFinish += OnLocatorDidFinish;
                _locatorsBusy += _locator.LocatorIsBusy ? 1 : 0;
                _locator.LocatorDidStart += OnLocatorDidStart;

                // Subscribe to assembly events
                _locator.Engine.NewAssemblyLoaded += OnAssemblyResolutionsStarted;
                _locator.AssemblyResolutionsStarted += OnAssemblyResolutionsStarted;

                _locator.Resolve();

                // Fills the grid's list from the locator's state right after Resolve.
                m_MissingAssemblies.Synchronize(_locator);

                try
                {
                    // The busy display is applied later on the UI thread. A failure to post is
                    // only traced.
                    BeginInvoke(new MethodInvoker(UpdateLocatorsBusy));
                } 
                catch (InvalidOperationException ex)
                {
                    Trace.WriteLine(string.Format("Failed to finish updating locator busyness: {0}", ex));
                }
            }
        }
    }

    #endregion

    #region Locator event handlers

    /// <summary>
    /// NewAssemblyLoaded and AssemblyResolutionsStarted both land here. The list sync is posted to
    /// the UI thread instead of running on the raising thread.
    /// </summary>
    private void OnAssemblyResolutionsStarted(object sender, EventArgs e)
    {
        try
        {
            BeginInvoke(new MethodInvoker(OnAssemblyResolutionsStartedDelegate));
        }
        catch (InvalidOperationException ex)
        {
            Trace.WriteLine(string.Format("Failed to finish updating missing assemblies: {0}", ex));
        }
    }

    private void OnAssemblyResolutionsStartedDelegate()
    {
        m_MissingAssemblies.Synchronize(_locator);
    }

    private void OnLocatorDidStart(object sender, EventArgs e)
    {
        // Interlocked keeps the count consistent when events arrive on other threads.
        Interlocked.Increment(ref _locatorsBusy);
        try
        {
            BeginInvoke(new MethodInvoker(UpdateLocatorsBusy));
        }
        catch (InvalidOperationException ex)
        {
            Trace.WriteLine(string.Format("Failed to finish updating locator busyness: {0}", ex));
        }
    }

    private void OnLocatorDidFinish(object sender, EventArgs e)
    {
        Interlocked.Decrement(ref _locatorsBusy);
        try
        {
            BeginInvoke(new MethodInvoker(UpdateLocatorsBusy));
        }
        catch (InvalidOperationException ex)
        {
            Trace.WriteLine(string.Format("Failed to finish updating locator busyness: {0}", ex));
        }
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// Runs on the UI thread through BeginInvoke.
    /// </summary>
    private void UpdateLocatorsBusy()
    {
        if (_locatorsBusy == 0)
        {
            // Stop spinning and enable the OK button
            m_OkButton.Enabled = true;
            m_Spinner.Spin = false;
            m_Spinner.Visible = false;
            // Focus moves only when switching from the spinner back to the grid, not on every idle
            // update.
            if (m_StatusTab.SelectedTabPage != m_GridTab)
            {
                m_StatusTab.SelectedTabPage = m_GridTab;

                // Go to the next unresolved assembly,
                // preferring ones that are not ignored
                var selectedItem = Item();
                // The jump happens only when the selected row is already resolved.
                if (selectedItem != null && selectedItem.Resolved)
                {
                    var item = -1;
                    // Visible rows are scanned from the focused one, wrapping with modulo. With 4
                    // rows and focus at 2, the scan visits 2, 3, 0, 1. If row 3 is unresolved but
                    // ignored and row 0 is unresolved and not ignored, item becomes 3, then 0, and
                    // the scan stops.
                    var current = m_MissingGridView.GetVisibleIndex(m_MissingGridView.FocusedRowHandle);
                    for (var i = 0; i < m_MissingGridView.RowCount; ++i)
                    {
                        var row = (current + i) % m_MissingGridView.RowCount;
                        var handle = m_MissingGridView.GetVisibleRowHandle(row);
                        var ass = m_MissingGridView.GetRow(handle) as MissingAssembly;
                        if (ass == null) continue;
                        if (ass.Resolved)
                            continue;

                        // The first unresolved row is kept as a fallback, and any later unignored
                        // one overrides it.
                        if (item < 0 || !ass.Ignore) item = row;
                        if (!ass.Ignore) break;
                    }
                    // If every row is resolved, item stays -1 and focus does not move.
                    if (item >= 0)
                        m_MissingGridView.FocusedRowHandle = m_MissingGridView.GetVisibleRowHandle(item);
                }
            }
        }
        else
        {
            // Cannot have a result whilst resolving assemblies
            m_OkButton.Enabled = false;
            m_Spinner.Spin = true;
            m_Spinner.Visible = true;
            m_StatusTab.SelectedTabPage = m_SpinTab;
        }

        UpdateButtons();
    }

    void m_MissingAssemblies_FirstItemAdded(object sender, EventArgs e)
    {
        // Clearing and reassigning DataSource makes the grid rebind to the list that raised the
        // event.
        m_MissingGrid.DataSource = null;
        m_MissingGrid.DataSource = sender;
    }

    private void m_MissingGridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        var ass = (MissingAssembly)m_MissingGridView.GetRow(e.RowHandle);
        switch (e.Column.FieldName)
        {
            case "Resolved" :
                // Only the Resolved column is rewritten, to localized text; other columns keep
                // their default text.
                e.DisplayText = ass.Resolved ? LocatorStrings.ResolvedText : LocatorStrings.UnresolvedText;
                break;
        }
    }

    private void m_MissingGridView_MouseDown(object sender, MouseEventArgs e)
    {
        var ass = Item();
        // Acts on the row returned by Item(), the single selected row, not on a hit-test of the
        // pointer.
        if (e.Clicks == 2 && ass != null && !ass.Resolved)
        {
            LocateAssembly(ass.FullName);
        }
    }

    private void m_DontAskAgain_EditValueChanged(object sender, EventArgs e)
    {
        // The checkbox writes straight into the selected entry's Ignore flag.
        if (Item() != null)
            Item().Ignore = ((CheckEdit)sender).Checked;
        UpdateButtons();
    }

    private void m_MissingAssemblies_ChangedItems(object sender, ListChangedEventArgs e)
    {
        UpdateButtons();
    }

    private void m_MissingGrid_SelectionChanged(object sender, FocusedRowChangedEventArgs e)
    {
        UpdateButtons();
    }

    private void m_StatusGrid_DrawCell(object sender, RowCellCustomDrawEventArgs e)
    {
        // Handled stays false for the Ignore column (text is null), so the grid draws that check
        // box itself.
        e.Handled = false;
        var ass = m_MissingGridView.GetRow(e.RowHandle) as MissingAssembly;
        if (ass == null) return;

        var icon = false;
        Image image = null;
        string text = null;
        var trim = StringTrimming.EllipsisCharacter;
        var align = StringAlignment.Center;
        switch (e.Column.FieldName)
        {
            case "Ignore" :
                break;
            case "Resolved" :
                text = e.DisplayText;
                icon = true;
                align = StringAlignment.Near;
                // The Status column is bound to Resolved, so CellValue unboxes as a bool.
                if ((bool)e.CellValue == true) image = _checkMarkImage;
                else image = _exclamationMarkImage;
                break;
            case "Name" :
                text = e.DisplayText;
                align = StringAlignment.Near;
                break;
            case "Location" :
                text = e.DisplayText;
                trim = StringTrimming.EllipsisPath;
                align = StringAlignment.Near;
                break;
            default:
                text = e.DisplayText;
                break;
        }

        if (image != null || text != null)
        {
            if (icon && image != null)
                e.Graphics.DrawImage(image, e.Bounds.Left + 2, e.Bounds.Top + (e.Bounds.Height - image.Height) / 2, image.Width, image.Height);
            if (text != null)
            {
                using (var brush = new SolidBrush(e.Appearance.ForeColor))
                using (var fontBold = new Font(e.Appearance.Font, FontStyle.Regular))
                using (var format = new StringFormat())
                {
                    format.Alignment = align;
                    format.Trimming = trim;
                    format.LineAlignment = StringAlignment.Center;
                    format.FormatFlags |= StringFormatFlags.NoWrap;

                    var position = new RectangleF();
                    // With an icon, text starts 20 px in and is 22 px narrower. Without one, it
                    // gets a 2 px margin on each side (Left + 2, Width - 4).
                    position.Location = new Point(e.Bounds.Left + (icon ? 20 : 2), e.Bounds.Top);
                    position.Size = new Size(e.Bounds.Width - (icon ? 22 : 4), e.Bounds.Height);
                    e.Graphics.DrawString(text, fontBold, brush, position, format);
                }
            }
            // Marking the cell handled stops the grid's default painting over this drawing.
            e.Handled = true;
        }
    }

    /// <summary>
    /// The designer sets this button's DialogResult to Cancel, so the form closes after this
    /// handler. The original paths are restored and resolution runs again.
    /// </summary>
    private void m_CancelButton_Click(object sender, EventArgs e)
    {
        if (_locator != null)
        {
            // Revert to the original search paths
            _locator.Engine.SetSearchPaths(_originalSearchPath);

            _locator.Resolve();
        }
    }

    /// <summary>
    /// Expects Engine to be set. Resolved entries are queued to load from their Location.
    /// AddRemoveFilter receives false for ignored entries and true for the rest.
    /// </summary>
    private void m_OkButton_Click(object sender, EventArgs e)
    {
        // Add what is left
        foreach (MissingAssembly m in m_MissingAssemblies)
        {
            if (m.Resolved)
            {
                _locator.Engine.QueueTask(_locator.Engine.LoadAssemblyFromFileTask(m.Location));
            }
            if (m.Ignore)
            {
                // Remove the filter
                _locator.AddRemoveFilter(m.FullName, false);
            }
            else
            {
                // Add a filter
                _locator.AddRemoveFilter(m.FullName, true);
            }
        }

        // The OK button has no DialogResult in the designer, so the result is set here before
        // closing.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void UpdateButtons()
    {
        var missing = Item();
        // Locate is enabled only for a single selected unresolved entry while no locator run is
        // busy.
        if (missing != null && _locatorsBusy == 0)
        {
            m_LocateButton.Enabled = !missing.Resolved;
        }
        else
        {
            m_LocateButton.Enabled = false;
        }

        m_SelectAllButton.Enabled = m_SelectNoneButton.Enabled = (m_MissingAssemblies.Count > 0 && _locatorsBusy == 0);

        // Only unresolved entries count. allRsolved turns false on an unignored one, and
        // allNotIgnored turns false on an ignored one. For an unresolved ignored entry A and a
        // resolved entry B: Select All is disabled and Select None stays enabled.
        var allRsolved = true;
        var allNotIgnored = true;
        foreach (MissingAssembly missingAssembly in m_MissingAssemblies)
            if (!missingAssembly.Resolved)
                if (missingAssembly.Ignore) allNotIgnored = false; else allRsolved = false;
        if (allRsolved)
            m_SelectAllButton.Enabled = false;
        if (allNotIgnored)
            m_SelectNoneButton.Enabled = false;
    }

    private void Locator_Click(object sender, EventArgs e)
    {
        var missing = Item();
        if (missing != null && !missing.Resolved)
        {
            LocateAssembly(missing.FullName);
        }
    }

    private void m_SelectAllButton_Click(object sender, EventArgs e)
    {
        // Resolved entries are skipped. RefreshData makes the grid re-read the changed flags.
        foreach (MissingAssembly missingAssembly in m_MissingAssemblies)
            if (!missingAssembly.Resolved)
                missingAssembly.Ignore = true;

        m_MissingGridView.RefreshData();
        UpdateButtons();
    }

    private void m_SelectNoneButton_Click(object sender, EventArgs e)
    {
        // Unlike Select All, this clears Ignore on every entry, resolved ones included.
        foreach (MissingAssembly missingAssembly in m_MissingAssemblies)
            missingAssembly.Ignore = false;

        m_MissingGridView.RefreshData();
        UpdateButtons();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Queues a location request for the given full name, passing this form. Expects Engine to be
    /// set.
    /// </summary>
    public void LocateAssembly(String fullName)
    {
        _locator.QueueLocation(fullName, this, false);
    }

    protected override void Dispose(bool disposing)
    {
        // Detaches the locator before base disposal. If the Disposed handler runs later, _locator
        // is already null, so it does nothing.
        Engine = null;

        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Initialisation

    /// <summary>
    /// Builds the controls, with layout and text taken from resources through ApplyResources. It
    /// binds the grid to m_MissingAssemblies, sorted by Name ascending, and wires every event
    /// handler used above.
    /// </summary>
    private void InitializeComponent()
    {
        var components = new System.ComponentModel.ComponentResourceManager(typeof(LocatorForm));
        this.m_InfoLabel = new DevExpress.XtraEditors.LabelControl();
        this.m_CancelButton = new DevExpress.XtraEditors.SimpleButton();
        this.m_OkButton = new DevExpress.XtraEditors.SimpleButton();
        this.m_StatusTab = new DevExpress.XtraTab.XtraTabControl();
        this.m_GridTab = new DevExpress.XtraTab.XtraTabPage();
        this.m_MissingGrid = new DevExpress.XtraGrid.GridControl();
        this.m_MissingAssemblies = new AssemblyList();
        this.m_MissingGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.m_DontAskAgainColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_DontAskAgainEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
        this.m_StatusColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_StatusEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
        this.m_NameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_VersionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_CultureColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_PublicKeyColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_LocationColumn = new DevExpress.XtraGrid.Columns.GridColumn();
        this.m_SpinTab = new DevExpress.XtraTab.XtraTabPage();
        this.m_Spinner = new WaitSpinner();
        var locatorPanel = new DevExpress.XtraEditors.PanelControl();
        this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
        this.m_SelectAllButton = new DevExpress.XtraEditors.SimpleButton();
        this.m_SelectNoneButton = new DevExpress.XtraEditors.SimpleButton();
        var gridControlPanel = new DevExpress.XtraEditors.PanelControl();
        var anyOtherLabel = new DevExpress.XtraEditors.LabelControl();
        this.m_LocateButton = new DevExpress.XtraEditors.SimpleButton();
        var infoPanel = new DevExpress.XtraEditors.PanelControl();
        var iconPanel = new System.Windows.Forms.Panel();
        var iconPicture = new DevExpress.XtraEditors.PictureEdit();
        var gridPanel = new DevExpress.XtraEditors.PanelControl();
        var buttonPanel = new DevExpress.XtraEditors.PanelControl();
        ((System.ComponentModel.ISupportInitialize)(infoPanel)).BeginInit();
        infoPanel.SuspendLayout();
        iconPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(iconPicture.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(buttonPanel)).BeginInit();
        buttonPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(locatorPanel)).BeginInit();
        locatorPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(gridPanel)).BeginInit();
        gridPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_StatusTab)).BeginInit();
        this.m_StatusTab.SuspendLayout();
        this.m_GridTab.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_MissingGrid)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_MissingGridView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_DontAskAgainEdit)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_StatusEdit)).BeginInit();
        this.m_SpinTab.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
        this.panelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(gridControlPanel)).BeginInit();
        gridControlPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_InfoPanel
        // 
        infoPanel.Appearance.BackColor = System.Drawing.Color.White;
        infoPanel.Appearance.BorderColor = System.Drawing.Color.Black;
        infoPanel.Appearance.Options.UseBackColor = true;
        infoPanel.Appearance.Options.UseBorderColor = true;
        infoPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        infoPanel.Controls.Add(this.m_InfoLabel);
        infoPanel.Controls.Add(iconPanel);
        components.ApplyResources(infoPanel, "m_InfoPanel");
        infoPanel.Name = "m_InfoPanel";
        // 
        // m_InfoLabel
        // 
        this.m_InfoLabel.Appearance.BackColor = System.Drawing.Color.White;
        this.m_InfoLabel.Appearance.Options.UseBackColor = true;
        this.m_InfoLabel.Appearance.Options.UseTextOptions = true;
        this.m_InfoLabel.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
        components.ApplyResources(this.m_InfoLabel, "m_InfoLabel");
        this.m_InfoLabel.Name = "m_InfoLabel";
        // 
        // m_IconPanel
        // 
        iconPanel.Controls.Add(iconPicture);
        components.ApplyResources(iconPanel, "m_IconPanel");
        iconPanel.Name = "m_IconPanel";
        // 
        // m_IconPicture
        // 
        components.ApplyResources(iconPicture, "m_IconPicture");
        iconPicture.Name = "m_IconPicture";
        iconPicture.Properties.AllowFocused = false;
        iconPicture.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
        iconPicture.Properties.Appearance.Options.UseBackColor = true;
        iconPicture.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        iconPicture.Properties.PictureAlignment = System.Drawing.ContentAlignment.TopRight;
        iconPicture.Properties.ReadOnly = true;
        iconPicture.Properties.ShowMenu = false;
        // 
        // m_ButtonPanel
        // 
        buttonPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        buttonPanel.Controls.Add(this.m_CancelButton);
        buttonPanel.Controls.Add(this.m_OkButton);
        components.ApplyResources(buttonPanel, "m_ButtonPanel");
        buttonPanel.Name = "m_ButtonPanel";
        // 
        // m_CancelButton
        // 
        components.ApplyResources(this.m_CancelButton, "m_CancelButton");
        this.m_CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.m_CancelButton.LookAndFeel.UseWindowsXPTheme = true;
        this.m_CancelButton.Name = "m_CancelButton";
        this.m_CancelButton.Click += new System.EventHandler(this.m_CancelButton_Click);
        // 
        // m_OkButton
        // 
        components.ApplyResources(this.m_OkButton, "m_OkButton");
        this.m_OkButton.LookAndFeel.UseWindowsXPTheme = true;
        this.m_OkButton.Name = "m_OkButton";
        this.m_OkButton.Click += new System.EventHandler(this.m_OkButton_Click);
        // 
        // m_LocatorPanel
        // 
        locatorPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        locatorPanel.Controls.Add(gridPanel);
        locatorPanel.Controls.Add(this.panelControl1);
        locatorPanel.Controls.Add(gridControlPanel);
        components.ApplyResources(locatorPanel, "m_LocatorPanel");
        locatorPanel.Name = "m_LocatorPanel";
        // 
        // m_GridPanel
        // 
        gridPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        gridPanel.Controls.Add(this.m_StatusTab);
        components.ApplyResources(gridPanel, "m_GridPanel");
        gridPanel.Name = "m_GridPanel";
        // 
        // m_StatusTab
        // 
        components.ApplyResources(this.m_StatusTab, "m_StatusTab");
        this.m_StatusTab.Name = "m_StatusTab";
        this.m_StatusTab.SelectedTabPage = this.m_GridTab;
        this.m_StatusTab.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
                                                                                     this.m_GridTab,
                                                                                     this.m_SpinTab});
        this.m_StatusTab.TabStop = false;
        // 
        // m_GridTab
        // 
        this.m_GridTab.Controls.Add(this.m_MissingGrid);
        components.ApplyResources(this.m_GridTab, "m_GridTab");
        this.m_GridTab.Name = "m_GridTab";
        // 
        // m_MissingGrid
        // 
        this.m_MissingGrid.DataSource = this.m_MissingAssemblies;
        components.ApplyResources(this.m_MissingGrid, "m_MissingGrid");
        // 
        // m_MissingGrid.EmbeddedNavigator
        // 
        this.m_MissingGrid.EmbeddedNavigator.Name = "";
        this.m_MissingGrid.MainView = this.m_MissingGridView;
        this.m_MissingGrid.Name = "m_MissingGrid";
        this.m_MissingGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
                                                                                                               this.m_DontAskAgainEdit,
                                                                                                               this.m_StatusEdit});
        this.m_MissingGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                                                                                                      this.m_MissingGridView});
        this.m_MissingGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_MissingGridView_MouseDown);
        // 
        // m_MissingAssemblies
        // 
        this.m_MissingAssemblies.FirstItemAdded += new System.EventHandler(this.m_MissingAssemblies_FirstItemAdded);
        this.m_MissingAssemblies.ListChanged += new System.ComponentModel.ListChangedEventHandler(this.m_MissingAssemblies_ChangedItems);
        // 
        // m_MissingGridView
        // 
        this.m_MissingGridView.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.Highlight;
        this.m_MissingGridView.Appearance.FocusedCell.Options.UseBackColor = true;
        this.m_MissingGridView.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Highlight;
        this.m_MissingGridView.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
        this.m_MissingGridView.Appearance.FocusedRow.Options.UseBackColor = true;
        this.m_MissingGridView.Appearance.FocusedRow.Options.UseForeColor = true;
        this.m_MissingGridView.Appearance.HeaderPanel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(251)), ((System.Byte)(249)), ((System.Byte)(246)));
        this.m_MissingGridView.Appearance.HeaderPanel.BackColor2 = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(225)), ((System.Byte)(207)));
        this.m_MissingGridView.Appearance.HeaderPanel.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(140)), ((System.Byte)(116)), ((System.Byte)(100)));
        this.m_MissingGridView.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
        this.m_MissingGridView.Appearance.HeaderPanel.Options.UseBackColor = true;
        this.m_MissingGridView.Appearance.HeaderPanel.Options.UseBorderColor = true;
        this.m_MissingGridView.Appearance.HideSelectionRow.BackColor = System.Drawing.SystemColors.Highlight;
        this.m_MissingGridView.Appearance.HideSelectionRow.ForeColor = System.Drawing.SystemColors.HighlightText;
        this.m_MissingGridView.Appearance.HideSelectionRow.Options.UseBackColor = true;
        this.m_MissingGridView.Appearance.HideSelectionRow.Options.UseForeColor = true;
        this.m_MissingGridView.Appearance.SelectedRow.BackColor = System.Drawing.SystemColors.Highlight;
        this.m_MissingGridView.Appearance.SelectedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
        this.m_MissingGridView.Appearance.SelectedRow.Options.UseBackColor = true;
        this.m_MissingGridView.Appearance.SelectedRow.Options.UseForeColor = true;
        this.m_MissingGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                                                                                                this.m_DontAskAgainColumn,
                                                                                                this.m_StatusColumn,
                                                                                                this.m_NameColumn,
                                                                                                this.m_VersionColumn,
                                                                                                this.m_CultureColumn,
                                                                                                this.m_PublicKeyColumn,
                                                                                                this.m_LocationColumn});
        this.m_MissingGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        this.m_MissingGridView.GridControl = this.m_MissingGrid;
        this.m_MissingGridView.Name = "m_MissingGridView";
        this.m_MissingGridView.OptionsBehavior.FocusLeaveOnTab = true;
        this.m_MissingGridView.OptionsCustomization.AllowColumnMoving = false;
        this.m_MissingGridView.OptionsCustomization.AllowFilter = false;
        this.m_MissingGridView.OptionsCustomization.AllowGroup = false;
        this.m_MissingGridView.OptionsMenu.EnableColumnMenu = false;
        this.m_MissingGridView.OptionsMenu.EnableFooterMenu = false;
        this.m_MissingGridView.OptionsMenu.EnableGroupPanelMenu = false;
        this.m_MissingGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
        this.m_MissingGridView.OptionsView.ShowGroupPanel = false;
        this.m_MissingGridView.OptionsView.ShowIndicator = false;
        this.m_MissingGridView.PaintStyleName = "Web";
        this.m_MissingGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
                                                                                                          new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.m_NameColumn, DevExpress.Data.ColumnSortOrder.Ascending)});
        this.m_MissingGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.m_MissingGrid_SelectionChanged);
        this.m_MissingGridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.m_MissingGridView_CustomColumnDisplayText);
        this.m_MissingGridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.m_StatusGrid_DrawCell);
        // 
        // m_DontAskAgainColumn
        // 
        components.ApplyResources(this.m_DontAskAgainColumn, "m_DontAskAgainColumn");
        this.m_DontAskAgainColumn.ColumnEdit = this.m_DontAskAgainEdit;
        this.m_DontAskAgainColumn.FieldName = "Ignore";
        this.m_DontAskAgainColumn.Name = "m_DontAskAgainColumn";
        this.m_DontAskAgainColumn.OptionsColumn.FixedWidth = true;
        // 
        // m_DontAskAgainEdit
        // 
        components.ApplyResources(this.m_DontAskAgainEdit, "m_DontAskAgainEdit");
        this.m_DontAskAgainEdit.Name = "m_DontAskAgainEdit";
        this.m_DontAskAgainEdit.CheckedChanged += new System.EventHandler(this.m_DontAskAgain_EditValueChanged);
        // 
        // m_StatusColumn
        // 
        components.ApplyResources(this.m_StatusColumn, "m_StatusColumn");
        this.m_StatusColumn.ColumnEdit = this.m_StatusEdit;
        this.m_StatusColumn.FieldName = "Resolved";
        this.m_StatusColumn.Name = "m_StatusColumn";
        this.m_StatusColumn.OptionsColumn.AllowEdit = false;
        this.m_StatusColumn.OptionsColumn.AllowFocus = false;
        this.m_StatusColumn.OptionsColumn.FixedWidth = true;
        // 
        // m_StatusEdit
        // 
        components.ApplyResources(this.m_StatusEdit, "m_StatusEdit");
        this.m_StatusEdit.Name = "m_StatusEdit";
        // 
        // m_NameColumn
        // 
        components.ApplyResources(this.m_NameColumn, "m_NameColumn");
        this.m_NameColumn.FieldName = "Name";
        this.m_NameColumn.Name = "m_NameColumn";
        this.m_NameColumn.OptionsColumn.AllowEdit = false;
        this.m_NameColumn.OptionsColumn.AllowFocus = false;
        // 
        // m_VersionColumn
        // 
        components.ApplyResources(this.m_VersionColumn, "m_VersionColumn");
        this.m_VersionColumn.FieldName = "Version";
        this.m_VersionColumn.Name = "m_VersionColumn";
        this.m_VersionColumn.OptionsColumn.AllowEdit = false;
        this.m_VersionColumn.OptionsColumn.AllowFocus = false;
        this.m_VersionColumn.OptionsColumn.FixedWidth = true;
        // 
        // m_CultureColumn
        // 
        components.ApplyResources(this.m_CultureColumn, "m_CultureColumn");
        this.m_CultureColumn.FieldName = "Culture";
        this.m_CultureColumn.Name = "m_CultureColumn";
        this.m_CultureColumn.OptionsColumn.AllowEdit = false;
        this.m_CultureColumn.OptionsColumn.AllowFocus = false;
        this.m_CultureColumn.OptionsColumn.FixedWidth = true;
        // 
        // m_PublicKeyColumn
        // 
        components.ApplyResources(this.m_PublicKeyColumn, "m_PublicKeyColumn");
        this.m_PublicKeyColumn.FieldName = "PublicKeyToken";
        this.m_PublicKeyColumn.Name = "m_PublicKeyColumn";
        this.m_PublicKeyColumn.OptionsColumn.AllowEdit = false;
        this.m_PublicKeyColumn.OptionsColumn.AllowFocus = false;
        this.m_PublicKeyColumn.OptionsColumn.FixedWidth = true;
        // 
        // m_LocationColumn
        // 
        this.m_LocationColumn.AppearanceCell.Options.UseTextOptions = true;
        this.m_LocationColumn.AppearanceCell.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisPath;
        components.ApplyResources(this.m_LocationColumn, "m_LocationColumn");
        this.m_LocationColumn.FieldName = "Location";
        this.m_LocationColumn.Name = "m_LocationColumn";
        this.m_LocationColumn.OptionsColumn.AllowEdit = false;
        this.m_LocationColumn.OptionsColumn.AllowFocus = false;
        // 
        // m_SpinTab
        // 
        this.m_SpinTab.Appearance.PageClient.BackColor = System.Drawing.SystemColors.Window;
        this.m_SpinTab.Appearance.PageClient.Options.UseBackColor = true;
        this.m_SpinTab.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.m_SpinTab.Controls.Add(this.m_Spinner);
        this.m_SpinTab.Name = "m_SpinTab";
        components.ApplyResources(this.m_SpinTab, "m_SpinTab");
        // 
        // m_Spinner
        // 
        this.m_Spinner.BackColor = System.Drawing.Color.Transparent;
        components.ApplyResources(this.m_Spinner, "m_Spinner");
        this.m_Spinner.MinimumSize = new System.Drawing.Size(32, 32);
        this.m_Spinner.Name = "m_Spinner";
        // 
        // panelControl1
        // 
        this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.panelControl1.Controls.Add(this.m_SelectNoneButton);
        this.panelControl1.Controls.Add(this.m_SelectAllButton);
        components.ApplyResources(this.panelControl1, "panelControl1");
        this.panelControl1.Name = "panelControl1";
        // 
        // m_SelectAllButton
        // 
        components.ApplyResources(this.m_SelectAllButton, "m_SelectAllButton");
        this.m_SelectAllButton.Image = ((System.Drawing.Image)(components.GetObject("m_SelectAllButton.Image")));
        this.m_SelectAllButton.LookAndFeel.UseWindowsXPTheme = true;
        this.m_SelectAllButton.Name = "m_SelectAllButton";
        this.m_SelectAllButton.Click += new System.EventHandler(this.m_SelectAllButton_Click);
        // 
        // m_SelectNoneButton
        // 
        components.ApplyResources(this.m_SelectNoneButton, "m_SelectNoneButton");
        this.m_SelectNoneButton.Image = ((System.Drawing.Image)(components.GetObject("m_SelectNoneButton.Image")));
        this.m_SelectNoneButton.LookAndFeel.UseWindowsXPTheme = true;
        this.m_SelectNoneButton.Name = "m_SelectNoneButton";
        this.m_SelectNoneButton.Click += new System.EventHandler(this.m_SelectNoneButton_Click);
        // 
        // m_GridControlPanel
        // 
        gridControlPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        gridControlPanel.Controls.Add(anyOtherLabel);
        gridControlPanel.Controls.Add(this.m_LocateButton);
        components.ApplyResources(gridControlPanel, "m_GridControlPanel");
        gridControlPanel.Name = "m_GridControlPanel";
        // 
        // m_AnyOtherLabel
        // 
        anyOtherLabel.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
        anyOtherLabel.Appearance.Options.UseForeColor = true;
        components.ApplyResources(anyOtherLabel, "m_AnyOtherLabel");
        anyOtherLabel.Name = "m_AnyOtherLabel";
        // 
        // m_LocateButton
        // 
        this.m_LocateButton.Image = ((System.Drawing.Image)(components.GetObject("m_LocateButton.Image")));
        components.ApplyResources(this.m_LocateButton, "m_LocateButton");
        this.m_LocateButton.LookAndFeel.UseWindowsXPTheme = true;
        this.m_LocateButton.Name = "m_LocateButton";
        this.m_LocateButton.Click += new System.EventHandler(this.Locator_Click);
        // 
        // LocatorForm
        // 
        this.AcceptButton = this.m_OkButton;
        components.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.m_CancelButton;
        this.Controls.Add(locatorPanel);
        this.Controls.Add(buttonPanel);
        this.Controls.Add(infoPanel);
        this.MinimizeBox = false;
        this.Name = "LocatorForm";
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)(infoPanel)).EndInit();
        infoPanel.ResumeLayout(false);
        iconPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(iconPicture.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(buttonPanel)).EndInit();
        buttonPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(locatorPanel)).EndInit();
        locatorPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(gridPanel)).EndInit();
        gridPanel.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_StatusTab)).EndInit();
        this.m_StatusTab.ResumeLayout(false);
        this.m_GridTab.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_MissingGrid)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_MissingGridView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_DontAskAgainEdit)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_StatusEdit)).EndInit();
        this.m_SpinTab.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
        this.panelControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(gridControlPanel)).EndInit();
        gridControlPanel.ResumeLayout(false);
        gridControlPanel.PerformLayout();
        this.ResumeLayout(false);
    }

    #endregion

    #region Accessors

    /// <summary>
    /// Check image drawn beside resolved entries in the Status column. It must be set before rows
    /// are painted.
    /// </summary>
    public Image ResolvedIcon
    {
        get { return _checkMarkImage; }
        set { _checkMarkImage = value; }
    }

    public Image UnresolvedIcon
    {
        get { return _exclamationMarkImage; }
        set { _exclamationMarkImage = value; }
    }
    #endregion

    /// <summary>
    /// Returns the selected entry only when exactly one row is selected. The value -999999 marks
    /// "no row", and callers treat a null result as no selection.
    /// </summary>
    private MissingAssembly Item()
    {
        MissingAssembly item = null;
        var row = -999999;
        if (m_MissingGridView.SelectedRowsCount == 1)
        {
            row = m_MissingGridView.GetSelectedRows()[0];
        }
        if (row != -999999)
        {
            item = m_MissingGridView.GetRow(row) as MissingAssembly;
        }
        return item;
    }
}
