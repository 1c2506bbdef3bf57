/*
 * Places the exception hierarchy view on the left and a stack trace view on the right, with a
 * splitter between them. AnalyzeMethod takes a method, optionally waits for and starts analysis
 * through the AssemblyLocator, asks the session for that method's unhandled exceptions, and passes
 * the root exceptions to the hierarchy view on the UI thread. Selection in the hierarchy view
 * drives the stack trace view: a thrown exception shows its info, and any other exception shows an
 * explanatory message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using log4net;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Util;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// Contains a pane with two tree views that provide information about an unhandled exception.
	/// </summary>
	class ExceptionInfoView : UserControl
	{
		#region Application information

		/// <summary>
		/// Must be set through SetSession before AnalyzeMethod does anything.
		/// </summary>
		IExceptionHunterSession m_Session;
		/// <summary>
		/// Optional; when null, AnalyzeMethod skips the wait and Start and queries the session
		/// directly.
		/// </summary>
		AssemblyLocator m_AnalysisManager;
		IMethod m_Method;
		IUnhandledExceptionInfoCollection m_UnhandledExceptions;

		private static readonly object EventMethodAnalysisCompleted = new object();
		private static readonly ILog log = LogService.GetLogger(typeof(ExceptionInfoView));

		EventHandlerSet events = EventHandlerSet.Synchronized(new EventHandlerSet());

		private IContainer components = null;
		private SplitterControl m_Splitter;
		private ExceptionHierarchyView m_ClassHierarchyView;
		private StackTraceView m_StackTraceView;

		public ExceptionInfoView()
		{
			InitializeComponent();
			// Creating the handle early lets InvokeRequired and BeginInvoke work before the
			// control is first shown.
			CreateHandle();
		}

		#region Session

		public IExceptionHunterSession GetSession()
		{
			return m_Session;
		}

		public void SetSession(IExceptionHunterSession value)
		{
			m_Session = value;
		}

		#endregion

		#region AnalysisManager

		internal AssemblyLocator GetPrompt()
		{
			return m_AnalysisManager;
		}

		internal void SetPrompt(AssemblyLocator value)
		{
			m_AnalysisManager = value;
		}

		#endregion

		#region Method

		internal IMethod GetMethod()
		{
			return m_Method;
		}

		#endregion

		#endregion

        #region Events

        /// <summary>
        /// Adds an event handler that is notified when the analysis of a method has finished.
        /// </summary>
        /// <param name="handler">Your event handler method.</param>
        public void AddAnalysisFinished(EventHandler<EventArgs> handler)
        {
            events.AddHandler(EventMethodAnalysisCompleted, handler);
        }

        /// <summary>
        /// Removes an event handler that is notified when the analysis of a method has finished.
        /// </summary>
        public void RemoveAnalysisFinished(EventHandler<EventArgs> handler)
        {
            events.RemoveHandler(EventMethodAnalysisCompleted, handler);
        }

        private void OnMethodAnalysisCompleted()
        {
            events.Fire(EventMethodAnalysisCompleted, this, EventArgs.Empty);
        }

        #endregion

		public void AnalyzeMethod(IMethod method)
		{
			// With either value null the call is a silent no-op and m_Method keeps its previous
			// value.
			if (m_Session == null || method == null)
				return;

			IList<IUnhandledExceptionInfo> roots;
			try
			{
				m_Method = method;

				// Polls IsStopping every 100 ms on the calling thread, with no timeout.
				if (m_AnalysisManager != null)
				{
					// Waits while the operation is stopping
					while (m_AnalysisManager.IsStopping)
						Thread.Sleep(100);

					// Start gets this control as its owner window. Off the UI thread it runs
					// through a blocking Invoke, so its bool result can still be read, and the
					// finished notification fires only when it returns true.
					if (m_AnalysisManager.EnsureAnalysisIsRunning())
					{
						bool success;
						if (InvokeRequired)
							success = (bool) Invoke(new ShowPromptHandler(m_AnalysisManager.Start), this);
						else
							success = m_AnalysisManager.Start(this);

						if (success)
							OnMethodAnalysisCompleted();
					}
				}

				// Runs whether or not Start was called or succeeded.
				m_UnhandledExceptions = m_Session.GetUnhandledExceptionsFor(m_Method);

				// The hierarchy dump is built only when debug logging is enabled.
				if (log.IsDebugEnabled)
				{
					using (StringWriter writer = new StringWriter())
					{
						m_Session.PrintExceptionHierarchy(m_Method, m_UnhandledExceptions, writer);
						log.Debug(writer.ToString());
					}
				}

				roots = m_UnhandledExceptions.Roots;
			}
			catch (Exception e)
			{
				// Cancellation also forgets the method, and any failure clears the collection
				// before rethrowing. SetRoots is not reached, so the views keep their previous
				// content.
				if (e is MethodAnalysisCancelledException)
					m_Method = null;
				m_UnhandledExceptions = null;
				throw;
			}

			// Off the UI thread the roots load asynchronously, after this method has returned.
			if (InvokeRequired)
				BeginInvoke(new LoadRootsHandler(SetRoots), roots);
			else
				SetRoots(roots);
		}
		
		private delegate void LoadRootsHandler(IList<IUnhandledExceptionInfo> roots);
		private delegate bool ShowPromptHandler(IWin32Window window);

		private void SetRoots(IList<IUnhandledExceptionInfo> roots)
		{
			// Cleared before the rebuild because SetRootExceptions reports the first root, and the
			// selection handler then sets Info again. Clearing afterwards would erase it.
			m_StackTraceView.Info = null;
			m_ClassHierarchyView.SetRootExceptions(roots);
			
			// With no roots no selection is reported, so the empty message is shown here instead.
			if (roots == null || roots.Count == 0)
				m_StackTraceView.ShowEmptyMessage();
		}

		#region Tree management

		void OnUnhandledExceptionSelected(object sender, ExceptionSelectedEventArgs e)
		{
			IUnhandledExceptionInfo info = e.Info;

			if (info.IsThrown)
			{
				m_StackTraceView.Info = info;
				return;
			}

			m_StackTraceView.DisplayMessage("The selected exception is not thrown directly. To view stack trace information, select one of its sub-classes.");
		}
		
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup: hierarchy view docked left, stack trace filling the rest, selection
		/// handler wired, and the tree built once from stored resources.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ExceptionInfoView));
			m_Splitter = new SplitterControl();
			m_ClassHierarchyView = new ExceptionHierarchyView();
			m_StackTraceView = new StackTraceView();
			SuspendLayout();
			// 
			// m_Splitter
			// 
			m_Splitter.Location = new Point(295, 0);
			m_Splitter.LookAndFeel.UseDefaultLookAndFeel = false;
			m_Splitter.Name = "m_Splitter";
			m_Splitter.Size = new Size(6, 434);
			m_Splitter.TabIndex = 0;
			m_Splitter.TabStop = false;
			// 
			// m_ClassHierarchyView
			// 
			m_ClassHierarchyView.Dock = DockStyle.Left;
			m_ClassHierarchyView.Location = new Point(0, 0);
			m_ClassHierarchyView.Name = "m_ClassHierarchyView";
			m_ClassHierarchyView.SetRootExceptions((IList<IUnhandledExceptionInfo>)resources.GetObject("m_ClassHierarchyView.RootExceptions"));
			m_ClassHierarchyView.Size = new Size(295, 434);
			m_ClassHierarchyView.TabIndex = 1;
			m_ClassHierarchyView.AddSelectionChanged(new EventHandler<ExceptionSelectedEventArgs>(OnUnhandledExceptionSelected));
			// 
			// m_StackTraceView
			// 
			m_StackTraceView.Dock = DockStyle.Fill;
			m_StackTraceView.ForeColor = SystemColors.WindowText;
			m_StackTraceView.Location = new Point(301, 0);
			m_StackTraceView.Name = "m_StackTraceView";
			m_StackTraceView.Size = new Size(188, 434);
			m_StackTraceView.TabIndex = 2;
			m_StackTraceView.Info = null;
			// 
			// ExceptionInfoView
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = SystemColors.Window;
			Controls.Add(m_StackTraceView);
			Controls.Add(m_Splitter);
			Controls.Add(m_ClassHierarchyView);
			Name = "ExceptionInfoView";
			Size = new Size(489, 434);
			ResumeLayout(false);
		}

		#endregion
	}
}
