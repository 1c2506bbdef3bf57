/*
 * Lets the user drill down through a session's assemblies, namespaces, types and methods. Each
 * level shows a list panel inside a transition panel and adds a breadcrumb whose dropdown lists
 * that level's siblings. A selection from a list, a breadcrumb dropdown or a public Show*Async
 * call is queued on the session's worker threads, which build the dropdown items. The work is then
 * marshalled back to the UI thread to fill the breadcrumb and call EnsureBreadcrumbLevel, which
 * trims or extends the bar, switches the panel and raises Navigated with the location shown. The
 * flags m_IsLoading, m_AllowCancel and m_RaiseNavigated are shared between these paths and tune
 * what each step may trigger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using log4net;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.UI;
using ZalriLio.Util;
using MethodInvoker=System.Windows.Forms.MethodInvoker;
using Engine = ZalriLio.Exceptions.Engine;

internal class ExplorerControl : XtraUserControl
{
    private static readonly ILog s_Log = LogService.GetLogger(typeof(ExplorerControl));
    /// <summary>
    /// Key objects for the two events kept in m_EventHandlers; only their identity matters.
    /// </summary>
    private static readonly object EventNavigated = new object();
    private static readonly object EventAssemblySelected = new object();

    /// <summary>
    /// These delegates are invoked with object arrays through Invoke and BeginInvoke, so each
    /// signature must match its argument array exactly; a mismatch fails only at run time.
    /// </summary>
    private delegate void BreadcrumbDataHandler(Breadcrumb breadcrumb, ItemSelection data);
    private delegate void BreadcrumbTargetHandler(Breadcrumb breadcrumb, Control targetControl, object visitedLocation);
    /// <summary>
    /// Matches the three-argument GoToAssembly, GoToNamespace, GoToType and GoToMethod overloads
    /// that the five-argument overloads queue on worker threads.
    /// </summary>
    private delegate void SelectionInvoker<TItem>(TItem selectedItem, bool populateDropdown, bool goToBreadcrumb);
    private delegate void AssemblySelectionHandler(IPortableExecutable selectedAssembly, IEnumerable dropdownItems, DropdownItem selectedItem, bool goToBreadcrumb);
    private delegate void AssemblyNavigationHandler(IPortableExecutable selectedAssembly, bool goToBreadcrumb);
    private delegate void NamespaceSelectionHandler(INamespace selectedNamespace, IEnumerable dropdownItems, DropdownItem selectedItem);
    private delegate void NamespaceNavigationHandler(INamespace selectedNamespace);
    private delegate void TypeSelectionHandler(IType selectedType, IEnumerable dropdownItems, DropdownItem selectedItem);
    private delegate void TypeNavigationHandler(IType selectedType);
    private delegate void MethodSelectionHandler(IMethod selectedMethod, IEnumerable dropdownItems, DropdownItem selectedItem);
    private delegate void MethodNavigationHandler(IType type, IMethod selectedMethod);

    private IExceptionHunterSession m_Session;
    /// <summary>
    /// The locator passed to SetSelectedNode; it is also handed to the method view as its prompt.
    /// </summary>
    private AssemblyLocator m_SelectedNode;
    /// <summary>
    /// The session event handlers are kept as fields so that SetSession can unhook the same
    /// delegate instances it hooked.
    /// </summary>
    private EventHandler<IndexedPortableExecutableEventArgs> m_AssembliesAddedEventHandler;
    private EventHandler<IndexedPortableExecutableEventArgs> m_AssembliesRemovedEventHandler;
    private EventHandler<EventArgs> m_AssembliesClearedEventHandler;
    private EmptyMessagePanel m_NoAssembliesMessagePanel;
    private EmptyMessagePanel m_AnalysisErrorMessagePanel;
    private ItemList m_AssembliesPanel;
    private ItemList m_AssemblyPanel;
    private ItemList m_NamespacePanel;
    private ItemList m_TypePanel;
    private ExceptionInfoView m_MethodView;
    private AssemblyDropdown m_AssembliesDropdown;
    private NamespaceDropdown m_NamespacesDropdown;
    private TypeDropdown m_TypesDropdown;
    private MethodDropdown m_MethodsDropdown;
    private Breadcrumb m_AssembliesBreadcrumb;
    private Breadcrumb m_AssemblyBreadcrumb;
    private Breadcrumb m_NamespaceBreadcrumb;
    private Breadcrumb m_TypeBreadcrumb;
    private Breadcrumb m_MethodBreadcrumb;
    private WaitPanel m_WaitPanel;
    /// <summary>
    /// True while breadcrumb items and selections are being set in code; the breadcrumb
    /// selection-changed handlers return at once while it is set, so loading a dropdown does not
    /// start a navigation.
    /// </summary>
    private bool m_IsLoading;
    private System.ComponentModel.IContainer components = null;
    private BreadcrumbBar m_BreadcrumbBar;
    private TransitionPanel m_TransitionPanel;
    /// <summary>
    /// When false, CancelPendingWork does nothing; the multi-level Show*Async chains clear it so
    /// that their later steps' wait panels do not cancel session work.
    /// </summary>
    private bool m_AllowCancel = true;
    private EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());
    /// <summary>
    /// When false, OnNavigated raises nothing; the multi-level chains clear it so only the deepest
    /// level they reach is reported.
    /// </summary>
    private bool m_RaiseNavigated = true;

    public ExplorerControl()
    {
        InitializeComponent();
        // Forces creation of the window handle, because Invoke, BeginInvoke and InvokeRequired are
        // used from worker threads before the control may ever be shown.
        CreateHandle();

        m_AssembliesAddedEventHandler = new EventHandler<IndexedPortableExecutableEventArgs>(OnAssembliesAdded);
        m_AssembliesRemovedEventHandler = new EventHandler<IndexedPortableExecutableEventArgs>(OnAssembliesRemoved);
        m_AssembliesClearedEventHandler = new EventHandler<EventArgs>(Explorer_AssembliesCleared);

        m_NoAssembliesMessagePanel.BackColor = SystemColors.Window;
        m_NoAssembliesMessagePanel.Dock = DockStyle.Fill;
        m_NoAssembliesMessagePanel.Location = new System.Drawing.Point(0, 45);
        m_NoAssembliesMessagePanel.Message = "Add one or more .NET assemblies to begin.";
        m_NoAssembliesMessagePanel.Name = "m_NoAssembliesMessagePanel";
        m_NoAssembliesMessagePanel.Size = new System.Drawing.Size(606, 475);
        m_NoAssembliesMessagePanel.TabIndex = 2;

        // 
        // _analysisErrorMessagePanel
        // 
        m_AnalysisErrorMessagePanel = new EmptyMessagePanel();
        m_AnalysisErrorMessagePanel.BackColor = SystemColors.Window;
        m_AnalysisErrorMessagePanel.Dock = DockStyle.Fill;
        m_AnalysisErrorMessagePanel.Location = new System.Drawing.Point(0, 45);
        m_AnalysisErrorMessagePanel.Image = ResourceImageCache.ForAssembly(System.Reflection.Assembly.GetAssembly(typeof(ExplorerControl))).GetImage("ZalriLio.ExceptionHunter.UI.Explorer.warning_48.png");
        m_AnalysisErrorMessagePanel.Message = "Method analysis error.";
        m_AnalysisErrorMessagePanel.Name = "m_AnalysisErrorMessagePanel";
        m_AnalysisErrorMessagePanel.Size = new System.Drawing.Size(606, 475);
        m_AnalysisErrorMessagePanel.TabIndex = 3;
        m_AnalysisErrorMessagePanel.MessageFont = new System.Drawing.Font(m_AnalysisErrorMessagePanel.Font, FontStyle.Bold);

        // Starts on the no-assemblies message with the breadcrumb bar hidden; RefreshView switches
        // to the assembly list once the session has assemblies.
        m_TransitionPanel.Transition(m_NoAssembliesMessagePanel);
        m_BreadcrumbBar.Visible = false;

        // Each level pairs an item list with a dropdown wrapper, and the wrapper's item-selected
        // event starts the drill-down into the next level. The assembly wrapper also forwards its
        // AssemblySelected event to this control's subscribers.
        m_AssembliesPanel = ItemListFactory.CreateAssemblyList();
        m_AssembliesDropdown = new AssemblyDropdown(m_AssembliesPanel.Container);
        m_AssembliesDropdown.SetItemList(m_AssembliesPanel);
        m_AssembliesDropdown.AddItemSelected(new EventHandler<SelectedItemEventArgs>(HandleAssemblyListItemSelected));
        m_AssembliesDropdown.AddAssemblySelected(new EventHandler<AssemblyEventArgs>(HandleAssemblySelected));

        m_AssemblyPanel = ItemListFactory.CreateNamespaceList();
        m_NamespacesDropdown = new NamespaceDropdown(m_AssemblyPanel.Container);
        m_NamespacesDropdown.SetItemList(m_AssemblyPanel);
        m_NamespacesDropdown.AddItemSelected(new EventHandler<SelectedItemEventArgs>(HandleNamespaceListItemSelected));

        m_NamespacePanel = ItemListFactory.CreateTypeList();
        m_TypesDropdown = new TypeDropdown(m_NamespacePanel.Container);
        m_TypesDropdown.SetItemList(m_NamespacePanel);
        m_TypesDropdown.AddItemSelected(new EventHandler<SelectedItemEventArgs>(HandleTypeListItemSelected));

        m_TypePanel = ItemListFactory.CreateMethodList();
        m_MethodsDropdown = new MethodDropdown(m_TypePanel.Container);
        m_MethodsDropdown.SetItemList(m_TypePanel);
        m_MethodsDropdown.AddItemSelected(new EventHandler<SelectedItemEventArgs>(HandleMethodListItemSelected));

        m_MethodView = new ExceptionInfoView();

        // The root breadcrumb has no dropdown selector and no selection handler. The method
        // breadcrumb has no click handler because it is the last level. The others return to their
        // level on click and switch to a sibling when their dropdown selection changes.
        m_AssembliesBreadcrumb = CreateBreadcrumb("Assemblies");
        m_AssembliesBreadcrumb.SetShowSelector(false);
        m_AssembliesBreadcrumb.Click += new EventHandler(HandleAssembliesBreadcrumbClick);
        m_AssemblyBreadcrumb = CreateBreadcrumb("Assembly");
        m_AssemblyBreadcrumb.Click += new EventHandler(HandleAssemblyBreadcrumbClick);
        m_AssemblyBreadcrumb.AddSelectionChanged(new EventHandler<ItemChangedArgs>(HandleAssemblyBreadcrumbItemChange));
        m_NamespaceBreadcrumb = CreateBreadcrumb("Namespace");
        m_NamespaceBreadcrumb.Click += new EventHandler(HandleNamespaceBreadcrumbClick);
        m_NamespaceBreadcrumb.AddSelectionChanged(new EventHandler<ItemChangedArgs>(HandleNamespaceBreadcrumbItemChange));
        m_TypeBreadcrumb = CreateBreadcrumb("Type");
        m_TypeBreadcrumb.Click += new EventHandler(HandleTypeBreadcrumbClick);
        m_TypeBreadcrumb.AddSelectionChanged(new EventHandler<ItemChangedArgs>(HandleTypeBreadcrumbItemChange));
        m_MethodBreadcrumb = CreateBreadcrumb("Method");
        m_MethodBreadcrumb.AddSelectionChanged(new EventHandler<ItemChangedArgs>(HandleMethodBreadcrumbItemChange));

        m_WaitPanel = new WaitPanel();
    }

    public void AddAssemblySelectedHandler(EventHandler<AssemblyEventArgs> value)
    {
        m_EventHandlers.AddHandler(EventAssemblySelected, value);
    }

    public void RemoveAssemblySelectedHandler(EventHandler<AssemblyEventArgs> value)
    {
        m_EventHandlers.RemoveHandler(EventAssemblySelected, value);
    }

    private void OnAssemblySelected(AssemblyEventArgs e)
    {
        // Relays the assemblies dropdown's AssemblySelected event to the handlers registered on
        // this control, with this control as sender.
        m_EventHandlers.Fire(EventAssemblySelected, this, e);
    }

    private void HandleAssemblySelected(object source, AssemblyEventArgs e)
    {
        OnAssemblySelected(e);
    }

    /// <summary>
    /// Creates a breadcrumb with the given caption.
    /// </summary>
    private static Breadcrumb CreateBreadcrumb(string text)
    {
        Breadcrumb result = new Breadcrumb();
        result.SetCaptionText(text);
        return result;
    }

    /// <summary>
    /// Gets the current Session.
    /// </summary>
    public IExceptionHunterSession GetSession()
    {
        return m_Session;
    }

    /// <summary>
    /// Sets the current Session. Setting the session resets the view.
    /// </summary>
    public void SetSession(IExceptionHunterSession session)
    {
        // Setting the same session again is a no-op, which avoids resetting the view and
        // subscribing the handlers twice.
        if (m_Session == session)
        {
            return;
        }

        // Unhook the event handlers from the current assemblies set.
        if (m_Session != null)
        {
            // Handlers are removed with the stored delegate instances; these are the same
            // instances that were added when this session was set.
            ISessionAssemblies oldAssemblies = m_Session.Assemblies;
            oldAssemblies.AssembliesAdded -= m_AssembliesAddedEventHandler;
            oldAssemblies.AssembliesRemoved -= m_AssembliesRemovedEventHandler;
            oldAssemblies.AssembliesCleared -= m_AssembliesClearedEventHandler;
        }

        // Reset the user interface.
        ResetView();

        // Change the Session being displayed.
        m_Session = session;

        // Hook up the event handlers to the new assemblies set.
        if (m_Session != null)
        {
            ISessionAssemblies newAssemblies = m_Session.Assemblies;
            newAssemblies.AssembliesAdded += m_AssembliesAddedEventHandler;
            newAssemblies.AssembliesRemoved += m_AssembliesRemovedEventHandler;
            newAssemblies.AssembliesCleared += m_AssembliesClearedEventHandler;
        }

        // Reload the assemblies list.
        m_AssembliesDropdown.SetAssemblies(m_Session == null ? null : m_Session.Assemblies);

        // The method view gets the new session, or null, as well.
        m_MethodView.SetSession(m_Session);
    }

    public ExceptionInfoView GetMethodView()
    {
        return m_MethodView;
    }

    /// <summary>
    /// Gets the assembly whose namespaces are currently listed.
    /// </summary>
    public IPortableExecutable GetSelectedAssembly()
    {
        // This is the assembly last given to the namespaces dropdown, by GoToAssembly or
        // SetAssemblyDropdown.
        return m_NamespacesDropdown.GetAssembly();
    }

    /// <summary>
    /// Adds a handler raised when the Explorer changes location.
    /// </summary>
    public void AddNavigatedHandler(EventHandler<HistoryEntry> value)
    {
        m_EventHandlers.AddHandler(EventNavigated, value);
    }

    public void RemoveNavigatedHandler(EventHandler<HistoryEntry> value)
    {
        m_EventHandlers.RemoveHandler(EventNavigated, value);
    }

    /// <summary>
    /// The parameterless entry is used for the root assemblies level.
    /// </summary>
    private void OnNavigated()
    {
        if (m_RaiseNavigated)
        {
            m_EventHandlers.Fire(EventNavigated, this, new HistoryEntry());
        }
    }

    /// <summary>
    /// The location is the assembly, namespace, type or method being shown; HandleNavigation later
    /// dispatches on its runtime type to return to it.
    /// </summary>
    private void OnNavigated(object location)
    {
        if (m_RaiseNavigated)
        {
            m_EventHandlers.Fire(EventNavigated, this, new HistoryEntry(location));
        }
    }

    internal AssemblyLocator GetSelectedNode()
    {
        return m_SelectedNode;
    }

    internal void SetSelectedNode(AssemblyLocator node)
    {
        m_SelectedNode = node;
        m_MethodView.SetPrompt(node);
    }

    public void CancelPendingWork()
    {
        // Marshals synchronously onto the UI thread, so that m_AllowCancel is read there and
        // cancellation has finished before the caller goes on.
        if (InvokeRequired)
        {
            Invoke(new MethodInvoker(this.CancelPendingWork));
            return;
        }
        if (m_AllowCancel)
        {
            // Cancels both the queued worker-thread tasks and the engine's running tasks; with no
            // session there is nothing to cancel.
            IExceptionHunterSession session = m_Session;
            if (session != null)
            {
                session.WorkerThreads.CancelPendingTasks();
                session.EngineSession.CancelTasks();
            }
        }
    }

    public void ShowLoading(string message)
    {
        // Hides the breadcrumb bar and shows the wait panel; showing the wait panel also cancels
        // pending work.
        if (m_BreadcrumbBar.Visible)
        {
            m_BreadcrumbBar.Visible = false;
        }
        ShowWaitPanel(true, message);
    }

    /// <summary>
    /// Resets the view back to the root.
    /// </summary>
    private void ResetView()
    {
        // Transitions only if the message panel is not already showing, then removes every
        // breadcrumb and hides the bar.
        if (m_TransitionPanel.Control != m_NoAssembliesMessagePanel)
        {
            m_TransitionPanel.Transition(m_NoAssembliesMessagePanel);
        }
        while (m_BreadcrumbBar.BreadcrumbCount > 0)
        {
            m_BreadcrumbBar.RemoveCurrentBreadcrumb();
        }
        if (m_BreadcrumbBar.Visible)
        {
            m_BreadcrumbBar.Visible = false;
        }
    }

    internal void RefreshView()
    {
        // Re-queues itself with BeginInvoke, so an assemblies event raised on another thread does
        // not wait for the UI thread.
        if (InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(this.RefreshView));
            return;
        }
        if (m_Session.Assemblies.Count == 0)
        {
            // Display the no assemblies message panel if no assemblies exist within the session.
            ResetView();
        }
        else
        {
            // With assemblies present, any deeper location is dropped: the assembly list is shown
            // and the bar is rebuilt with only the root breadcrumb, and a root Navigated entry is
            // raised.
            m_TransitionPanel.Transition(m_AssembliesPanel);

            // Remove all breadcrumbs from the breadcrumb bar.
            while (m_BreadcrumbBar.BreadcrumbCount > 0)
            {
                m_BreadcrumbBar.RemoveCurrentBreadcrumb();
            }

            // Add the assemblies breadcrumb to the breadcrumb bar.
            m_BreadcrumbBar.AddBreadcrumb(m_AssembliesBreadcrumb);
            if (!m_BreadcrumbBar.Visible)
            {
                m_BreadcrumbBar.Visible = true;
            }

            OnNavigated();
        }
    }

    private void Explorer_AssembliesCleared(object source, EventArgs e)
    {
        // Every change to the session's assembly set, whether add, remove or clear, rebuilds the
        // view from the root.
        RefreshView();
    }

    private void OnAssembliesRemoved(object source, IndexedPortableExecutableEventArgs e)
    {
        RefreshView();
    }

    private void OnAssembliesAdded(object source, IndexedPortableExecutableEventArgs e)
    {
        RefreshView();
    }

    /// <summary>
    /// Ensures the breadcrumb has exactly the specified number
    /// of entries.
    /// </summary>
    private void EnsureBreadcrumbLevel(int breadcrumbLimit, Control control, object visitedLocation)
    {
        // First truncate the breadcrumb.
        if (m_BreadcrumbBar.BreadcrumbCount > breadcrumbLimit)
        {
            // Drops breadcrumbs from the end until exactly breadcrumbLimit remain; a limit of 1
            // leaves only the root.
            while (m_BreadcrumbBar.BreadcrumbCount > breadcrumbLimit)
            {
                m_BreadcrumbBar.RemoveCurrentBreadcrumb();
            }
        }
        else if (m_BreadcrumbBar.BreadcrumbCount < breadcrumbLimit)
        {
            // Adds the missing levels in fixed order, the breadcrumb count choosing the next one:
            // with 2 present and a limit of 5, it adds Namespace, Type and Method.
            while (m_BreadcrumbBar.BreadcrumbCount < breadcrumbLimit)
            {
                switch (m_BreadcrumbBar.BreadcrumbCount)
                {
                    case 0:
                        m_BreadcrumbBar.AddBreadcrumb(m_AssembliesBreadcrumb);
                        break;
                    case 1:
                        m_BreadcrumbBar.AddBreadcrumb(m_AssemblyBreadcrumb);
                        break;
                    case 2:
                        m_BreadcrumbBar.AddBreadcrumb(m_NamespaceBreadcrumb);
                        break;
                    case 3:
                        m_BreadcrumbBar.AddBreadcrumb(m_TypeBreadcrumb);
                        break;
                    case 4:
                        m_BreadcrumbBar.AddBreadcrumb(m_MethodBreadcrumb);
                        break;
                    default:
                        // Past the five known levels there is nothing to add, so the limit is
                        // lowered to the count to end the loop; a limit of 7 stops at 5.
                        breadcrumbLimit = m_BreadcrumbBar.BreadcrumbCount;
                        break;
                }
            }
        }

        // The panel is switched only after the bar is adjusted. When the current breadcrumb is the
        // root, the parameterless Navigated is raised; for any other level the location is passed.
        m_TransitionPanel.Transition(control);
        Breadcrumb breadcrumbItem = m_BreadcrumbBar.CurrentBreadcrumb;
        if (breadcrumbItem == m_AssembliesBreadcrumb)
        {
            OnNavigated();
            return;
        }
        OnNavigated(visitedLocation);
    }

    private void LoadDropdown(Breadcrumb breadcrumb, ItemSelection data)
    {
        if (data != null)
        {
            // The previous flag value is restored rather than cleared, so a caller that had
            // already set m_IsLoading keeps it set.
            bool originalLoadingVal = m_IsLoading;
            m_IsLoading = true;
            IList<DropdownItem> items = data.ItemList;
            // A selection without an item list loads an empty list. Items are set before the
            // selection, so the selected item is among the breadcrumb's items.
            breadcrumb.SetItems(items == null ? new List<DropdownItem>() : data.ItemList);
            breadcrumb.SetSelectedItem(data.SelectedItem);
            m_IsLoading = originalLoadingVal;
        }
    }

    private void ShowPanel(Breadcrumb breadcrumb, Control ctl, object visitedLocation)
    {
        try
        {
            // Maps the breadcrumb to its level, 1 for the root through 5 for the method; an
            // unknown breadcrumb falls back to level 1.
            int newBreadcrumbLevel = 1;
            if (breadcrumb == m_AssembliesBreadcrumb)
                newBreadcrumbLevel = 1;
            else if (breadcrumb == m_AssemblyBreadcrumb)
                newBreadcrumbLevel = 2;
            else if (breadcrumb == m_NamespaceBreadcrumb)
                newBreadcrumbLevel = 3;
            else if (breadcrumb == m_TypeBreadcrumb)
                newBreadcrumbLevel = 4;
            else if (breadcrumb == m_MethodBreadcrumb)
                newBreadcrumbLevel = 5;
            EnsureBreadcrumbLevel(newBreadcrumbLevel, ctl, visitedLocation);
        }
        catch (Exception e)
        {
            // Logs the failure at fatal level and rethrows it to the caller unchanged.
            if (s_Log.IsFatalEnabled) s_Log.Fatal(e.Message, e);
            throw;
        }
    }

    private static Object GetSelectedObject(ItemChangedArgs e)
    {
        // Only a DropdownItem carries a value. Callers cast the result with as, so a value of the
        // wrong kind becomes null and the GoTo overloads then return early.
        DropdownItem selectedItem = e.Item as DropdownItem;
        if (selectedItem != null)
        {
            return selectedItem.Value;
        }
        return null;
    }

    private void LoadDropdown(bool loadDropdown, Breadcrumb breadcrumb, ItemSelection data)
    {
        if (loadDropdown)
        {
            // Invoke is synchronous, so a worker thread waits until the breadcrumb is loaded
            // before ShowPanel runs.
            if (InvokeRequired)
            {
                // This method can be called by a non-UI thread.
                Invoke(new BreadcrumbDataHandler(LoadDropdown), new Object[] { breadcrumb, data });
                return;
            }
            LoadDropdown(breadcrumb, data);
        }
    }

    private void ShowPanel(bool showPanel, Breadcrumb breadcrumb, Control targetControl, Object visitedLocation)
    {
        if (showPanel)
        {
            if (InvokeRequired)
            {
                // This method can be called by a non-UI thread.
                Invoke(new BreadcrumbTargetHandler(ShowPanel), new Object[] { breadcrumb, targetControl, visitedLocation });
                return;
            }
            ShowPanel(breadcrumb, targetControl, visitedLocation);
        }
    }

    private void LoadDropdownAndShowPanel(bool loadDropdown, bool showPanel, Breadcrumb breadcrumb, ItemSelection data, Control targetControl, object visitedLocation)
    {
        // The dropdown is loaded before the panel is shown, so the breadcrumb already has its
        // items and selection when it becomes current.
        LoadDropdown(loadDropdown, breadcrumb, data);
        ShowPanel(showPanel, breadcrumb, targetControl, visitedLocation);
    }

    private void GoToAssembly(IPortableExecutable selectedAssembly, bool populateDropdown, bool goToBreadcrumb)
    {
        // The namespaces dropdown is reset only when the assembly actually changes. Assembly items
        // are built on the calling thread, which may be a worker thread, and only when
        // populateDropdown asks for them.
        if (selectedAssembly != m_NamespacesDropdown.GetAssembly())
        {
            m_NamespacesDropdown.SetAssembly(selectedAssembly);
        }

        LoadDropdownAndShowPanel(populateDropdown, goToBreadcrumb, m_AssemblyBreadcrumb, populateDropdown ? GetAssemblyItems(selectedAssembly) : null, m_AssemblyPanel, selectedAssembly);
    }

    private void ShowWaitPanel(bool showSpinny, string message)
    {
        if (InvokeRequired)
        {
            // Marshals synchronously with Invoke; when showSpinny is false nothing happens at all.
            MethodInvoker del = delegate { this.ShowWaitPanel(showSpinny, message); };
            Invoke(del);
            return;
        }
        if (showSpinny)
        {
            // Showing the wait panel cancels earlier pending work first, unless m_AllowCancel is
            // false.
            CancelPendingWork();
            m_WaitPanel.SetMessage(message);
            m_TransitionPanel.Transition(m_WaitPanel);
        }
    }

    private void GoToAssembly(IPortableExecutable selectedAssembly, bool populateDropdown, bool showWait, bool goToBreadcrumb, bool synchronous)
    {
        // Null returns before the wait panel is shown. With a session and synchronous false, the
        // wait panel goes up and the three-argument overload is queued on a worker thread.
        // Synchronous true runs it on the calling thread; the Show*Async chains use this because
        // they already run on a worker.
        if (selectedAssembly == null)
            return;

        ShowWaitPanel(showWait, "Retrieving namespaces...");
        if (m_Session != null && !synchronous)
        {
            m_Session.WorkerThreads.BeginInvoke(new SelectionInvoker<IPortableExecutable>(GoToAssembly), new object[] { selectedAssembly, populateDropdown, goToBreadcrumb });
            return;
        }
        GoToAssembly(selectedAssembly, populateDropdown, goToBreadcrumb);
    }

    private void HandleAssemblyBreadcrumbItemChange(object source, ItemChangedArgs e)
    {
        if (m_IsLoading) return;
        // A sibling chosen from the breadcrumb's own dropdown does not repopulate that dropdown,
        // since it already lists the siblings; the navigation itself runs asynchronously behind a
        // wait panel.
        GoToAssembly(GetSelectedObject(e) as IPortableExecutable, false, true, true, false);
    }

    private void GoToNamespace(INamespace selectedNamespace, bool populateDropdown, bool goToBreadcrumb)
    {
        if (selectedNamespace != m_TypesDropdown.GetNamespace())
        {
            m_TypesDropdown.SetNamespace(selectedNamespace);
        }

        // The null check in the five-argument overload keeps selectedNamespace non-null here; the
        // dropdown lists the namespace's assembly's namespaces.
        LoadDropdownAndShowPanel(populateDropdown, goToBreadcrumb, m_NamespaceBreadcrumb, populateDropdown ? GetNamespaceItems(selectedNamespace.Assembly, selectedNamespace) : null, m_NamespacePanel, selectedNamespace);
    }

    private void GoToNamespace(INamespace selectedNamespace, bool populateDropdown, bool showWait, bool goToBreadcrumb, bool synchronous)
    {
        if (selectedNamespace == null)
            return;

        // Follows the same wait-panel and queuing rules as the assembly overload, with the types
        // message.
        ShowWaitPanel(showWait, "Retrieving types...");
        if (m_Session != null && !synchronous)
        {
            m_Session.WorkerThreads.BeginInvoke(new SelectionInvoker<INamespace>(GoToNamespace), new object[] { selectedNamespace, populateDropdown, goToBreadcrumb });
            return;
        }
        GoToNamespace(selectedNamespace, populateDropdown, goToBreadcrumb);
    }

    private void HandleNamespaceBreadcrumbItemChange(object source, ItemChangedArgs e)
    {
        if (m_IsLoading) return;
        // Ignored while breadcrumbs are being loaded; otherwise it switches to the chosen sibling
        // namespace without reloading the dropdown.
        GoToNamespace(GetSelectedObject(e) as INamespace, false, true, true, false);
    }

    private void GoToType(IType selectedType, bool populateDropdown, bool goToBreadcrumb)
    {
        if (selectedType != m_MethodsDropdown.GetParentType())
        {
            m_MethodsDropdown.SetParentType(selectedType);
        }

        // When the type has no namespace, GetTypeItems builds a dropdown holding only this type.
        LoadDropdownAndShowPanel(populateDropdown, goToBreadcrumb, m_TypeBreadcrumb, populateDropdown ? GetTypeItems(selectedType.Namespace, selectedType) : null, m_TypePanel, selectedType);
    }

    private void GoToType(IType selectedType, bool populateDropdown, bool showWait, bool goToBreadcrumb, bool synchronous)
    {
        if (selectedType == null)
            return;

        // Follows the same wait-panel and queuing rules, with the methods message.
        ShowWaitPanel(showWait, "Retrieving methods...");
        if (m_Session != null && !synchronous)
        {
            m_Session.WorkerThreads.BeginInvoke(new SelectionInvoker<IType>(GoToType), new object[] { selectedType, populateDropdown, goToBreadcrumb });
            return;
        }
        GoToType(selectedType, populateDropdown, goToBreadcrumb);
    }

    private void HandleTypeBreadcrumbItemChange(object source, ItemChangedArgs e)
    {
        if (m_IsLoading) return;
        GoToType(GetSelectedObject(e) as IType, false, true, true, false);
    }

    /// <summary>
    /// Attempts to extract an exception that caused the issue.
    /// </summary>
    /// <param name="ex">The exception to extract causes from.</param>
    /// <returns>If this was a method analysis error, the first inner exception that is
    /// not a method analysis error. Otherwise, returns the passed exception.</returns>
    private static Exception GetMostSignificantInnerException(Exception ex)
    {
        // Walks the inner-exception chain while the exception is a CouldNotAnalyseMethodException.
        // For that exception wrapping another one that wraps an IOException, it returns the
        // IOException; a chain of only such exceptions returns null.
        if (ex == null)
            return null;

        if (!(ex is ZalriLio.Exceptions.CouldNotAnalyseMethodException))
            return ex;

        return GetMostSignificantInnerException(ex.InnerException);
    }

    /// <summary>
    /// Generates a short, newline-delimited string representing an exception message and the recursive
    /// exception messages of its inner exceptions.
    /// </summary>
    /// <param name="ex">The exception to generate a message from.</param>
    /// <returns>A multiline string.</returns>
    private static string BuildExceptionMessage(Exception ex)
    {
        // Joins the message of the exception and of each inner exception with CRLF, with no
        // trailing separator: A wrapping B gives "A\r\nB". A null exception gives an empty string.
        StringBuilder sb = new StringBuilder();
        while (ex != null)
        {
            sb.Append(ex.Message);
            ex = ex.InnerException;

            if (ex != null)
                sb.Append("\r\n");
        }

        return sb.ToString();
    }

    private void SetMethodAnalysisError(Exception ex, IMethod method)
    {
        // Marshals with BeginInvoke, so a worker thread does not wait for the panel to update.
        if (InvokeRequired)
        {
            MethodInvoker del = delegate { this.SetMethodAnalysisError(ex, method); };
            BeginInvoke(del);
            return;
        }

        // The panel text always starts with the exception's own message. A MethodAnalysisException
        // gets the warning image plus the message chain of its most significant inner exception.
        // Any other exception gets the broken-heart image, the generic failure text naming the
        // method's signature and the full message chain.
        StringBuilder message = new StringBuilder(ex.Message);
        if (ex is MethodAnalysisException)
        {
            m_AnalysisErrorMessagePanel.Image = ResourceImageCache.ForAssembly(System.Reflection.Assembly.GetAssembly(typeof(ExplorerControl))).GetImage("ZalriLio.ExceptionHunter.UI.Explorer.warning_48.png");

            // With no significant inner exception (no inner exception, or a chain of only
            // CouldNotAnalyseMethodException), the full inner chain is appended instead; it may be
            // empty, and then nothing is added.
            Exception mostSignificantInnerException = GetMostSignificantInnerException(ex.InnerException);
            if (mostSignificantInnerException != null)
            {
                message.Append("\r\n\r\n");
                message.Append(BuildExceptionMessage(mostSignificantInnerException));
            }
            else
            {
                string errorDetails = BuildExceptionMessage(ex.InnerException);
                if (errorDetails.Length > 0)
                {
                    message.Append("\r\n\r\n");
                    message.Append(errorDetails);
                }
            }

            if (s_Log.IsWarnEnabled) s_Log.Warn("Method analysis error.", ex);
        }
        else
        {
            m_AnalysisErrorMessagePanel.Image = ResourceImageCache.ForAssembly(System.Reflection.Assembly.GetAssembly(typeof(ExplorerControl))).GetImage("ZalriLio.ExceptionHunter.UI.Explorer.heart_broken_48.png");

            message.Append(string.Format("Analysis of method {0} failed because one or more unexpected, and probably extremely serious, errors occurred.", MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(method)));

            string errorDetails = BuildExceptionMessage(ex);
            if (errorDetails.Length > 0)
            {
                message.Append("\r\n\r\n");
                message.Append(errorDetails);
            }

            if (s_Log.IsErrorEnabled) s_Log.Error("Unexpected exception thrown during method analysis.", ex);
        }
        m_AnalysisErrorMessagePanel.Message = message.ToString();

        // The panel's text and image are updated even for a cancellation, but the panel is shown
        // only for other exceptions.
        if( !( ex is MethodAnalysisCancelledException ) ) {
            // Only show the Analysis Error message panel, if it actually matters.
            m_TransitionPanel.Transition(m_AnalysisErrorMessagePanel);
        }
    }

    private void GoToMethod(IMethod method, bool populateDropdown, bool goToBreadcrumb)
    {
        Exception ex = null;
        // The method is analysed only when it differs from the method view's current method, so
        // returning to the same method reuses its analysis. Any exception is captured, not thrown.
        if (method != m_MethodView.GetMethod())
        {
            try
            {
                m_MethodView.AnalyzeMethod(method);
            }
            catch (Exception e)
            {
                ex = e;
            }
        }
        // A cancelled analysis leaves the breadcrumbs and panel as they were.
        if (ex is MethodAnalysisCancelledException)
            return;

        // The panel switch to the method view comes first, so the error panel shown afterwards
        // replaces it and stays visible. The method items come from the parent type the methods
        // dropdown holds, which GoToType or ShowType sets.
        LoadDropdownAndShowPanel(populateDropdown, goToBreadcrumb, m_MethodBreadcrumb, populateDropdown ? GetMethodItems(m_MethodsDropdown.GetParentType(), method) : null, m_MethodView, method);

        // If there was an exception - show the Analysis Error panel.
        if (ex != null)
        {
            SetMethodAnalysisError(ex, method);
        }
    }

    private void GoToMethod(IMethod method, bool populateDropdown, bool showWait, bool goToBreadcrumb, bool synchronous)
    {
        if (method == null)
            return;

        // Follows the same wait-panel and queuing rules, with the analysing message.
        ShowWaitPanel(showWait, "Analyzing...");
        if (m_Session != null && !synchronous)
        {
            m_Session.WorkerThreads.BeginInvoke(new SelectionInvoker<IMethod>(GoToMethod), new object[] { method, populateDropdown, goToBreadcrumb });
            return;
        }
        GoToMethod(method, populateDropdown, goToBreadcrumb);
    }

    private void HandleMethodBreadcrumbItemChange(object source, ItemChangedArgs e)
    {
        if (m_IsLoading) return;
        // Ignored while breadcrumbs are being loaded; otherwise it analyses and shows the chosen
        // sibling method, leaving the dropdown as it is.
        GoToMethod(GetSelectedObject(e) as IMethod, false, true, true, false);
    }

    private void HandleAssembliesBreadcrumbClick(object sender, EventArgs e)
    {
        // A breadcrumb click runs on the UI thread with no reload. It cancels pending work and
        // cuts the bar back to that level, showing the existing panel and, as the location, the
        // item the level's dropdown holds.
        CancelPendingWork();
        EnsureBreadcrumbLevel(1, m_AssembliesPanel, null);
    }

    private void HandleAssemblyBreadcrumbClick(object sender, EventArgs e)
    {
        CancelPendingWork();
        EnsureBreadcrumbLevel(2, m_AssemblyPanel, m_NamespacesDropdown.GetAssembly());
    }

    private void HandleNamespaceBreadcrumbClick(object sender, EventArgs e)
    {
        CancelPendingWork();
        EnsureBreadcrumbLevel(3, m_NamespacePanel, m_TypesDropdown.GetNamespace());
    }

    private void HandleTypeBreadcrumbClick(object sender, EventArgs e)
    {
        CancelPendingWork();
        EnsureBreadcrumbLevel(4, m_TypePanel, m_MethodsDropdown.GetParentType());
    }

    private void SetAssemblyDropdown(IPortableExecutable pe, IEnumerable items, DropdownItem selectedItem)
    {
        // m_IsLoading stays set while the items and selection are set, so
        // HandleAssemblyBreadcrumbItemChange ignores the changes it raises.
        m_IsLoading = true;
        m_AssemblyBreadcrumb.SetItems(items);
        m_AssemblyBreadcrumb.SetSelectedItem(selectedItem);
        m_NamespacesDropdown.SetAssembly(pe);
        m_IsLoading = false;
    }

    private void ShowAssembly(IPortableExecutable pe, IEnumerable items, DropdownItem selectedItem, bool goToBreadcrumb)
    {
        // Clears the highlighted row in the assembly list before its breadcrumb is filled. The bar
        // is moved to level 2 only when goToBreadcrumb is set.
        m_AssembliesDropdown.ClearSelectedRow();
        SetAssemblyDropdown(pe, items, selectedItem);
        if (goToBreadcrumb)
        {
            EnsureBreadcrumbLevel(2, m_AssemblyPanel, pe);
        }
    }

    private ItemSelection GetAssemblyItems(IPortableExecutable selectedAssembly)
    {
        List<DropdownItem> items = new List<DropdownItem>();
        DropdownItem selectedItem = null;
        // Lists only assemblies with status OKNotLoaded or OKLoaded, and the first item matching
        // selectedAssembly is selected. If that assembly is skipped or absent, the selection stays
        // null. A session must be set.
        foreach (IPortableExecutable pe in m_Session.Assemblies)
        {
            switch (pe.Status)
            {
                case PEStatus.OKNotLoaded:
                case PEStatus.OKLoaded:
                    DropdownItem item = new DropdownItem(pe.Name, pe.ToString(), pe);
                    items.Add(item);
                    if (selectedAssembly == pe && selectedItem == null)
                    {
                        selectedItem = item;
                    }
                    break;
            }
        }
        return new ItemSelection(items, selectedItem);
    }

    internal void LoadAssembly(IPortableExecutable pe, bool goToBreadcrumb)
    {
        // Loads the assembly and builds the items on the calling thread, then waits while
        // ShowAssembly updates the UI.
        pe.Load();
        ItemSelection data = GetAssemblyItems(pe);
        Invoke(new AssemblySelectionHandler(ShowAssembly), new Object[] { pe, data.ItemList, data.SelectedItem, goToBreadcrumb });
    }

    private void HandleAssemblyListItemSelected(object source, SelectedItemEventArgs e)
    {
        // Items that are not assemblies are ignored. Pending work is cancelled before the load is
        // queued, and the load runs on the calling thread only without a session.
        IPortableExecutable pe = e.SelectedItem as IPortableExecutable;
        if (pe == null) return;
        CancelPendingWork();
        if (m_Session != null)
        {
            m_Session.WorkerThreads.BeginInvoke(new AssemblyNavigationHandler(LoadAssembly), new object[] { pe, true });
            return;
        }
        LoadAssembly(pe, true);
    }

    private void ShowNamespace(INamespace ns, IEnumerable items, DropdownItem selectedItem)
    {
        m_NamespacesDropdown.ClearSelectedRow();
        m_IsLoading = true;
        m_NamespaceBreadcrumb.SetItems(items);
        m_NamespaceBreadcrumb.SetSelectedItem(selectedItem);
        m_TypesDropdown.SetNamespace(ns);
        m_IsLoading = false;
        // Showing a namespace from the list always moves the bar to level 3.
        EnsureBreadcrumbLevel(3, m_NamespacePanel, ns);
    }

    private static ItemSelection GetNamespaceItems(IPortableExecutable assembly, INamespace selectedNamespace)
    {
        List<DropdownItem> items = new List<DropdownItem>();
        DropdownItem selectedItem = null;
        if (assembly != null)
        {
            foreach (INamespace ns in assembly.Namespaces)
            {
                string name = ns.Name;
                // An empty name is shown as "(Default namespace)"; the same text serves as the
                // item's display text and key.
                if (name.Length == 0)
                {
                    name = "(Default namespace)";
                }
                DropdownItem item = new DropdownItem(name, name, ns);
                items.Add(item);
                if (selectedNamespace == ns && selectedItem == null)
                {
                    selectedItem = item;
                }
            }
        }
        else
        {
            // Without an assembly the dropdown holds only the selected namespace, which must then
            // be non-null.
            selectedItem = new DropdownItem(selectedNamespace.Name, selectedNamespace.Name, selectedNamespace);
            items.Add(selectedItem);
        }
        return new ItemSelection(items, selectedItem);
    }

    private void LoadNamespace(INamespace ns)
    {
        // The items come from the assembly the namespaces dropdown holds, the one currently shown,
        // not from ns.Assembly.
        ItemSelection data = GetNamespaceItems(m_NamespacesDropdown.GetAssembly(), ns);
        Invoke(new NamespaceSelectionHandler(ShowNamespace), new Object[] { ns, data.ItemList, data.SelectedItem });
    }

    private void HandleNamespaceListItemSelected(object source, SelectedItemEventArgs e)
    {
        INamespace ns = e.SelectedItem as INamespace;
        if (ns == null) return;
        // Follows the same rules as assembly selection: non-namespace items are ignored, pending
        // work is cancelled and the load is queued when a session exists.
        CancelPendingWork();
        if (m_Session != null)
        {
            m_Session.WorkerThreads.BeginInvoke(new NamespaceNavigationHandler(LoadNamespace), new object[] { ns });
            return;
        }
        LoadNamespace(ns);
    }

    private void ShowType(IType type, IEnumerable items, DropdownItem selectedItem)
    {
        try
        {
            m_TypesDropdown.ClearSelectedRow();
            m_IsLoading = true;
            m_TypeBreadcrumb.SetItems(items);
            m_TypeBreadcrumb.SetSelectedItem(selectedItem);
            m_MethodsDropdown.SetParentType(type);
            m_IsLoading = false;
            EnsureBreadcrumbLevel(4, m_TypePanel, type);
        }
        catch (Exception e)
        {
            // A failure while showing a type is logged at fatal level and rethrown.
            if (s_Log.IsFatalEnabled) s_Log.Fatal(e.Message, e);
            throw;
        }
    }

    private static ItemSelection GetTypeItems(INamespace ns, IType selectedType)
    {
        List<DropdownItem> items = new List<DropdownItem>();
        DropdownItem selectedItem = null;
        if (ns != null)
        {
            // The first type matching selectedType by reference is selected; without a namespace
            // only the selected type is listed.
            foreach (IType type in ns.Types)
            {
                DropdownItem item = new DropdownItem(type.Name, type.Name, type);
                items.Add(item);
                if (selectedType == type && selectedItem == null)
                {
                    selectedItem = item;
                }
            }
        }
        else
        {
            selectedItem = new DropdownItem(selectedType.Name, selectedType.Name, selectedType);
            items.Add(selectedItem);
        }
        return new ItemSelection(items, selectedItem);
    }

    private void LoadType(IType type)
    {
        // The types listed are those of the namespace the types dropdown holds.
        ItemSelection data = GetTypeItems(m_TypesDropdown.GetNamespace(), type);
        Invoke(new TypeSelectionHandler(ShowType), new Object[] { type, data.ItemList, data.SelectedItem });
    }

    private void HandleTypeListItemSelected(object source, SelectedItemEventArgs e)
    {
        IType type = e.SelectedItem as IType;
        if (type == null) return;
        CancelPendingWork();
        if (m_Session != null)
        {
            m_Session.WorkerThreads.BeginInvoke(new TypeNavigationHandler(LoadType), new object[] { type });
            return;
        }
        LoadType(type);
    }

    private void ShowMethod(IMethod method, IEnumerable items, DropdownItem selectedItem)
    {
        m_MethodsDropdown.ClearSelectedRow();
        m_IsLoading = true;
        m_MethodBreadcrumb.SetItems(items);
        m_MethodBreadcrumb.SetSelectedItem(selectedItem);
        m_IsLoading = false;
        // Showing a method always moves the bar to the last level, 5.
        EnsureBreadcrumbLevel(5, m_MethodView, method);
    }

    private static ItemSelection GetMethodItems(IType type, IMethod selectedMethod)
    {
        List<DropdownItem> items = new List<DropdownItem>();
        DropdownItem selectedItem = null;
        if (type != null)
        {
            foreach (IMethod method in type.Methods)
            {
                // The short signature is both the display text and the key. Two methods with equal
                // signatures give two items, and the selection still matches by reference.
                string signature = MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(method);
                DropdownItem item = new DropdownItem(signature, signature, method);
                items.Add(item);
                if (selectedMethod == method && selectedItem == null)
                {
                    selectedItem = item;
                }
            }
        }
        else
        {
            string signature = MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(selectedMethod);
            selectedItem = new DropdownItem(signature, signature, selectedMethod);
            items.Add(selectedItem);
        }
        return new ItemSelection(items, selectedItem);
    }

    private void LoadMethod(IType type, IMethod method)
    {
        Exception ex = null;
        try
        {
            // Unlike GoToMethod, this analyses even when the method view already shows the method.
            m_MethodView.AnalyzeMethod(method);
        }
        catch (Exception e)
        {
            ex = e;
        }
        if (ex is MethodAnalysisCancelledException)
            return;

        ItemSelection data = GetMethodItems(type, method);
        // After a successful or failed analysis, the method breadcrumb and view are shown first;
        // the error panel, if any, then replaces the view.
        Invoke(new MethodSelectionHandler(ShowMethod), new Object[] { method, data.ItemList, data.SelectedItem });

        // If there was an exception - show the Analysis Error panel.
        if (ex != null)
        {
            SetMethodAnalysisError(ex, method);
        }
    }

    private void HandleMethodListItemSelected(object source, SelectedItemEventArgs e)
    {
        IMethod method = e.SelectedItem as IMethod;
        if (method == null) return;
        CancelPendingWork();
        if (m_Session != null)
        {
            // The parent type is read from the methods dropdown on the UI thread, before the work
            // is queued.
            m_Session.WorkerThreads.BeginInvoke(new MethodNavigationHandler(LoadMethod), new object[] { m_MethodsDropdown.GetParentType(), method });
            return;
        }
        LoadMethod(m_MethodsDropdown.GetParentType(), method);
    }

    private void ShowEngineAssembly(Engine.IAssembly assembly)
    {
        IExceptionHunterSession session = m_Session;
        if (session != null)
        {
            // Only a DotNetObjectResolver can map engine objects; with any other resolver or no
            // session the call does nothing. The mapped assembly then goes through
            // ShowAssemblyAsync, which queues a second task.
            DotNetObjectResolver resolver = session.ObjectResolver as DotNetObjectResolver;
            if (resolver != null)
                ShowAssemblyAsync(resolver[assembly]);
        }
    }

    public void ShowEngineAssemblyAsync(Engine.IAssembly assembly)
    {
        // Cancels pending work first, then queues the resolve-and-show on a worker thread; without
        // a session nothing happens.
        CancelPendingWork();
        IExceptionHunterSession session = m_Session;
        if (session != null)
            session.WorkerThreads.BeginInvoke(new MethodInvoker(
                                                  delegate { this.ShowEngineAssembly(assembly); })
                );
    }

    private void ShowEngineNamespace(Engine.INamespace ns)
    {
        IExceptionHunterSession session = m_Session;
        if (session != null)
        {
            DotNetObjectResolver resolver = session.ObjectResolver as DotNetObjectResolver;
            // Maps the engine namespace to the explorer's namespace and shows it through a further
            // queued task.
            if (resolver != null)
                ShowNamespaceAsync(resolver[ns]);
        }
    }

    public void ShowEngineNamespaceAsync(Engine.INamespace ns)
    {
        CancelPendingWork();
        IExceptionHunterSession session = m_Session;
        if (session != null)
            session.WorkerThreads.BeginInvoke(new MethodInvoker(
                                                  delegate { this.ShowEngineNamespace(ns); })
                );
    }

    private void ShowEngineClass(Engine.IClass cls)
    {
        IExceptionHunterSession session = m_Session;
        if (session != null)
        {
            DotNetObjectResolver resolver = session.ObjectResolver as DotNetObjectResolver;
            // Maps the engine class to the explorer's type and shows it through a further queued
            // task.
            if (resolver != null)
                ShowTypeAsync(resolver[cls]);
        }
    }

    public void ShowEngineClassAsync(Engine.IClass cls)
    {
        CancelPendingWork();
        IExceptionHunterSession session = m_Session;
        if (session != null)
            session.WorkerThreads.BeginInvoke(new MethodInvoker(
                                                  delegate { this.ShowEngineClass(cls); })
                );
    }

    private void ShowEngineClassMethod(Engine.IClassMethod classMethod)
    {
        IExceptionHunterSession session = m_Session;
        if (session != null)
        {
            DotNetObjectResolver resolver = session.ObjectResolver as DotNetObjectResolver;
            if (resolver != null)
            {
                IMethod method = resolver[classMethod];
                // A method the resolver cannot map is skipped; otherwise it is shown within its
                // parent type.
                if (method != null)
                    ShowMethodAsync(method.Parent, method);
            }
        }
    }

    public void ShowEngineClassMethodAsync(Engine.IClassMethod classMethod)
    {
        CancelPendingWork();
        IExceptionHunterSession session = m_Session;
        if (session != null)
            session.WorkerThreads.BeginInvoke(new MethodInvoker(
                                                  delegate { this.ShowEngineClassMethod(classMethod); })
                );
    }

    public void ShowAssemblies()
    {
        if (InvokeRequired)
        {
            // Runs synchronously on the UI thread and returns to the root list through ShowPanel,
            // which cuts the bar to one breadcrumb.
            Invoke(new MethodInvoker(ShowAssemblies));
            return;
        }
        ShowPanel(m_AssembliesBreadcrumb, m_AssembliesPanel, null);
    }

    /// <summary>
    /// Switches the display over to the portable executable (dll/exe) and lists its
    /// namespaces.
    /// </summary>
    /// <param name="pe">The dll/exe to make active.</param>
    public void ShowAssemblyAsync(IPortableExecutable pe)
    {
        if (m_Session != null)
        {
            // The null check runs on the worker thread. The navigation runs synchronously there,
            // since it is already off the UI thread.
            m_Session.WorkerThreads.BeginInvoke(new MethodInvoker(delegate {
                if (pe != null)
                    GoToAssembly(pe, true, true, true, true);
                }));
        }
    }

    /// <summary>
    /// Activates the passed namespace and displays its types.
    /// </summary>
    /// <param name="ns">The namespace to activate and set as current in the breadcrumb.</param>
    public void ShowNamespaceAsync(INamespace ns)
    {
        if (m_Session != null)
        {
            m_Session.WorkerThreads.BeginInvoke(new MethodInvoker(delegate {
                if (ns != null)
                {
                    IPortableExecutable pe = ns.Assembly;
                    if (pe != null)
                    {
                        // The assembly step raises no Navigated event, and its wait panel still
                        // cancels earlier work. m_AllowCancel is then cleared, so the namespace
                        // step's wait panel does not cancel session work. Navigated is raised
                        // again for the namespace step.
                        m_RaiseNavigated = false;
                        GoToAssembly(pe, true, true, true, true);
                        m_AllowCancel = false;
                        m_RaiseNavigated = true;
                        GoToNamespace(ns, true, true, true, true);
                        m_AllowCancel = true;
                    }
                }
                }));
        }
    }

    /// <summary>
    /// Activates the type, also switching the assembly and namespace breadcrumbs to its parents.
    /// </summary>
    /// <param name="type">The type to activate.</param>
    public void ShowTypeAsync(IType type)
    {
        if ( m_Session != null ) {
            m_Session.WorkerThreads.BeginInvoke(new MethodInvoker( delegate {
                if( type != null ) {
                    INamespace ns = type.Namespace;
                    if( ns != null ) {
                        IPortableExecutable pe = ns.Assembly;
                        if( pe != null ) {
                            // Same pattern one level deeper: only the type step raises Navigated,
                            // and only the assembly step's wait panel cancels work.
                            m_RaiseNavigated = false;
                            GoToAssembly(pe, true, true, true, true);
                            m_AllowCancel = false;
                            GoToNamespace(ns, true, true, true, true);
                            m_RaiseNavigated = true;
                            GoToType(type, true, true, true, true);
                            m_AllowCancel = true;
                        }
                    }
                }
            } ));
        }
    }

    /// <summary>
    /// Activates the method.
    /// </summary>
    /// <param name="type">The type the method belongs to.</param>
    /// <param name="method">The method to make current.</param>
    public void ShowMethodAsync(IType type, IMethod method)
    {
        if (m_Session != null)
        {
            m_Session.WorkerThreads.BeginInvoke(new MethodInvoker(delegate {
                try
                {
                    if (type != null && method != null) {
                        INamespace ns = type.Namespace;
                        if (ns != null)
                        {
                            IPortableExecutable pe = ns.Assembly;
                            if (pe != null)
                            {
                                // Same pattern down to the method. Navigated is re-enabled just
                                // before GoToMethod, so the history gets only the method entry.
                                m_RaiseNavigated = false;
                                GoToAssembly(pe, true, true, true, true);
                                m_AllowCancel = false;
                                GoToNamespace(ns, true, true, true, true);
                                GoToType(type, true, true, true, true);
                                m_RaiseNavigated = true;
                                GoToMethod(method, true, true, true, true);
                                m_AllowCancel = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged with the exception and rethrown to the worker-thread
                    // infrastructure.
                    s_Log.Error("Error occured switching to method: " + e.Message, e);
                    throw;
                }
                }));
        }
    }

    public bool HandleNavigation( HistoryEntry e ) {
        // A null entry returns false. An assembly entry returns to the root synchronously. An
        // assembly, namespace, type or method location is shown asynchronously, a method within
        // its Parent type. Any other location returns false.
        if (e != null)
        {
            if (e.IsAssembly)
            {
                ShowAssemblies();
                return true;
            }
            object dataGraph = e.DataGraph;
            if (dataGraph is IPortableExecutable)
            {
                ShowAssemblyAsync(dataGraph as IPortableExecutable);
            }
            else if (dataGraph is INamespace)
            {
                ShowNamespaceAsync(dataGraph as INamespace);
            }
            else if (dataGraph is IType)
            {
                ShowTypeAsync(dataGraph as IType);
            }
            else if (dataGraph is IMethod)
            {
                IMethod method = dataGraph as IMethod;
                ShowMethodAsync(method.Parent, method);
            }
            else
                return false;
            return true;
        }
        return false;
    }

    protected override void Dispose( bool disposing ) {
        // Disposes the designer component container, if one was created, before the base control.
        if( disposing && components != null ) {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent () {
        // The bar is docked to the top at 45 pixels high and the transition panel fills the rest.
        this.m_BreadcrumbBar = new BreadcrumbBar();
        this.m_TransitionPanel = new TransitionPanel();
        this.m_NoAssembliesMessagePanel = new EmptyMessagePanel();
        this.SuspendLayout();

        // 
        // The breadcrumb bar
        //
        this.m_BreadcrumbBar.Dock = System.Windows.Forms.DockStyle.Top;
        this.m_BreadcrumbBar.Location = new System.Drawing.Point(0, 0);
        this.m_BreadcrumbBar.Name = "m_BreadcrumbBar";
        this.m_BreadcrumbBar.Size = new System.Drawing.Size(606, 45);
        this.m_BreadcrumbBar.TabIndex = 0;

        // 
        // The transition panel
        //
        this.m_TransitionPanel.BackColor = System.Drawing.SystemColors.Window;
        this.m_TransitionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
        this.m_TransitionPanel.Location = new System.Drawing.Point(0, 45);
        this.m_TransitionPanel.Name = "m_TransitionPanel";
        this.m_TransitionPanel.Size = new System.Drawing.Size(606, 475);
        this.m_TransitionPanel.TabIndex = 1;

        // 
        // Explorer
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        // The fill panel is added before the top-docked bar; WinForms then lays out the bar first
        // and the panel takes the space below it.
        this.Controls.Add(this.m_TransitionPanel);
        this.Controls.Add(this.m_BreadcrumbBar);
        this.Name = "Explorer";
        this.Size = new System.Drawing.Size(606, 520);
        this.ResumeLayout(false);
    }
    #endregion
}
