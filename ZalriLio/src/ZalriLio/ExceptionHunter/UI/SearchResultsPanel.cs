/*
 * Builds the search results pane: a panel that stacks a header (caption and close button) above a
 * list that searches an IExceptionHunterSession on a background thread. ShowResults stores the
 * query and calls RefreshResults, which starts a worker running Search. Search keeps only
 * assemblies, namespaces, classes and methods from assemblies the session still holds, and posts
 * them with BeginInvoke to ShowMatches on the UI thread. A generation counter, raised by
 * SetSession and by each RefreshResults, lets ShowMatches drop the results of a superseded search.
 * The header's close click is relayed as the panel's own close event, and choosing a row raises
 * ItemSelected with the matched object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Util;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// The pane under the explorer with the results of the last search: a header with the query
	/// and a close button, and the list of what was found.
	/// </summary>
	internal class SearchResultsPanel : UserControl
	{
		private static readonly object EventClose = new object();

		private readonly SearchResultsHeader m_Header = new SearchResultsHeader();
		private readonly SearchResultsList m_ResultsList = new SearchResultsList();
		private readonly EventHandlerSet m_Events = EventHandlerSet.Synchronized(new EventHandlerSet());

		public SearchResultsPanel()
		{
			m_Header.Dock = DockStyle.Top;
			m_Header.Name = "m_Header";
			m_ResultsList.Dock = DockStyle.Fill;
			m_ResultsList.Name = "m_ResultsList";
			m_Header.AddCloseHandler(new EventHandler<EventArgs>(OnHeaderClose));
			// The Fill list is added before the Top header because WinForms docks controls from
			// the back of the z-order forward; in the other order the list would take the whole
			// panel and lie under the header.
			Controls.Add(m_ResultsList);
			Controls.Add(m_Header);
			Name = "SearchResultsPanel";
		}

		public SearchResultsHeader GetHeader()
		{
			return m_Header;
		}

		public SearchResultsList GetResultsList()
		{
			return m_ResultsList;
		}

		public void AddCloseHandler(EventHandler<EventArgs> handler)
		{
			m_Events.AddHandler(EventClose, handler);
		}

		public void RemoveCloseHandler(EventHandler<EventArgs> handler)
		{
			m_Events.RemoveHandler(EventClose, handler);
		}

		private void OnHeaderClose(object sender, EventArgs e)
		{
			// Relays the header's close to the panel's subscribers, with the panel rather than the
			// header as sender.
			m_Events.Fire(EventClose, this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The caption of the search results pane and its close button.
	/// </summary>
	internal class SearchResultsHeader : UserControl
	{
		private static readonly object EventClose = new object();

		private readonly Label m_Caption = new Label();
		private readonly Button m_CloseButton = new Button();
		private readonly EventHandlerSet m_Events = EventHandlerSet.Synchronized(new EventHandlerSet());

		public SearchResultsHeader()
		{
			m_Caption.Dock = DockStyle.Fill;
			m_Caption.TextAlign = ContentAlignment.MiddleLeft;
			m_Caption.Font = new Font(Font, FontStyle.Bold);
			m_Caption.Text = "Search Results";
			m_Caption.Name = "m_Caption";
			m_CloseButton.Dock = DockStyle.Right;
			m_CloseButton.Width = 22;
			m_CloseButton.Text = "x";
			m_CloseButton.FlatStyle = FlatStyle.Flat;
			m_CloseButton.Name = "m_CloseButton";
			m_CloseButton.Click += new EventHandler(OnCloseClick);
			// The Fill caption is added before the Right button so the button is docked first and
			// the caption takes only the width left over.
			Controls.Add(m_Caption);
			Controls.Add(m_CloseButton);
			BackColor = SystemColors.ControlLight;
			Height = 22;
		}

		public void SetCaption(string caption)
		{
			m_Caption.Text = caption;
		}

		public void AddCloseHandler(EventHandler<EventArgs> handler)
		{
			m_Events.AddHandler(EventClose, handler);
		}

		public void RemoveCloseHandler(EventHandler<EventArgs> handler)
		{
			m_Events.RemoveHandler(EventClose, handler);
		}

		private void OnCloseClick(object sender, EventArgs e)
		{
			m_Events.Fire(EventClose, this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Lists the assemblies, namespaces, classes and methods that match a search. The search runs on
	/// a thread of its own; selecting a result reports it as ItemSelected.
	/// </summary>
	internal class SearchResultsList : UserControl
	{
		/// <summary>
		/// Search stops collecting after this many accepted matches, so at most 500 rows are shown.
		/// </summary>
		private const int MaxResults = 500;
		private static readonly object EventItemSelected = new object();
		private static readonly object EventSearchStarted = new object();
		private static readonly object EventSearchFinished = new object();

		private readonly ListView m_List = new ListView();
		private readonly EventHandlerSet m_Events = EventHandlerSet.Synchronized(new EventHandlerSet());
		private IExceptionHunterSession m_Session;
		private string m_Query;
		/// <summary>
		/// Each worker carries the value this had when it started, and ShowMatches shows its
		/// results only if the value is still the same. For example, search A starts with 3 and
		/// search B with 4; if A finishes last, 3 != 4 and its results are dropped.
		/// </summary>
		private int m_Generation;
		/// <summary>
		/// True while ShowMatches refills the list, so the selection changes caused by clearing and
		/// adding rows do not raise ItemSelected.
		/// </summary>
		private bool m_Filling;

		public SearchResultsList()
		{
			m_List.Dock = DockStyle.Fill;
			m_List.View = System.Windows.Forms.View.Details;
			m_List.FullRowSelect = true;
			m_List.MultiSelect = false;
			m_List.HideSelection = false;
			m_List.Name = "m_List";
			m_List.Columns.Add("Name", 360);
			m_List.Columns.Add("Kind", 90);
			m_List.Columns.Add("Assembly", 260);
			m_List.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
			Controls.Add(m_List);
			// Forcing the handle now makes IsHandleCreated true in Search, so BeginInvoke can
			// deliver results even before the control is first shown.
			CreateHandle();
		}

		public void SetSession(IExceptionHunterSession session)
		{
			m_Session = session;
			// With the query cleared, RefreshResults does nothing until ShowResults supplies a new
			// one. Raising the generation discards any search still running for the old session.
			m_Query = null;
			m_Generation++;
			m_List.Items.Clear();
		}

		public void AddItemSelectedHandler(ExplorerSelectionHandler handler)
		{
			m_Events.AddHandler(EventItemSelected, handler);
		}

		public void RemoveItemSelectedHandler(ExplorerSelectionHandler handler)
		{
			m_Events.RemoveHandler(EventItemSelected, handler);
		}

		public void AddSearchStartedHandler(EventHandler handler)
		{
			m_Events.AddHandler(EventSearchStarted, handler);
		}

		public void RemoveSearchStartedHandler(EventHandler handler)
		{
			m_Events.RemoveHandler(EventSearchStarted, handler);
		}

		public void AddSearchFinishedHandler(EventHandler handler)
		{
			m_Events.AddHandler(EventSearchFinished, handler);
		}

		public void RemoveSearchFinishedHandler(EventHandler handler)
		{
			m_Events.RemoveHandler(EventSearchFinished, handler);
		}

		/// <summary>
		/// Searches for the query in the search control.
		/// </summary>
		public void ShowResults(SearchControl searchControl)
		{
			m_Query = searchControl.GetQuery();
			RefreshResults();
		}

		/// <summary>
		/// Runs the last search again (the loaded assemblies have changed).
		/// </summary>
		public void RefreshResults()
		{
			// Copied into locals so the worker uses this call's session and query even if
			// SetSession or ShowResults changes the fields meanwhile.
			IExceptionHunterSession session = m_Session;
			string query = m_Query;
			// With no session or an empty query, no event is raised and the list keeps its rows.
			if (session == null || string.IsNullOrEmpty(query))
				return;
			int generation = ++m_Generation;
			m_Events.Fire(EventSearchStarted, this, EventArgs.Empty);
			Thread worker = new Thread(delegate() { Search(session, query, generation); });
			// As a background thread, the search does not keep the process alive on exit.
			worker.IsBackground = true;
			worker.Name = "Search";
			worker.Start();
		}

		private void Search(IExceptionHunterSession session, string query, int generation)
		{
			List<object> results = new List<object>();
			try
			{
				// The engine still holds the assemblies removed from the session: list only what the session holds
				List<string> held = new List<string>();
				foreach (IPortableExecutable assembly in session.Assemblies)
					held.Add(assembly.FullName);
				foreach (object match in session.EngineSession.GetSessionSearcher().MatchesForPhrase(query))
				{
					// A match counts only if it is one of these four kinds and the full name of
					// its assembly is among those the session holds.
					if ((match is IAssembly || match is ZalriLio.Exceptions.Engine.INamespace || match is IClass || match is IClassMethod) && held.Contains(AssemblyOf(match)))
					{
						results.Add(match);
						if (results.Count >= MaxResults)
							break;
					}
				}
				// Without a handle, the results are dropped and the list is left as it was.
				if (IsHandleCreated)
					BeginInvoke(new MethodInvoker(delegate { ShowMatches(results, generation); }));
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
			finally
			{
				// Raised in finally, so it comes even when the search threw. It is raised on the
				// worker thread and usually before the posted ShowMatches has run, so handlers
				// must marshal to the UI thread themselves.
				m_Events.Fire(EventSearchFinished, this, EventArgs.Empty);
			}
		}

		private void ShowMatches(List<object> results, int generation)
		{
			// A newer SetSession or search has raised the counter since this worker started, so
			// its results are stale.
			if (generation != m_Generation)
				return;
			m_Filling = true;
			try
			{
				m_List.BeginUpdate();
				m_List.Items.Clear();
				foreach (object match in results)
				{
					ListViewItem item = new ListViewItem(new string[] { NameOf(match), KindOf(match), AssemblyOf(match) });
					// The match object is kept on the row so that OnSelectedIndexChanged can pass
					// it on.
					item.Tag = match;
					m_List.Items.Add(item);
				}
				m_List.EndUpdate();
			}
			finally
			{
				m_Filling = false;
			}
		}

		private static string NameOf(object match)
		{
			if (match is IAssembly)
				return ((IAssembly)match).Name;
			if (match is ZalriLio.Exceptions.Engine.INamespace)
				return ((ZalriLio.Exceptions.Engine.INamespace)match).NamespaceName;
			if (match is IClass)
				return ((IClass)match).FullName;
			// Anything else is cast to IClassMethod, which holds because Search passes only the
			// four accepted kinds. A method shows as its class full name, a dot and the method
			// name, for example "Ns.Type.Run".
			IClassMethod method = (IClassMethod)match;
			return method.Class.FullName + "." + method.Name;
		}

		private static string KindOf(object match)
		{
			if (match is IAssembly)
				return "Assembly";
			if (match is ZalriLio.Exceptions.Engine.INamespace)
				return "Namespace";
			if (match is IClass)
				return ((IClass)match).IsInterface ? "Interface" : "Class";
			return "Method";
		}

		private static string AssemblyOf(object match)
		{
			if (match is IAssembly)
				return ((IAssembly)match).FullName;
			if (match is ZalriLio.Exceptions.Engine.INamespace)
				return ((ZalriLio.Exceptions.Engine.INamespace)match).Assembly.FullName;
			// Classes and methods give their AssemblyName string directly. Search compares this
			// result with the FullName of each assembly the session holds.
			if (match is IClass)
				return ((IClass)match).AssemblyName;
			return ((IClassMethod)match).Class.AssemblyName;
		}

		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			// The event also fires when the selection is cleared, which leaves SelectedItems
			// empty. That case and changes made during a refill are ignored.
			if (m_Filling || m_List.SelectedItems.Count == 0)
				return;
			// MultiSelect is off, so the first selected item is the only one.
			m_Events.Fire(EventItemSelected, this, new ExplorerItemEventArgs(m_List.SelectedItems[0].Tag));
		}
	}
}
