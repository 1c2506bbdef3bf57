/*
 * Starts the Windows Forms application: it installs visual styles, a message filter and a handler
 * for unhandled UI-thread exceptions, then creates and loads the ApplicationController exposed as
 * MainForm, applies the DevExpress look, initialises logging and runs the main window. After the
 * message loop ends, it opens an engine session only to prune its cache. FormatException and
 * LogException walk an exception's InnerException chain, into text and into the error log
 * respectively.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using log4net;

using DevExpress.LookAndFeel;

using ZalriLio.Exceptions.Engine;

using ZalriLio.Util;

static class Program
{
	private static readonly ILog logger = LogService.GetLogger(typeof(Program));
	private static ApplicationController controller;

	#region Properties
	internal static ApplicationController MainForm
	{
		get { return controller; }
		set { controller = value; }
	} 
	#endregion

	/// <summary> The main entry point for the application  </summary>
	[STAThread]
	static void Main()
	{
		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.AddMessageFilter(new MessageFilter());
		Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

		MainForm = new ApplicationController();
		MainForm.Load();

		// Enable the XP theme on the DevExpress controls
		UserLookAndFeel.Default.UseWindowsXPTheme = true;
		UserLookAndFeel.Default.Style = LookAndFeelStyle.Style3D;

		// Force logging to be initialised for UI stuff
		LogService.GetLogService().InitialiseLogging();

		try
		{
			// An ObjectDisposedException escaping the message loop is swallowed so the cache
			// pruning below still runs.
			Application.Run(new ZalriLio.ExceptionHunter.UI.MainForm());
		}
		catch (ObjectDisposedException)
		{
			// no-op
		}

		IEngineSession session = null;
		try
		{
			session = EngineFactory.CreateSession();
			// Seven days, as TimeSpan(days, hours, minutes, seconds, milliseconds).
			session.PruneCache(new TimeSpan(7,0,0,0,0));
			session.Dispose();
			// Nulling after Dispose stops the finally block from disposing twice; it disposes only
			// when creation or pruning threw, and swallows any error from that.
			session = null;
		}
		finally
		{
			if (session != null)
			{
				try
				{
					session.Dispose();
				}
				catch (Exception)
				{
				}
			}
		}
	}

	#region Util
	internal static string FormatException(Exception ex)
	{
		StringBuilder sb = new StringBuilder();
		while (ex != null)
		{
			sb.Append(ex.Message);
			sb.Append("\r\n");
			sb.Append(ex.GetType());
			sb.Append("\r\n");
			sb.Append(ex.StackTrace);
			sb.Append("\r\n");
			ex = ex.InnerException;
			if (ex != null)
			{
				sb.Append("Caused by:\r\n");
			}
		}
		return sb.ToString();
	}

	internal static void LogException(Exception ex)
	{
		if (logger.IsErrorEnabled)
		{
			while (ex != null)
			{
				logger.Error(ex.Message);
				logger.Error(ex.GetType());
				logger.Error(ex.StackTrace);
				ex = ex.InnerException;
				if (ex != null)
				{
					logger.Error("Caused by:");
				}
			}
		}
	}
	#endregion

	#region Event Handlers
	private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
	{
		Exception ex = e.Exception;
		// The whole chain is logged, but the message box shows only the outermost exception.
		LogException(ex);

		MessageBox.Show(
			ex.Message + "\r\n" +
			ex.GetType() + "\r\n" +
			ex.StackTrace
			);
	} 
	#endregion
}
