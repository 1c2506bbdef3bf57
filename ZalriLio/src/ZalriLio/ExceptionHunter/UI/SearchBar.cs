/*
 * Hosts a labelled search box that offers name suggestions while the user types and raises a
 * search-complete event when a search is committed. Typing restarts a 300 ms timer. When the timer
 * fires, the lookup runs on a thread-pool thread against the session's searcher, and BeginInvoke
 * sends the results back to the UI thread. A generation counter discards results that a newer
 * lookup has overtaken, and a filling flag keeps the box's own text updates from starting new
 * lookups. Listeners read the committed text through GetQuery.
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
	/// The bar above the explorer holding the search box.
	/// </summary>
	internal class SearchBar : UserControl
	{
		private readonly SearchControl m_SearchControl = new SearchControl();
		private readonly Label m_Label = new Label();

		public SearchBar()
		{
			m_Label.Text = "Search:";
			m_Label.AutoSize = true;
			m_Label.Location = new Point(8, 10);
			m_SearchControl.Location = new Point(60, 5);
			m_SearchControl.Width = 400;
			m_SearchControl.Name = "m_SearchControl";
			Controls.Add(m_Label);
			Controls.Add(m_SearchControl);
			Name = "SearchBar";
			Size = new Size(832, 34);
		}

		public SearchControl GetSearchControl()
		{
			return m_SearchControl;
		}
	}

	/// <summary>
	/// A search box: typing offers the names in the loaded assemblies that match what was typed so
	/// far; Enter, the Search button or picking a suggestion completes the search.
	/// </summary>
	internal class SearchControl : UserControl
	{
		/// <summary>
		/// The key under which search-complete handlers are kept in m_Events.
		/// </summary>
		private static readonly object EventSearchComplete = new object();

		private readonly ComboBox m_QueryBox = new ComboBox();
		private readonly Button m_SearchButton = new Button();
		private readonly System.Windows.Forms.Timer m_SuggestTimer = new System.Windows.Forms.Timer();
		private readonly EventHandlerSet m_Events = EventHandlerSet.Synchronized(new EventHandlerSet());
		private IExceptionHunterSession m_Session;
		/// <summary>
		/// True while ShowSuggestions rewrites the box, so the TextChanged this causes does not
		/// start another lookup.
		/// </summary>
		private bool m_Filling;
		/// <summary>
		/// Incremented on the UI thread for each lookup. A result is shown only if its number is
		/// still the latest; for example, result 3 arriving after lookup 4 began is dropped.
		/// </summary>
		private int m_SuggestGeneration;

		public SearchControl()
		{
			m_QueryBox.DropDownStyle = ComboBoxStyle.DropDown;
			m_QueryBox.Location = new Point(0, 0);
			m_QueryBox.Width = 320;
			m_QueryBox.Name = "m_QueryBox";
			m_QueryBox.TextChanged += new EventHandler(OnQueryTextChanged);
			m_QueryBox.KeyDown += new KeyEventHandler(OnQueryKeyDown);
			m_QueryBox.SelectionChangeCommitted += new EventHandler(OnSuggestionCommitted);
			m_SearchButton.Text = "Search";
			m_SearchButton.Location = new Point(326, 0);
			m_SearchButton.Size = new Size(70, 22);
			m_SearchButton.Name = "m_SearchButton";
			m_SearchButton.Click += new EventHandler(OnSearchClick);
			m_SuggestTimer.Interval = 300;
			m_SuggestTimer.Tick += new EventHandler(OnSuggestTimerTick);
			Controls.Add(m_QueryBox);
			Controls.Add(m_SearchButton);
			Size = new Size(400, 24);
		}

		public void SetSession(IExceptionHunterSession session)
		{
			m_Session = session;
			m_QueryBox.Items.Clear();
		}

		public string GetQuery()
		{
			// Trimmed, so a query of only spaces counts as empty and CompleteSearch ignores it.
			return m_QueryBox.Text.Trim();
		}

		public void AddSearchCompleteHandler(EventHandler handler)
		{
			m_Events.AddHandler(EventSearchComplete, handler);
		}

		public void RemoveSearchCompleteHandler(EventHandler handler)
		{
			m_Events.RemoveHandler(EventSearchComplete, handler);
		}

		/// <summary>
		/// Runs the search for the text in the box.
		/// </summary>
		public void CompleteSearch()
		{
			// Stopping the timer keeps a pending suggestion lookup from starting after the search.
			m_SuggestTimer.Stop();
			if (GetQuery().Length == 0)
				return;
			m_Events.Fire(EventSearchComplete, this, EventArgs.Empty);
		}

		private void OnSearchClick(object sender, EventArgs e)
		{
			CompleteSearch();
		}

		private void OnQueryKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				CompleteSearch();
			}
		}

		private void OnSuggestionCommitted(object sender, EventArgs e)
		{
			if (m_QueryBox.SelectedItem != null)
			{
				// The suggestion is copied into the text first, so handlers that read GetQuery see
				// it.
				m_QueryBox.Text = m_QueryBox.SelectedItem.ToString();
				CompleteSearch();
			}
		}

		private void OnQueryTextChanged(object sender, EventArgs e)
		{
			if (m_Filling)
				return;
			// Stop then Start restarts the interval, so the lookup runs only after 300 ms without
			// typing.
			m_SuggestTimer.Stop();
			m_SuggestTimer.Start();
		}

		private void OnSuggestTimerTick(object sender, EventArgs e)
		{
			m_SuggestTimer.Stop();
			// The session and query are read here on the UI thread, because the worker must not
			// touch the controls.
			IExceptionHunterSession session = m_Session;
			string phrase = GetQuery();
			if (session == null || phrase.Length == 0)
				return;
			int generation = ++m_SuggestGeneration;
			ThreadPool.QueueUserWorkItem(delegate { FindSuggestions(session, phrase, generation); });
		}

		private void FindSuggestions(IExceptionHunterSession session, string phrase, int generation)
		{
			List<string> suggestions = new List<string>();
			try
			{
				foreach (string suggestion in session.EngineSession.GetSessionSearcher().SuggestionsForPhrase(phrase))
				{
					suggestions.Add(suggestion);
					if (suggestions.Count >= 20)
						break;
				}
			}
			catch (ObjectDisposedException)
			{
				// Either failure ends the lookup without showing anything.
				return;
			}
			catch (InvalidOperationException)
			{
				return;
			}
			// BeginInvoke needs a window handle; it runs ShowSuggestions on the UI thread.
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(delegate { ShowSuggestions(suggestions, generation); }));
		}

		private void ShowSuggestions(List<string> suggestions, int generation)
		{
			if (generation != m_SuggestGeneration)
				return;
			m_Filling = true;
			try
			{
				// The text and caret are saved before the list is rebuilt and put back afterwards,
				// so what the user typed stays as it was.
				string text = m_QueryBox.Text;
				int caret = m_QueryBox.SelectionStart;
				m_QueryBox.BeginUpdate();
				m_QueryBox.Items.Clear();
				foreach (string suggestion in suggestions)
					m_QueryBox.Items.Add(suggestion);
				m_QueryBox.EndUpdate();
				m_QueryBox.Text = text;
				m_QueryBox.SelectionStart = caret;
			}
			finally
			{
				// Reset in finally so that later typing still triggers lookups even if filling
				// throws.
				m_Filling = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_SuggestTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
