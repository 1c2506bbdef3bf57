/*
 * Main window of the assembly exception analyser: it owns one analysis session at a time, connects
 * that session to the explorer, search bar, search results panel and assembly locator, and tears
 * all of them down again when the session is replaced. Session and locator events arrive on worker
 * or timer threads, and each handler re-posts itself to the UI thread with BeginInvoke before it
 * touches controls. A shared counter of busy operations drives the status caption and the marquee
 * progress bar. Startup runs in order: constructor, first session, OnLoad, licence check, then
 * reloading the recently used assemblies.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using log4net;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.UI.Help;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Licensing.Client;
using ZalriLio.Util;
using Timer = System.Timers.Timer;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// Specifies the main form of the Exception Hunter tool.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Used only by RefreshAnalysis, which logs fatal errors here before rethrowing them.
		/// </summary>
		private static readonly ILog log = LogService.GetLogger(typeof (MainForm));

		/// <summary>
		/// Filled on first read of the Licence property and reused after that.
		/// </summary>
		private Licence licence;
		/// <summary>
		/// Set on the first CheckLicence call, so the trial dialog is shown at most once for the
		/// form's lifetime.
		/// </summary>
		private bool checkedLicence;
		
		/// <summary>
		/// Replaced by CreateNewSession and set to null in OnClosing; handlers on other threads
		/// copy it to a local before use so that a swap during the call cannot break them.
		/// </summary>
		private IExceptionHunterSession m_Session;
		/// <summary>
		/// These handler delegates are created once in the constructor, so that CreateNewSession
		/// removes from the old session the same instances it added.
		/// </summary>
		private readonly EventHandler<EventArgs> m_AddSessionAssembliesStartedHandler;
		private readonly EventHandler<EventArgs> m_AddSessionAssembliesFinishedHandler;
		private readonly EventHandler<IndexedPortableExecutableEventArgs> m_AssembliesAddedHandler;
		private readonly EventHandler<IndexedPortableExecutableEventArgs> m_AssembliesRemovedHandler;
		private readonly EventHandler<EventArgs> m_MethodAnalysisStartedHandler;
		private readonly EventHandler<EventArgs> m_MethodAnalysisStoppedHandler;
		/// <summary>
		/// A System.Timers.Timer, so Elapsed runs on a thread-pool thread and its handler has to
		/// marshal to the UI thread; it runs only between AnalysisStarted and AnalysisStopped.
		/// </summary>
		private Timer m_AnalysisStatusUpdater;
		/// <summary>
		/// Framework version the current session was told to load; OptionsMenuItem_ItemClick
		/// compares the options against it to decide whether a new session is needed.
		/// </summary>
		private NetFrameworkVersion m_FrameworkVersion;
		/// <summary>
		/// Created by the first CreateNewSession and added to components, so it outlives later
		/// sessions and is disposed with the form.
		/// </summary>
		private AnalysisOptionsComponent m_Options;
		/// <summary>
		/// A new locator is built for each session, and the old one is disposed with its handlers
		/// removed.
		/// </summary>
		private AssemblyLocator m_AssemblyLocator;
		/// <summary>
		/// One message target shared by every session; the analysis messages window reads from it.
		/// </summary>
		private readonly AnalysisMessageTarget m_Log;
		private readonly NavigationHistory m_NavigationHistory = new NavigationHistory();
		/// <summary>
		/// Loaded in OnLoad, extended when files are added, trimmed when assemblies are removed,
		/// and emptied when the framework version changes.
		/// </summary>
		private readonly UserAssemblyList m_RecentAssemblies = new UserAssemblyList();
		private readonly EventHandler m_DependentAssemblySearchStartedHandler;
		private readonly EventHandler m_DependentAssemblySearchFinishedHandler;
		private readonly EventHandler m_DependentAssembliesLocatedHandler;
		/// <summary>
		/// Starts true so that the ShowSearchView(false) call in OnLoad sees a change and really
		/// hides the panel.
		/// </summary>
		private bool m_SearchViewVisible = true;
		/// <summary>
		/// Number of status messages set and not yet cleared; the progress bar is shown while it is
		/// above zero. Example: analysis starts (1), a dependency search starts (2), analysis stops
		/// (1, bar stays, caption stays "Locating dependent assemblies..."), the search ends (0,
		/// bar hidden, caption "OK").
		/// </summary>
		private int m_StatusWorkers;
		/// <summary>
		/// Starts of searches not yet answered by a finish; only the first start adds a status
		/// message, so any number of overlapping searches counts as one status worker.
		/// </summary>
		private int m_SearchCount;

		public MainForm()
		{
			InitializeComponent();

			//Required to prevent Sometimes-deadlock in .Invoke() due to handle being created in another thread (worker analysing method)
			CreateHandle();

			// The locator handlers are stored in fields for the same reason as the session
			// handlers: every new locator gets them, and the old one has them removed.
			m_DependentAssemblySearchStartedHandler = dependentAssemblySearchStarted;
			m_DependentAssemblySearchFinishedHandler = DependentAssemblySearchFinished;
			m_DependentAssembliesLocatedHandler = RefreshAnalysisOnFrameworkAssembliesChanged;

			// When a search completes, the results panel is shown and filled from the search
			// control.
			m_SearchBar.GetSearchControl().AddSearchCompleteHandler(searchControl_SearchComplete);
			m_SearchResultsPanel.GetResultsList().AddItemSelectedHandler(new ExplorerSelectionHandler(SearchResultsList_ItemSelected));
			m_SearchResultsPanel.GetResultsList().AddSearchStartedHandler(SearchResultsList_SearchStarted);
			m_SearchResultsPanel.GetResultsList().AddSearchFinishedHandler(SearchResultsList_SearchFinished);
			// The progress bar stays hidden until the first SetStatusMessage.
			m_ProgressBar.Enabled = false;
			m_ProgressBar.Visible = false;

			m_AddSessionAssembliesStartedHandler = SessionAssembliesStarted;
			m_AddSessionAssembliesFinishedHandler = SessionAssembliesFinished;
			m_MethodAnalysisStartedHandler = AnalysisStarted;
			m_MethodAnalysisStoppedHandler = AnalysisStopped;
			m_AssembliesAddedHandler = AssembliesAdded;
			m_AssembliesRemovedHandler = AssembliesRemoved;

			m_Log = new AnalysisMessageTarget();

			// Fires every 250 ms and repeats; the constructor leaves it disabled, and
			// AnalysisStarted enables it.
			m_AnalysisStatusUpdater = new Timer();
			m_AnalysisStatusUpdater.Enabled = false;
			m_AnalysisStatusUpdater.AutoReset = true;
			m_AnalysisStatusUpdater.Interval = 250;
			m_AnalysisStatusUpdater.Elapsed += AnalysisStatusUpdater_Elapsed;
			// Each time the method view finishes an analysis, the session's assemblies are
			// refreshed through RefreshAnalysis.
			m_Explorer.GetMethodView().AddAnalysisFinished(RefreshAnalysisOnAnalysisOptionsChanged);

			//Create a new session
			CreateNewSession(NetFrameworkVersion.UseOptions);
		}

		private void SearchResultsList_SearchStarted(object sender, EventArgs e)
		{
			// Events can come from worker threads; BeginInvoke posts the same call to the UI
			// thread without blocking the caller, so the counter is only changed on that thread.
			if (InvokeRequired)
			{
				MethodInvoker m = delegate { SearchResultsList_SearchStarted(sender, e); };
				BeginInvoke(m);
				return;
			}
				// Only the first of overlapping starts shows "Searching..." and takes one
				// status-worker slot.
				if (m_SearchCount == 0) SetStatusMessage("Searching...");
				m_SearchCount++;
		}
		
		private void SearchResultsList_SearchFinished(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				MethodInvoker m = delegate { SearchResultsList_SearchFinished(sender, e); };
				BeginInvoke(m);
				return;
			}
			// Any finish, even while other searches are still counted, clears the status once and
			// resets the count; later finishes then see zero and do nothing.
			if (m_SearchCount > 0)
			{
				m_SearchCount = 0;
				ClearStatusMessage();
			}
		}

		/// <summary>
		/// Called only from SetStatusMessage and ClearStatusMessage after they have reached the UI
		/// thread.
		/// </summary>
		private void SetVisiblePropertyInvoked(bool value)
		{
			m_ProgressBar.Visible = value;
			m_ProgressBar.Enabled = value;
		}

		/// <summary>
		/// Each call takes one slot in m_StatusWorkers and must be matched by one
		/// ClearStatusMessage; the newest message replaces the caption.
		/// </summary>
		private void SetStatusMessage(string message)
		{
			if (InvokeRequired)
			{
				MethodInvoker m = delegate { SetStatusMessage(message); };
				BeginInvoke(m);
				return;
			}
			
				m_StatusWorkers++;
				if (m_StatusWorkers > 0)
				{
				    if (!m_ProgressBar.Visible)
				    {
				        SetVisiblePropertyInvoked(true);
				    }
					m_StatusMessage.Caption = message;
				}
			
		}

		/// <summary>
		/// Gives back one slot; when the count reaches zero or below, the bar is hidden and the
		/// caption returns to "OK".
		/// </summary>
		private void ClearStatusMessage()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new MethodInvoker(ClearStatusMessage));
				return;
			}
			
				m_StatusWorkers--;
				if (m_StatusWorkers <= 0)
				{
					if (m_ProgressBar.Visible)
					{
						SetVisiblePropertyInvoked(false);
					}
					m_StatusMessage.Caption = @"OK";					
				}
			
		}
		/// <summary>
		/// Shows the selected search result in the explorer, taking the first match of method,
		/// class, namespace or assembly in that order; null and any other object are ignored.
		/// </summary>
		private void SearchResultsList_ItemSelected(object sender, ExplorerItemEventArgs e)
		{
			object o = e.GetItem();
			if (o == null) return;

			if (o is IClassMethod)
			{
				m_Explorer.ShowEngineClassMethodAsync(o as IClassMethod);
				return;
			}

			if (o is IClass)
			{
				m_Explorer.ShowEngineClassAsync(o as IClass);

				return;
			}

			if (o is ZalriLio.Exceptions.Engine.INamespace)
			{
				m_Explorer.ShowEngineNamespaceAsync(o as ZalriLio.Exceptions.Engine.INamespace);
				return;
			}

			if(o is IAssembly)
			{
				m_Explorer.ShowEngineAssemblyAsync(o as IAssembly);
			}
		}

		/// <summary>
		/// Handles the Form's Load event.
		/// </summary>
		/// <param name="e">Event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			// Sets up in this order: restore the saved window size and position, hide the search
			// view, load the recent list, close the splash screen, check the licence, then reload
			// assemblies.
			base.OnLoad(e);
			UIManager.RestoreSizeLocation(this);

			ShowSearchView(false);
			
			m_RecentAssemblies.Load();
			
			// Close the splash screen, if there is one.
			ApplicationController splashForm = Program.MainForm;
			// Program.MainForm holds the splash controller until this point; hiding it, disposing
			// it and setting it to null makes sure it closes only once.
			if (splashForm != null)
			{
				splashForm.Hide();
				splashForm.Dispose();
				Program.MainForm = null;
			}
			
			// If the licence check is refused, the form closes before any assembly is loaded.
			if (!CheckLicence())
			{
				Close();
				return;
			}
			
			// Load recently used assemblies.
			AddSessionAssembliesAndReferences(m_RecentAssemblies.ToArray(), false);
		}

		/// <summary>
		/// Example caption: query "Parse" gives "Search Results For 'Parse'"; a null or empty query
		/// gives "Search Results".
		/// </summary>
		private void searchControl_SearchComplete(object sender, EventArgs e)
		{
			ShowSearchView(true);
			string query = m_SearchBar.GetSearchControl().GetQuery();
			m_SearchResultsPanel.GetHeader().SetCaption(query == null || query.Length == 0 ? "Search Results" : string.Format("Search Results For '{0}'", query));
			m_SearchResultsPanel.GetResultsList().ShowResults(m_SearchBar.GetSearchControl());

			// The Search Results menu item starts disabled and is enabled after the first search,
			// so the panel can be reopened once it has been closed.
			if (!m_SearchResultsMenuItem.Enabled) m_SearchResultsMenuItem.Enabled = true;
		}

		/// <summary>
		/// Creates a session. If there was a previous session then we invalidate it.
		/// </summary>
		private void CreateNewSession(NetFrameworkVersion frameworkVersion)
		{
			//Clear navigation history
			m_NavigationHistory.Clear();

			// The history was just cleared, so this disables both Back and Forward.
			UpdateNavButtons();
			// Takes down the old session: UI controls first, then the locator's handlers and the
			// locator, then the log target, the session events and finally the session itself, so
			// that no handler still points at a disposed session.
			if (m_Session != null)
			{
				// Disconnect the UI control from the session
				m_SearchResultsPanel.GetResultsList().SetSession((IExceptionHunterSession) null);

				m_AssemblyLocator.RemoveSearchStartedHandler(m_DependentAssemblySearchStartedHandler);
				m_AssemblyLocator.RemoveSearchFinishedHandler(m_DependentAssemblySearchFinishedHandler);
				m_AssemblyLocator.RemoveAssembliesLocatedHandler(m_DependentAssembliesLocatedHandler);
				m_AssemblyLocator.Dispose();
				if (m_Log != null)
				{
					// Disconnect log
					m_Session.EngineSession.MessageTarget = null;
				}
				m_Session.AddSessionAssembliesStarted -= m_AddSessionAssembliesStartedHandler;
				m_Session.AddSessionAssembliesFinished -= m_AddSessionAssembliesFinishedHandler;
				m_Session.MethodAnalysisStarted -= m_MethodAnalysisStartedHandler;
				m_Session.MethodAnalysisStopped -= m_MethodAnalysisStoppedHandler;

				m_Session.Assemblies.AssembliesAdded -= m_AssembliesAddedHandler;
				m_Session.Assemblies.AssembliesRemoved -= m_AssembliesRemovedHandler;

				m_Session.Dispose();
			}
			while (m_StatusWorkers > 0) ClearStatusMessage();

			// Every new session searches the GAC when it resolves references.
			m_Session = ExceptionHunterSessionFactory.CreateSession();
			m_Session.EngineSession.SearchGac = true;
			if (m_Log != null)
			{
				// Hook up log to the new session
				m_Session.EngineSession.MessageTarget = m_Log;
			}

			// Only built for the first session; later sessions reuse the same options component.
			if (m_Options == null)
			{
				m_Options = AnalysisOptionsDialog.CreateComponent(m_Session.EngineSession);
				components.Add(m_Options);
			}

			// UseOptions means "take the version from the session's analysis options", as the
			// constructor asks for.
			if (frameworkVersion == NetFrameworkVersion.UseOptions)
			{
				frameworkVersion = m_Session.EngineSession.AnalysisOptions.FrameworkVersion;
			}
			
			// Makes Remove All Assemblies and the search control match the assembly count of the
			// new session.
			UpdateAssemblyActions();

			// Load framework
			IAsyncTask loadFrameworkAssemblies = m_Session.EngineSession.LoadFrameworkTask(frameworkVersion);
			// Framework assemblies are loaded by a task queued on the session, not on the UI
			// thread.
			m_Session.EngineSession.QueueTask(loadFrameworkAssemblies);

			// Stores the resolved version, never UseOptions, so that the comparison in
			// OptionsMenuItem_ItemClick works.
			m_FrameworkVersion = frameworkVersion;

			// Hook up components to new session
			m_SearchBar.GetSearchControl().SetSession(m_Session);
			m_SearchResultsPanel.GetResultsList().SetSession(m_Session);
			m_Explorer.SetSession(m_Session);
			// The locator gets the images for unresolved and loaded assemblies from this
			// assembly's embedded resources, by manifest resource name.
			m_AssemblyLocator = new AssemblyLocator(m_Session.EngineSession);
			ResourceImageCache images = ResourceImageCache.ForAssembly(Assembly.GetAssembly(typeof (MainForm)));
			m_AssemblyLocator.SetUnresolvedImage(images.GetImage("ZalriLio.ExceptionHunter.UI.Explorer.unresolved_16.png"));
			m_AssemblyLocator.SetLoadedImage(images.GetImage("ZalriLio.ExceptionHunter.UI.Explorer.ok_loaded_16.png"));
			m_AssemblyLocator.AddSearchStartedHandler(m_DependentAssemblySearchStartedHandler);
			m_AssemblyLocator.AddSearchFinishedHandler(m_DependentAssemblySearchFinishedHandler);
			m_AssemblyLocator.AddAssembliesLocatedHandler(m_DependentAssembliesLocatedHandler);

			// The explorer opens on the locator node of the new session.
			m_Explorer.SetSelectedNode(m_AssemblyLocator);
			// Hook up views to new session
			m_Session.EngineSession.AnalysisOptions.AllowMissingDependencies = true;
			// Along with AllowMissingDependencies above, these options let analysis go on past
			// unresolved references and errors in single methods.
			m_Session.EngineSession.AnalysisOptions.MethodErrorsAreNonFatal = true;
			m_Session.AddSessionAssembliesStarted += m_AddSessionAssembliesStartedHandler;
			m_Session.AddSessionAssembliesFinished += m_AddSessionAssembliesFinishedHandler;
			m_Session.MethodAnalysisStarted += m_MethodAnalysisStartedHandler;
			m_Session.MethodAnalysisStopped += m_MethodAnalysisStoppedHandler;

			m_Session.Assemblies.AssembliesAdded += m_AssembliesAddedHandler;
			m_Session.Assemblies.AssembliesRemoved += m_AssembliesRemovedHandler;

			// No history entry yet, so the title shows only the application name.
			UpdateMainFormTitle(null);
		}
		/// <summary>
		/// Timer tick: while the progress bar is visible, shows the object the session is analysing
		/// right now, for example "Analyzing SomeType.Method..."; a null object gives "Analyzing
		/// unknown method...".
		/// </summary>
		private void AnalysisStatusUpdater_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new System.Timers.ElapsedEventHandler(this.AnalysisStatusUpdater_Elapsed), new[] { sender, e });
				return;
			}
			// A hidden progress bar means nothing is busy, so the caption is left as it is.
			if (!m_ProgressBar.Visible)
			{
				return;
			}

			IExceptionHunterSession session = m_Session;
			if (session == null)
			{
				return;
			}
			
			// The session can be disposed between the null check and the property read; in that
			// case the tick is skipped.
			try
			{
				object method = session.CurrentAnalysisObject;
				m_StatusMessage.Caption = method == null ? "Analyzing unknown method..." : string.Format("Analyzing {0}...", method);
			}
			catch (ObjectDisposedException) { }
		}
		
		/// <summary>
		/// Takes one status slot; AnalysisStopped gives it back and turns the timer off again.
		/// </summary>
		private void AnalysisStarted(object sender, System.EventArgs e)
        {
            SetStatusMessage("Analysing method...");
			if (m_AnalysisStatusUpdater != null)
			{
                m_AnalysisStatusUpdater.Enabled = true;
			}
		}
        private void AnalysisStopped(object sender, System.EventArgs e)
        {
            if (m_AnalysisStatusUpdater != null)
            {
                m_AnalysisStatusUpdater.Enabled = false;
            }
			ClearStatusMessage();
        }

		/// <summary>
		/// Added and finished assembly batches are also paired through the status counter.
		/// </summary>
		private void SessionAssembliesStarted(object sender, EventArgs e)
		{
			SetStatusMessage("Processing assemblies and their dependents...");
		}
		private void SessionAssembliesFinished(object sender, EventArgs e)
		{
			ClearStatusMessage();
		}

		/// <summary>
		/// False when there is no session or no assembly collection, as well as when the collection
		/// is empty.
		/// </summary>
		private bool ExistAssemblies
		{
			get
			{
				IExceptionHunterSession session = m_Session;
				if (session != null)
				{
					ISessionAssemblies assemblies = session.Assemblies;
					if (assemblies != null)
					{
						return assemblies.Count > 0;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Remove All Assemblies and the search control can only be used while the session holds at
		/// least one assembly.
		/// </summary>
		private void UpdateAssemblyActions()
		{
			bool enable = ExistAssemblies;
			
			m_RemoveAllAssembliesMenuItem.Enabled = enable;
			m_SearchBar.GetSearchControl().Enabled = enable;
		}
		private void AssembliesAdded(object sender, IndexedPortableExecutableEventArgs e)
		{
			if (InvokeRequired)
			{
				MethodInvoker m = delegate { AssembliesAdded(sender, e); };
				BeginInvoke(m);
				return;
			}
			UpdateAssemblyActions();
		}
		
		/// <summary>
		/// Each removed assembly is taken out of the recent list by file location (a null location
		/// is skipped) and out of the navigation history; then results and actions are refreshed
		/// and, if nothing is left, the title is reset.
		/// </summary>
		private void AssembliesRemoved(object sender, IndexedPortableExecutableEventArgs e)
		{
			if (InvokeRequired)
			{
				MethodInvoker m = delegate { AssembliesRemoved(sender, e); };
				BeginInvoke(m);
				return;
			}

            foreach (IPortableExecutable assembly in e.Assemblies)
            {
                string location = assembly.Location;
                if (location != null)
                {
                    m_RecentAssemblies.Remove(location);
                }
                m_NavigationHistory.RemoveExecutable(assembly);
            }

            m_SearchResultsPanel.GetResultsList().RefreshResults();
            UpdateAssemblyActions();
            if (!ExistAssemblies)
            {
                UpdateMainFormTitle(null);
            }
		}

		/// <summary>
		/// Update all assemblies in the session
		/// </summary>
        private void RefreshAnalysis()
		{
			// Runs in two passes: called on the UI thread, it queues itself on the session's
			// worker threads; there InvokeRequired is true, and the refresh itself runs off the UI
			// thread.
			if (!InvokeRequired)
			{
				IExceptionHunterSession session = m_Session;
				if(session !=null)
					session.WorkerThreads.BeginInvoke(new MethodInvoker(RefreshAnalysis));
			}
			else
			{
				try
				{
					IExceptionHunterSession session = m_Session;
					if(session != null)
					{
						// Brings the session's assembly list up to date from the engine, then
						// reloads the assembly the explorer has selected so the view shows the new
						// results.
						session.UpdateAssembliesFromEngine();
						
						IPortableExecutable assembly = m_Explorer.GetSelectedAssembly();
						if (assembly != null)
						{
							m_Explorer.LoadAssembly(assembly, false);
						}
					}
				}
				
				catch(Exception e)
				{
					// Logged before rethrowing so the failure is recorded even if the worker
					// thread's handler loses it.
					if (log.IsFatalEnabled)
					{
						log.Fatal(e.Message, e);
					}
					throw;
				}
			}
		}
		private void RefreshAnalysisOnAnalysisOptionsChanged(object sender, EventArgs e)
		{
            RefreshAnalysis();
		}

		private void RefreshAnalysisOnFrameworkAssembliesChanged(object sender, EventArgs e)
		{
            RefreshAnalysis();
		}
		
		/// <summary>
		/// Handles the end of a dependent assembly search by the assembly locator.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DependentAssemblySearchFinished(object sender, EventArgs e)
		{
			// After ending the status message, this counts the unresolved assemblies one by one;
			// the Locate menu item is enabled only when at least one is left.
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(DependentAssemblySearchFinished), new[] {sender, e});
				return;
			}
			ClearStatusMessage();

			int count = 0;
			if (m_AssemblyLocator != null)
			{
				foreach (string s in m_AssemblyLocator.GetUnresolvedAssemblies())
				{
					++count;
				}
			}
			m_LocateAssembliesMenuItem.Enabled = count > 0;
		}

		/// <summary>
		/// Locate is disabled while a search runs and enabled again by
		/// DependentAssemblySearchFinished.
		/// </summary>
		private void dependentAssemblySearchStarted(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler(dependentAssemblySearchStarted), new[] {sender, e});
				return;
			}
			SetStatusMessage("Locating dependent assemblies...");

			m_LocateAssembliesMenuItem.Enabled = false;
		}
		
		/// <summary>
		/// Lets the user locate dependent assemblies that could not be resolved, and refreshes
		/// the analysis when any were located.
		/// </summary>
		/// <param name="force">Locate assemblies even when none are known to be unresolved.</param>
		private void LocateDependentAssemblies(bool force)
		{
			// force skips the unresolved-assembly check; both callers pass true. The analysis is
			// refreshed only when LocateAssemblies reports that it found something.
			if (m_AssemblyLocator != null)
			{
				if (m_AssemblyLocator.HasUnresolvedAssemblies() || force)
				{
					if (m_AssemblyLocator.LocateAssemblies(this))
					{
						RefreshAnalysis();
					}
				}
			}
		}
		
		private void LocateDependentAssembliesHandler(object sender, AssemblyEventArgs e)
		{
			LocateDependentAssemblies(true);
		}
		
		private void m_LocateAssembliesMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			LocateDependentAssemblies(true);
		}
		
		private bool ShowSearchView()
		{
			return m_SearchViewVisible;
		}

		/// <summary>
		/// Does nothing when the value is unchanged; otherwise it shows or hides the panel and its
		/// splitter together and repaints.
		/// </summary>
		private void ShowSearchView(bool value)
		{
			if (value != m_SearchViewVisible)
			{
				m_SearchResultsPanel.Visible = value;
				m_SearchResultsSplitter.Visible = value;
				m_SearchViewVisible = value;
				Invalidate();
			}
		}
		
		private void ShowHelpContents()
		{
			ControlHelp.ShowHelp(this);
		}
		
		private void m_HelpContentsButton_Click(object sender, ItemClickEventArgs e)
		{
			ShowHelpContents();
		}

		private void m_HelpContentsMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			ShowHelpContents();
		}

		private static void ShowSupportForum()
		{
			WebLinks.OpenForum();
		}

		private void m_SupportForumMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			ShowSupportForum();
		}

		private static void CheckForUpdates()
		{
			UpdateChecker.CheckForUpdates();
		}

		private void m_CheckForUpdatesMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			CheckForUpdates();
		}

		private void ShowEnterSerialNumberDialog()
		{
			Licence.DisplayUI();
		}

		private void m_EnterSerialNumberMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			ShowEnterSerialNumberDialog();
		}

		private void ShowAboutDialog()
		{
			using (LicenceDialog goDialog = new LicenceDialog(Licence))
			{
				goDialog.ShowDialog(this);
			}
		}

		private void m_AboutMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			ShowAboutDialog();
		}
		#region DLL Loaders

		/// <summary>
		/// Uses the folder saved under "Add Assemblies", or the user's Personal (My Documents)
		/// folder if none has been saved.
		/// </summary>
		private string GetInitialSearchDir()
		{
			return FolderPathSettings.GetInstance().GetFolderPath("Add Assemblies", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
		}

		/// <summary>
		/// Builds a new multi-select dialog for .dll and .exe files on each read; the caller must
		/// dispose it, as OpenAssemblies does.
		/// </summary>
		private OpenFileDialog AddAssemblyDialog
		{
			get
			{
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.AddExtension = true;
				ofd.CheckFileExists = true;
				ofd.CheckPathExists = true;
				ofd.DefaultExt = "dll";
				ofd.Filter = "DLLs (*.dll) and executables (*.exe)|*.dll;*.exe";
				ofd.InitialDirectory = GetInitialSearchDir();
				ofd.Multiselect = true;
				ofd.ShowHelp = true;
				ofd.Title = MainFormMessages.AddAssembliesDialogTitle;
				return ofd;
			}
		}
		/// <summary>
		/// Does nothing for a null or empty list or when there is no session. Otherwise it may
		/// remember the folder, shows loading, records the files as recent and queues the add on a
		/// worker thread.
		/// </summary>
		private void AddSessionAssembliesAndReferences(string[] files, bool useAsSearchDefault)
		{
			if (files!= null && files.Length > 0 && m_Session != null)
			{
				//Prepare to add files: we have choose files, move them into the initial search path
				if ( useAsSearchDefault )
				{
					try
					{
						// The first entry is stored if it is a directory, otherwise its parent;
						// e.g. "C:\libs\a.dll" gives "C:\libs". Bad paths are ignored and leave
						// the saved folder as it was.
						string sPath = files[0];
						if (!Directory.Exists(sPath)) sPath = Path.GetDirectoryName(sPath);
						FolderPathSettings.GetInstance().SetFolderPath("Add Assemblies", sPath);
					}
					catch (ArgumentException) {}
					catch(PathTooLongException){}
				}
				m_Explorer.ShowLoading("Loading assemblies...");
				m_RecentAssemblies.AddRange(files);
				m_Session.WorkerThreads.BeginInvoke(new MethodInvoker(delegate { AsyncAddAssemblies(files); }));
			}
		}
		/// <summary>
		/// Runs on a session worker thread. When the add returns 0, the explorer view is refreshed;
		/// in every case the results list is refreshed afterwards on the UI thread.
		/// </summary>
		private void AsyncAddAssemblies(string[] files)
		{
			// Add the assemblies, and any references, to the session
			if (m_Session.AddSessionAssembliesAndReferences(files) == 0)
			{
				m_Explorer.RefreshView();
			}
			BeginInvoke(new MethodInvoker(AfterAsyncAddAssemblies));
		}
		private void AfterAsyncAddAssemblies()
		{
			m_SearchResultsPanel.GetResultsList().RefreshResults();
		}

		private void OpenAssemblies()
		{
			using (OpenFileDialog ofd = AddAssemblyDialog)
			{
				DialogResult dr = ofd.ShowDialog(this);
				if (dr == DialogResult.OK)
				{
					// true here makes the chosen folder the next starting directory; the startup
					// reload in OnLoad passes false.
					AddSessionAssembliesAndReferences(ofd.FileNames, true);
				}
			}
		}
		
		private void addAssemblies_Click(object sender, ItemClickEventArgs e)
		{
			OpenAssemblies();
		}
		
		/// <summary>
		/// Click handler of the toolbar's Add Assembly button.
		/// </summary>
		private void barButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
		{
			OpenAssemblies();
		}
		#endregion

		/// <summary>
		/// Disposes the status timer first, then the components container, which holds the options
		/// component and the bar manager. An InvalidOperationException from the base Form dispose
		/// is ignored.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					try
					{
						if (m_AnalysisStatusUpdater != null)
						{
							m_AnalysisStatusUpdater.Dispose();
							m_AnalysisStatusUpdater = null;
						}
					}
					finally
					{
						if (components != null)
						{
							components.Dispose();
						}
					}
				}
			}
			finally
			{
				try
				{
					base.Dispose(disposing);
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		/// <summary>
		/// The session is disposed only if no handler cancelled the close; setting the field to
		/// null in finally lets the other handlers see that there is no session any more.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (!e.Cancel && m_Session != null)
			{
				try
				{
					m_Session.Dispose();
				}
				finally
				{
					m_Session = null;
				}
			}
		}

		/// <summary>
		/// After the options dialog, a new framework version means a new session: recent assemblies
		/// are dropped, the search view is hidden, and the dialog's options are applied to the new
		/// session. If the version is the same, the existing engine state is only reset.
		/// </summary>
		private void OptionsMenuItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (m_Options == null || m_Session == null) return;

			AnalysisOptionsDialog.ShowOptions(m_Options, m_Session.EngineSession, this);
			if(m_Session.EngineSession.AnalysisOptions.FrameworkVersion != m_FrameworkVersion)
			{
				// Framework version changed. Create a new session.
				m_RecentAssemblies.Clear();
				
				if (ShowSearchView())
				{
					ShowSearchView(false);
				}
				
				CreateNewSession(m_Session.EngineSession.AnalysisOptions.FrameworkVersion);

				// The new session takes the options chosen in the dialog.
				m_Options.ApplyTo(m_Session.EngineSession.AnalysisOptions);
			}
			else
			{
				m_Session.EngineSession.ResetState();
			}
		}

		/// <summary>
		/// Loaded the first time it is read and cached in the licence field.
		/// </summary>
		public Licence Licence
		{
			get
			{
				if (licence == null)
				{
					licence = Licence.GetLicence(19, "Exception Hunter", 1, 0, "Blob2");
				}
				return licence;
			}
		}
		
		#region Licensing
		public bool CheckedLicence
		{
			get { return checkedLicence; }
			set { checkedLicence = value; }
		}
		/// <summary>
		/// Returns false only if the licence is not activated and the user cancels the trial dialog
		/// on the first call; every later call returns true without checking.
		/// </summary>
		public bool CheckLicence()
		{
			bool result = true;
			if (!CheckedLicence)
			{
				CheckedLicence = true;
				if (!Licence.Activated)
				{
					using (TrialDialog trialExpired = new TrialDialog())
					{
						trialExpired.HelpRequested += TrialExpired_HelpRequested;
						trialExpired.SetLicence(Licence);
						trialExpired.SetBuyNowUrl("http://www.toolvendor.example/Exception_Hunter/BuyNow");
						trialExpired.SetProductUrl("http://www.toolvendor.example/products/Exception_Hunter/index.htm");
						trialExpired.SetHeaderText("Thank you for evaluating\r\nException Hunter");
						trialExpired.SetDescriptionText("Eliminate runtime crashes before they happen.");
						trialExpired.SetCaption("Exception Hunter Free Trial");

						DialogResult dialog = trialExpired.ShowDialog(this);
						if(dialog==DialogResult.Cancel)
						{
							result = false;
						}

						// The dialog's help handler is removed before the using block disposes it.
						trialExpired.HelpRequested -= TrialExpired_HelpRequested;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Marks the help request as handled, so only the licensing help topic opens.
		/// </summary>
		private void TrialExpired_HelpRequested(object sender, HelpEventArgs e)
		{
			ControlHelp.ShowHelp(this, HelpContextID.Licensing);
			e.Handled = true;
		}
		#endregion

		private void HideSearchResultsList_Click(object sender, EventArgs e)
		{
			ShowSearchView(false);
		}

		private void ShowSearchResultsList_Click(object sender, ItemClickEventArgs e)
		{
			ShowSearchView(true);
		}

		private void Exit_Click(object sender, ItemClickEventArgs e)
		{
			Close();
		}

		private void UpdateNavButtons()
		{
			m_BackButton.Enabled = m_NavigationHistory.CanGoBack;
			m_BackMenuItem.Enabled = m_NavigationHistory.CanGoBack;
			m_ForwardButton.Enabled = m_NavigationHistory.CanGoForward;
			m_ForwardMenuItem.Enabled = m_NavigationHistory.CanGoForward;
		}
		
		private void UpdateMainFormTitle(HistoryEntry entry)
		{
			StringBuilder title = new StringBuilder();
			object sender = entry == null ? null : entry.GetTarget();
			if (sender != null)
			{
				if (sender is IPortableExecutable)
				{
					IPortableExecutable executable = sender as IPortableExecutable;
					title.Append(executable.Name);
					if (executable.IsVersionKnown)
					{
						title.Append(' ');
						title.Append(executable.Version);
					}
					title.Append(" [");
					title.Append(executable.Status == PEStatus.Invalid ? "File" : "Assembly");
					title.Append(']');
				}
				else if (sender is ZalriLio.ExceptionHunter.Logic.INamespace)
				{
					title.Append((sender as ZalriLio.ExceptionHunter.Logic.INamespace).Name);
					title.Append(" [Namespace]");
				}
				else if (sender is ZalriLio.ExceptionHunter.Logic.IType)
				{
					ZalriLio.ExceptionHunter.Logic.IType type = sender as ZalriLio.ExceptionHunter.Logic.IType;
					title.Append(type.QualifiedName);
					title.Append(" [");
					title.Append(TypeFlagsHelper.GetDisplayString(type.Flags));
					title.Append(']');
				}
				else if (sender is ZalriLio.ExceptionHunter.Logic.IMethod)
				{
					// Get a signature "signature(ReturnType)".
					ZalriLio.ExceptionHunter.Logic.IMethod method = sender as ZalriLio.ExceptionHunter.Logic.IMethod;
					title.Append(MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(method));
					title.Append(" [");
					title.Append(MethodFlagsHelper.GetDisplayString(method.MethodFlags, method.IsStatic));
					title.Append(']');
				}
			}
			else if (ExistAssemblies)
			{
				// Display "Assemblies List" only if there is something to display.
				title.Append("Assemblies List");
			}
			if (title.Length > 0)
			{
				title.Append(" - ");
			}
			title.Append("Exception Hunter 1.0");
			Text = title.ToString();
		}

		/// <summary>
		/// Every explorer navigation is recorded as a visit, which updates the Back/Forward state
		/// and the title.
		/// </summary>
		private void Explorer_Navigated(object sender, HistoryEntry e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<HistoryEntry>(Explorer_Navigated), new object[] {sender, e});
				return;
			}
			m_NavigationHistory.Visit(e);
			UpdateNavButtons();
			UpdateMainFormTitle(e);
		}

		/// <summary>
		/// If the explorer cannot show the entry it got from going back, the whole history is
		/// cleared, so Back and Forward both turn off.
		/// </summary>
		private void PreviousAssembly_Click()
		{
			if (!m_Explorer.HandleNavigation(m_NavigationHistory.GoBack()))
			{
				m_NavigationHistory.Clear();
			}
			UpdateNavButtons();
		}

		private void NextAssembly_Click()
		{
			if (!m_Explorer.HandleNavigation(m_NavigationHistory.GoForward()))
			{
				m_NavigationHistory.Clear();
			}
			UpdateNavButtons();
		}
		
		/// <summary>
		/// Wired to the toolbar Back button; barButtonItem2_ItemClick does the same for the View
		/// menu's Back item.
		/// </summary>
		private void MoveToPreviousAssemblyClilck(object sender, ItemClickEventArgs e)
		{
			PreviousAssembly_Click();
		}

		/// <summary>
		/// Wired to the toolbar Forward button; barButtonItem3_ItemClick does the same for the View
		/// menu's Forward item.
		/// </summary>
		private void MoveForwardAssemblyClick(object sender, ItemClickEventArgs e)
		{
			NextAssembly_Click();
		}

		private void barButtonItem2_ItemClick(object sender, ItemClickEventArgs e)
		{
			PreviousAssembly_Click();
		}

		private void barButtonItem3_ItemClick(object sender, ItemClickEventArgs e)
		{
			NextAssembly_Click();
		}

		/// <summary>
		/// Opens a new non-modal messages window over the shared message target each time it is
		/// used.
		/// </summary>
		private void LogView_Click(object sender, ItemClickEventArgs e)
		{
			AnalysisMessagesForm messagesForm = new AnalysisMessagesForm();
			messagesForm.SetMessages(m_Log);
			UIManager.RestoreSizeLocation(messagesForm);
			messagesForm.Show(this);
		}

		/// <summary>
		/// Clears the session's assembly list; any AssembliesRemoved event this raises goes through
		/// AssembliesRemoved, which updates recents, history and the title.
		/// </summary>
		private void RemoveAllAssembliesMenuItem_Click(object sender, ItemClickEventArgs e)
		{
			if (m_Session != null)
			{
				m_Session.Assemblies.Clear();
			}
		}

		/// <summary>
		/// Saves the window size and position on each close, to match RestoreSizeLocation in
		/// OnLoad.
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			UIManager.SaveSizeLocation(this, true);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the menus, toolbar, status bar and docked controls, and wires their click
		/// handlers to the methods above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.m_BarManager = new DevExpress.XtraBars.BarManager(this.components);
			this.m_MainToolbar = new DevExpress.XtraBars.Bar();
			this.m_AddAssemblyButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.m_BackButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.m_ForwardButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.m_HelpContentsButton = new DevExpress.XtraBars.BarLargeButtonItem();
			this.m_MainMenu = new DevExpress.XtraBars.Bar();
			this.m_FileMenu = new DevExpress.XtraBars.BarSubItem();
			this.m_AddAssemblyMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_RemoveAllAssembliesMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_LocateAssembliesMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_ExitMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_ViewMenu = new DevExpress.XtraBars.BarSubItem();
			this.m_BackMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_ForwardMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_SearchResultsMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_AnalysisMessagesMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_ToolsMenu = new DevExpress.XtraBars.BarSubItem();
			this.m_OptionsMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_HelpMenu = new DevExpress.XtraBars.BarSubItem();
			this.m_HelpContentsMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_SupportForumMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_CheckForUpdatesMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_EnterSerialNumberMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_AboutMenuItem = new DevExpress.XtraBars.BarButtonItem();
			this.m_StatusBar = new DevExpress.XtraBars.Bar();
			this.m_StatusMessage = new DevExpress.XtraBars.BarStaticItem();
			this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
			this.m_Explorer = new ExplorerControl();
			this.m_SearchBar = new SearchBar();
			this.m_SearchResultsPanel = new SearchResultsPanel();
			this.m_SearchResultsSplitter = new DevExpress.XtraEditors.SplitterControl();
			this.m_BarAndDockingController = new DevExpress.XtraBars.DefaultBarAndDockingController(this.components);
			this.m_ProgressBar = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.m_BarManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_BarAndDockingController.Controller)).BeginInit();
			this.SuspendLayout();
			// 
			// m_BarManager
			// 
			this.m_BarManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
				this.m_MainToolbar,
				this.m_MainMenu,
				this.m_StatusBar});
			this.m_BarManager.DockControls.Add(this.barDockControlTop);
			this.m_BarManager.DockControls.Add(this.barDockControlBottom);
			this.m_BarManager.DockControls.Add(this.barDockControlLeft);
			this.m_BarManager.DockControls.Add(this.barDockControlRight);
			this.m_BarManager.Form = this;
			this.m_BarManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
				this.barButtonItem1,
				this.m_FileMenu,
				this.m_AddAssemblyMenuItem,
				this.m_LocateAssembliesMenuItem,
				this.m_ExitMenuItem,
				this.m_ViewMenu,
				this.m_BackMenuItem,
				this.m_ForwardMenuItem,
				this.m_SearchResultsMenuItem,
				this.m_ToolsMenu,
				this.m_OptionsMenuItem,
				this.m_HelpMenu,
				this.m_HelpContentsMenuItem,
				this.m_SupportForumMenuItem,
				this.m_CheckForUpdatesMenuItem,
				this.m_EnterSerialNumberMenuItem,
				this.m_AboutMenuItem,
				this.m_AddAssemblyButton,
				this.m_BackButton,
				this.m_ForwardButton,
				this.m_HelpContentsButton,
				this.m_AnalysisMessagesMenuItem,
				this.m_StatusMessage,
				this.barStaticItem1,
				this.m_RemoveAllAssembliesMenuItem});
			this.m_BarManager.MainMenu = this.m_MainMenu;
			this.m_BarManager.MaxItemId = 31;
			this.m_BarManager.StatusBar = this.m_StatusBar;
			// 
			// m_MainToolbar
			// 
			this.m_MainToolbar.BarName = "Main Toolbar";
			this.m_MainToolbar.DockCol = 0;
			this.m_MainToolbar.DockRow = 1;
			this.m_MainToolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.m_MainToolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, this.m_AddAssemblyButton, DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_BackButton, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_ForwardButton),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_HelpContentsButton)});
			this.m_MainToolbar.OptionsBar.AllowQuickCustomization = false;
			this.m_MainToolbar.OptionsBar.DrawDragBorder = false;
			this.m_MainToolbar.OptionsBar.UseWholeRow = true;
			this.m_MainToolbar.Text = "Tools";
			// 
			// m_AddAssemblyButton
			// 
			this.m_AddAssemblyButton.Caption = "Add Assembly...";
			this.m_AddAssemblyButton.CaptionAlignment = DevExpress.XtraBars.BarItemCaptionAlignment.Right;
			this.m_AddAssemblyButton.Id = 21;
			this.m_AddAssemblyButton.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("m_AddAssemblyButton.LargeGlyph")));
			this.m_AddAssemblyButton.Name = "m_AddAssemblyButton";
			this.m_AddAssemblyButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem1_ItemClick);
			// 
			// m_BackButton
			// 
			this.m_BackButton.Caption = "Back";
			this.m_BackButton.CaptionAlignment = DevExpress.XtraBars.BarItemCaptionAlignment.Right;
			this.m_BackButton.Enabled = false;
			this.m_BackButton.Id = 22;
			this.m_BackButton.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("m_BackButton.LargeGlyph")));
			this.m_BackButton.Name = "m_BackButton";
			this.m_BackButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.MoveToPreviousAssemblyClilck);
			// 
			// m_ForwardButton
			// 
			this.m_ForwardButton.Caption = "Forward";
			this.m_ForwardButton.CaptionAlignment = DevExpress.XtraBars.BarItemCaptionAlignment.Right;
			this.m_ForwardButton.Enabled = false;
			this.m_ForwardButton.Id = 23;
			this.m_ForwardButton.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("m_ForwardButton.LargeGlyph")));
			this.m_ForwardButton.Name = "m_ForwardButton";
			this.m_ForwardButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.MoveForwardAssemblyClick);
			// 
			// m_HelpContentsButton
			// 
			this.m_HelpContentsButton.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			this.m_HelpContentsButton.Caption = "Help Contents";
			this.m_HelpContentsButton.CaptionAlignment = DevExpress.XtraBars.BarItemCaptionAlignment.Right;
			this.m_HelpContentsButton.Id = 24;
			this.m_HelpContentsButton.LargeGlyph = ((System.Drawing.Image)(resources.GetObject("m_HelpContentsButton.LargeGlyph")));
			this.m_HelpContentsButton.Name = "m_HelpContentsButton";
			this.m_HelpContentsButton.ShowCaptionOnBar = false;
			this.m_HelpContentsButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_HelpContentsButton_Click);
			// 
			// m_MainMenu
			// 
			this.m_MainMenu.BarName = "Main Menu";
			this.m_MainMenu.DockCol = 0;
			this.m_MainMenu.DockRow = 0;
			this.m_MainMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.m_MainMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_FileMenu),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_ViewMenu),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_ToolsMenu),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_HelpMenu)});
			this.m_MainMenu.OptionsBar.AllowQuickCustomization = false;
			this.m_MainMenu.OptionsBar.DrawDragBorder = false;
			this.m_MainMenu.OptionsBar.MultiLine = true;
			this.m_MainMenu.OptionsBar.UseWholeRow = true;
			this.m_MainMenu.Text = "Main menu";
			// 
			// m_FileMenu
			// 
			this.m_FileMenu.Caption = "&File";
			this.m_FileMenu.Id = 1;
			this.m_FileMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_AddAssemblyMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_RemoveAllAssembliesMenuItem, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_LocateAssembliesMenuItem, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_ExitMenuItem, true)});
			this.m_FileMenu.Name = "m_FileMenu";
			// 
			// m_AddAssemblyMenuItem
			// 
			this.m_AddAssemblyMenuItem.Caption = "&Add Assembly...";
			this.m_AddAssemblyMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_AddAssemblyMenuItem.Glyph")));
			this.m_AddAssemblyMenuItem.Id = 5;
			this.m_AddAssemblyMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O));
			this.m_AddAssemblyMenuItem.Name = "m_AddAssemblyMenuItem";
			this.m_AddAssemblyMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.addAssemblies_Click);
			// 
			// m_RemoveAllAssembliesMenuItem
			// 
			this.m_RemoveAllAssembliesMenuItem.Caption = "&Remove All Assemblies";
			this.m_RemoveAllAssembliesMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_RemoveAllAssembliesMenuItem.Glyph")));
			this.m_RemoveAllAssembliesMenuItem.Id = 30;
			this.m_RemoveAllAssembliesMenuItem.Name = "m_RemoveAllAssembliesMenuItem";
			this.m_RemoveAllAssembliesMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RemoveAllAssembliesMenuItem_Click);
			// 
			// m_LocateAssembliesMenuItem
			// 
			this.m_LocateAssembliesMenuItem.Caption = "&Locate Assemblies...";
			this.m_LocateAssembliesMenuItem.Enabled = false;
			this.m_LocateAssembliesMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_LocateAssembliesMenuItem.Glyph")));
			this.m_LocateAssembliesMenuItem.Id = 6;
			this.m_LocateAssembliesMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L));
			this.m_LocateAssembliesMenuItem.Name = "m_LocateAssembliesMenuItem";
			this.m_LocateAssembliesMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_LocateAssembliesMenuItem_Click);
			// 
			// m_ExitMenuItem
			// 
			this.m_ExitMenuItem.Caption = "E&xit";
			this.m_ExitMenuItem.Id = 7;
			this.m_ExitMenuItem.Name = "m_ExitMenuItem";
			this.m_ExitMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.Exit_Click);
			// 
			// m_ViewMenu
			// 
			this.m_ViewMenu.Caption = "&View";
			this.m_ViewMenu.Id = 8;
			this.m_ViewMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_BackMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_ForwardMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_SearchResultsMenuItem, true),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_AnalysisMessagesMenuItem)});
			this.m_ViewMenu.Name = "m_ViewMenu";
			// 
			// m_BackMenuItem
			// 
			this.m_BackMenuItem.Caption = "&Back";
			this.m_BackMenuItem.Enabled = false;
			this.m_BackMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_BackMenuItem.Glyph")));
			this.m_BackMenuItem.Id = 9;
			this.m_BackMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Left));
			this.m_BackMenuItem.Name = "m_BackMenuItem";
			this.m_BackMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem2_ItemClick);
			// 
			// m_ForwardMenuItem
			// 
			this.m_ForwardMenuItem.Caption = "&Forward";
			this.m_ForwardMenuItem.Enabled = false;
			this.m_ForwardMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_ForwardMenuItem.Glyph")));
			this.m_ForwardMenuItem.Id = 10;
			this.m_ForwardMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.Right));
			this.m_ForwardMenuItem.Name = "m_ForwardMenuItem";
			this.m_ForwardMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItem3_ItemClick);
			// 
			// m_SearchResultsMenuItem
			// 
			this.m_SearchResultsMenuItem.Caption = "&Search Results";
			this.m_SearchResultsMenuItem.Enabled = false;
			this.m_SearchResultsMenuItem.Id = 11;
			this.m_SearchResultsMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R));
			this.m_SearchResultsMenuItem.Name = "m_SearchResultsMenuItem";
			this.m_SearchResultsMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ShowSearchResultsList_Click);
			// 
			// m_AnalysisMessagesMenuItem
			// 
			this.m_AnalysisMessagesMenuItem.Caption = "&Analysis Messages...";
			this.m_AnalysisMessagesMenuItem.Id = 25;
			this.m_AnalysisMessagesMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.M));
			this.m_AnalysisMessagesMenuItem.Name = "m_AnalysisMessagesMenuItem";
			this.m_AnalysisMessagesMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.LogView_Click);
			// 
			// m_ToolsMenu
			// 
			this.m_ToolsMenu.Caption = "&Tools";
			this.m_ToolsMenu.Id = 12;
			this.m_ToolsMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_OptionsMenuItem)});
			this.m_ToolsMenu.Name = "m_ToolsMenu";
			// 
			// m_OptionsMenuItem
			// 
			this.m_OptionsMenuItem.Caption = "&Options...";
			this.m_OptionsMenuItem.Id = 13;
			this.m_OptionsMenuItem.Name = "m_OptionsMenuItem";
			this.m_OptionsMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OptionsMenuItem_ItemClick);
			// 
			// m_HelpMenu
			// 
			this.m_HelpMenu.Caption = "&Help";
			this.m_HelpMenu.Id = 14;
			this.m_HelpMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_HelpContentsMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_SupportForumMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_CheckForUpdatesMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_EnterSerialNumberMenuItem),
				new DevExpress.XtraBars.LinkPersistInfo(this.m_AboutMenuItem)});
			this.m_HelpMenu.Name = "m_HelpMenu";
			// 
			// m_HelpContentsMenuItem
			// 
			this.m_HelpContentsMenuItem.Caption = "&Contents";
			this.m_HelpContentsMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_HelpContentsMenuItem.Glyph")));
			this.m_HelpContentsMenuItem.Id = 15;
			this.m_HelpContentsMenuItem.ItemShortcut = new DevExpress.XtraBars.BarShortcut(System.Windows.Forms.Keys.F1);
			this.m_HelpContentsMenuItem.Name = "m_HelpContentsMenuItem";
			this.m_HelpContentsMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_HelpContentsMenuItem_Click);
			// 
			// m_SupportForumMenuItem
			// 
			this.m_SupportForumMenuItem.Caption = "&ZalriLio Software Support Forum";
			this.m_SupportForumMenuItem.Id = 16;
			this.m_SupportForumMenuItem.Name = "m_SupportForumMenuItem";
			this.m_SupportForumMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_SupportForumMenuItem_Click);
			// 
			// m_CheckForUpdatesMenuItem
			// 
			this.m_CheckForUpdatesMenuItem.Caption = "Chec&k For Updates...";
			this.m_CheckForUpdatesMenuItem.Id = 17;
			this.m_CheckForUpdatesMenuItem.Name = "m_CheckForUpdatesMenuItem";
			this.m_CheckForUpdatesMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_CheckForUpdatesMenuItem_Click);
			// 
			// m_EnterSerialNumberMenuItem
			// 
			this.m_EnterSerialNumberMenuItem.Caption = "&Enter Serial Number...";
			this.m_EnterSerialNumberMenuItem.Id = 18;
			this.m_EnterSerialNumberMenuItem.Name = "m_EnterSerialNumberMenuItem";
			this.m_EnterSerialNumberMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_EnterSerialNumberMenuItem_Click);
			// 
			// m_AboutMenuItem
			// 
			this.m_AboutMenuItem.Caption = "&About Exception Hunter";
			this.m_AboutMenuItem.Glyph = ((System.Drawing.Image)(resources.GetObject("m_AboutMenuItem.Glyph")));
			this.m_AboutMenuItem.Id = 19;
			this.m_AboutMenuItem.Name = "m_AboutMenuItem";
			this.m_AboutMenuItem.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.m_AboutMenuItem_Click);
			// 
			// m_StatusBar
			// 
			this.m_StatusBar.BarName = "Status Bar";
			this.m_StatusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
			this.m_StatusBar.DockCol = 0;
			this.m_StatusBar.DockRow = 0;
			this.m_StatusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
			this.m_StatusBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
				new DevExpress.XtraBars.LinkPersistInfo(this.m_StatusMessage),
				new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem1)});
			this.m_StatusBar.OptionsBar.AllowQuickCustomization = false;
			this.m_StatusBar.OptionsBar.DrawDragBorder = false;
			this.m_StatusBar.OptionsBar.DrawSizeGrip = true;
			this.m_StatusBar.OptionsBar.UseWholeRow = true;
			this.m_StatusBar.Text = "Status bar";
			// 
			// m_StatusMessage
			// 
			this.m_StatusMessage.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
			this.m_StatusMessage.Caption = "OK";
			this.m_StatusMessage.Id = 27;
			this.m_StatusMessage.Name = "m_StatusMessage";
			this.m_StatusMessage.TextAlignment = System.Drawing.StringAlignment.Near;
			this.m_StatusMessage.Width = 32;
			// 
			// barStaticItem1
			// 
			this.barStaticItem1.AutoSize = DevExpress.XtraBars.BarStaticItemSize.None;
			this.barStaticItem1.Id = 29;
			this.barStaticItem1.Name = "barStaticItem1";
			this.barStaticItem1.TextAlignment = System.Drawing.StringAlignment.Near;
			this.barStaticItem1.Width = 200;
			// 
			// barButtonItem1
			// 
			this.barButtonItem1.Caption = "barButtonItem1";
			this.barButtonItem1.Id = 0;
			this.barButtonItem1.Name = "barButtonItem1";
			// 
			// m_Explorer
			// 
			this.m_Explorer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_Explorer.Location = new System.Drawing.Point(0, 93);
			this.m_Explorer.Name = "m_Explorer";
			this.m_Explorer.SetSession(null);
			this.m_Explorer.Size = new System.Drawing.Size(832, 292);
			this.m_Explorer.TabIndex = 5;
			this.m_Explorer.AddAssemblySelectedHandler(new System.EventHandler<AssemblyEventArgs>(this.LocateDependentAssembliesHandler));
			this.m_Explorer.AddNavigatedHandler(new System.EventHandler<HistoryEntry>(this.Explorer_Navigated));
			// 
			// m_SearchBar
			// 
			this.m_SearchBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_SearchBar.Location = new System.Drawing.Point(0, 59);
			this.m_SearchBar.Name = "m_SearchBar";
			this.m_SearchBar.Size = new System.Drawing.Size(832, 34);
			this.m_SearchBar.TabIndex = 6;
			// 
			// m_SearchResultsPanel
			// 
			this.m_SearchResultsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_SearchResultsPanel.Location = new System.Drawing.Point(0, 391);
			this.m_SearchResultsPanel.Name = "m_SearchResultsPanel";
			this.m_SearchResultsPanel.Size = new System.Drawing.Size(832, 158);
			this.m_SearchResultsPanel.TabIndex = 7;
			this.m_SearchResultsPanel.AddCloseHandler(new System.EventHandler<System.EventArgs>(this.HideSearchResultsList_Click));
			// 
			// m_SearchResultsSplitter
			// 
			this.m_SearchResultsSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.m_SearchResultsSplitter.Location = new System.Drawing.Point(0, 385);
			this.m_SearchResultsSplitter.Name = "m_SearchResultsSplitter";
			this.m_SearchResultsSplitter.Size = new System.Drawing.Size(832, 6);
			this.m_SearchResultsSplitter.TabIndex = 8;
			this.m_SearchResultsSplitter.TabStop = false;
			// 
			// m_BarAndDockingController
			// 
			this.m_BarAndDockingController.Controller.LookAndFeel.UseDefaultLookAndFeel = false;
			// 
			// m_ProgressBar
			// 
			this.m_ProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_ProgressBar.Location = new System.Drawing.Point(603, 551);
			this.m_ProgressBar.Name = "m_ProgressBar";
			this.m_ProgressBar.Size = new System.Drawing.Size(211, 19);
			this.m_ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.m_ProgressBar.TabIndex = 9;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(832, 572);
			this.Controls.Add(this.m_ProgressBar);
			this.Controls.Add(this.m_Explorer);
			this.Controls.Add(this.m_SearchResultsSplitter);
			this.Controls.Add(this.m_SearchResultsPanel);
			this.Controls.Add(this.m_SearchBar);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(240, 160);
			this.Name = "MainForm";
			this.Text = "Exception Hunter 1.0";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.m_BarManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_BarAndDockingController.Controller)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Disposed in Dispose; besides the designer components it also holds the options component
		/// added by CreateNewSession.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraBars.BarManager m_BarManager;
		private DevExpress.XtraBars.Bar m_MainToolbar;
		private DevExpress.XtraBars.Bar m_MainMenu;
		private DevExpress.XtraBars.Bar m_StatusBar;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarSubItem m_FileMenu;
		private DevExpress.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.XtraBars.BarButtonItem m_AddAssemblyMenuItem;
		/// <summary>
		/// Enabled only after a dependency search that leaves unresolved assemblies, and disabled
		/// while a search is running.
		/// </summary>
		private DevExpress.XtraBars.BarButtonItem m_LocateAssembliesMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_ExitMenuItem;
		private DevExpress.XtraBars.BarSubItem m_ViewMenu;
		private DevExpress.XtraBars.BarButtonItem m_BackMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_ForwardMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_SearchResultsMenuItem;
		private DevExpress.XtraBars.BarSubItem m_ToolsMenu;
		private DevExpress.XtraBars.BarButtonItem m_OptionsMenuItem;
		private DevExpress.XtraBars.BarSubItem m_HelpMenu;
		private DevExpress.XtraBars.BarButtonItem m_HelpContentsMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_SupportForumMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_CheckForUpdatesMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_EnterSerialNumberMenuItem;
		private DevExpress.XtraBars.BarButtonItem m_AboutMenuItem;
		private DevExpress.XtraBars.BarLargeButtonItem m_AddAssemblyButton;
		private DevExpress.XtraBars.BarLargeButtonItem m_BackButton;
		private DevExpress.XtraBars.BarLargeButtonItem m_ForwardButton;
		private DevExpress.XtraBars.BarLargeButtonItem m_HelpContentsButton;
		private ExplorerControl m_Explorer;
		private SearchBar m_SearchBar;
		private DevExpress.XtraEditors.SplitterControl m_SearchResultsSplitter;
		private SearchResultsPanel m_SearchResultsPanel;
		private DevExpress.XtraBars.DefaultBarAndDockingController m_BarAndDockingController;
		private DevExpress.XtraBars.BarButtonItem m_AnalysisMessagesMenuItem;
		/// <summary>
		/// The caption shown by SetStatusMessage, ClearStatusMessage and the analysis timer.
		/// </summary>
		private DevExpress.XtraBars.BarStaticItem m_StatusMessage;
		/// <summary>
		/// Marquee-style bar; whether it is visible also tells the timer handler if any status
		/// operation is running.
		/// </summary>
		private System.Windows.Forms.ProgressBar m_ProgressBar;
		private DevExpress.XtraBars.BarStaticItem barStaticItem1;
		private DevExpress.XtraBars.BarButtonItem m_RemoveAllAssembliesMenuItem;
	}
}
