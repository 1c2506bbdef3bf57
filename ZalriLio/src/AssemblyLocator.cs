using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Mono.Cecil;
using ZalriLio.Exceptions.Engine;
using ZalriLio.ExceptionHunter.UI.Locator;
using ZalriLio.Util;

/// <summary>
/// Finds the assemblies that the loaded assemblies reference and the engine could not load. After
/// each batch of engine work it searches the search paths for them in the background and loads
/// those it finds; the rest the user can locate by hand in the Locate dialog, or choose to ignore.
/// Before a method is analysed the user is asked once to locate any that are still missing.
/// </summary>
internal sealed class AssemblyLocator : IDisposable
{
	private static readonly object EventSearchStarted = new object();
	private static readonly object EventSearchFinished = new object();
	private static readonly object EventAssembliesLocated = new object();

	private readonly IAsyncEngineSession m_Engine;
	private readonly EventHandlerSet m_Events = EventHandlerSet.Synchronized(new EventHandlerSet());
	private readonly object m_Lock = new object();
	private readonly EventHandler m_ProcessingFinishedHandler;
	private List<string> m_Unresolved = new List<string>();
	private readonly Dictionary<string, bool> m_Ignored = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
	private readonly Dictionary<string, bool> m_Located = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
	private Image m_UnresolvedImage;
	private Image m_LoadedImage;
	private Thread m_SearchThread;
	private bool m_SearchAgain;
	private volatile bool m_Stopping;
	private volatile bool m_Locating;
	private bool m_Disposed;

	public event EventHandler LocatorDidStart;
	public event EventHandler LocatorDidFinish;
	public event EventHandler AssemblyResolutionsStarted;

	public AssemblyLocator(IAsyncEngineSession engine)
	{
		if (engine == null)
			throw new ArgumentNullException("engine");
		m_Engine = engine;
		m_ProcessingFinishedHandler = new EventHandler(OnProcessingFinished);
		m_Engine.ProcessingFinished += m_ProcessingFinishedHandler;
	}

	public IAsyncEngineSession Engine
	{
		get { return m_Engine; }
	}

	public IEngineSession Session
	{
		get { return m_Engine; }
	}

	public void SetUnresolvedImage(Image image)
	{
		m_UnresolvedImage = image;
	}

	public void SetLoadedImage(Image image)
	{
		m_LoadedImage = image;
	}

	#region Events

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

	public void AddAssembliesLocatedHandler(EventHandler handler)
	{
		m_Events.AddHandler(EventAssembliesLocated, handler);
	}

	public void RemoveAssembliesLocatedHandler(EventHandler handler)
	{
		m_Events.RemoveHandler(EventAssembliesLocated, handler);
	}

	#endregion

	#region State

	/// <summary>
	/// True while the background search runs.
	/// </summary>
	public bool LocatorIsBusy
	{
		get
		{
			lock (m_Lock)
				return m_SearchThread != null;
		}
	}

	/// <summary>
	/// True while the background search is being stopped.
	/// </summary>
	public bool IsStopping
	{
		get { return m_Stopping; }
	}

	/// <summary>
	/// The referenced assemblies that are still missing (full names).
	/// </summary>
	public IEnumerable<string> GetUnresolvedAssemblies()
	{
		lock (m_Lock)
			return new List<string>(m_Unresolved);
	}

	public bool HasUnresolvedAssemblies()
	{
		lock (m_Lock)
			return m_Unresolved.Count > 0;
	}

	/// <summary>
	/// The missing assemblies the Locate dialog lists (those not yet located).
	/// </summary>
	public IEnumerable<string> NamesOfAvailableAssemblies
	{
		get { return GetUnresolvedAssemblies(); }
	}

	public bool IsAssemblyLoaded(string fullName)
	{
		return m_Engine.IsAssemblyLoaded(fullName);
	}

	#endregion

	#region Search

	private void OnProcessingFinished(object sender, EventArgs e)
	{
		StartSearch();
	}

	/// <summary>
	/// Starts the background search, or has the running one go round again.
	/// </summary>
	private void StartSearch()
	{
		lock (m_Lock)
		{
			if (m_Disposed)
				return;
			if (m_SearchThread != null)
			{
				m_SearchAgain = true;
				return;
			}
			m_SearchThread = new Thread(new ThreadStart(Search));
			m_SearchThread.IsBackground = true;
			m_SearchThread.Name = "Assembly locator";
		}
		m_Events.Fire(EventSearchStarted, this, EventArgs.Empty);
		Raise(LocatorDidStart);
		// Started under the lock, and not once disposed: Dispose joins only a started thread (Mono
		// crashes in a Join that meets the thread's Start).
		lock (m_Lock)
		{
			if (!m_Disposed)
				m_SearchThread.Start();
		}
	}

	private void Search()
	{
		bool located = false;
		try
		{
			do
			{
				lock (m_Lock)
					m_SearchAgain = false;
				List<string> unresolved = new List<string>();
				foreach (string name in m_Engine.MissingAssemblies)
				{
					if (m_Stopping)
						return;
					string path = m_Engine.LocateAssembly(name);
					if (path != null && File.Exists(path))
					{
						// While the Locate dialog is open only its OK loads what is located.
						if (!m_Locating)
						{
							m_Engine.QueueTask(m_Engine.LoadAssemblyFromFileTask(path));
							located = true;
						}
					}
					else
					{
						unresolved.Add(name);
					}
				}
				lock (m_Lock)
					m_Unresolved = unresolved;
			}
			while (m_SearchAgain && !m_Stopping);
		}
		catch (ObjectDisposedException)
		{
		}
		catch (InvalidOperationException)
		{
		}
		finally
		{
			lock (m_Lock)
				m_SearchThread = null;
			if (!m_Stopping)
			{
				Raise(LocatorDidFinish);
				m_Events.Fire(EventSearchFinished, this, EventArgs.Empty);
				if (located)
					m_Events.Fire(EventAssembliesLocated, this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Works out again, at once, which missing assemblies the search paths do not hold.
	/// </summary>
	public void Resolve()
	{
		List<string> unresolved = new List<string>();
		foreach (string name in m_Engine.MissingAssemblies)
		{
			if (m_Engine.LocateAssembly(name) == null)
				unresolved.Add(name);
		}
		lock (m_Lock)
			m_Unresolved = unresolved;
	}

	/// <summary>
	/// Notes missing assemblies that have been located, to be loaded when the user accepts them.
	/// </summary>
	public void ResumeLoadingOfAssemblies(IEnumerable<string> fullNames)
	{
		lock (m_Lock)
		{
			foreach (string name in fullNames)
				m_Located[name] = true;
		}
		Raise(AssemblyResolutionsStarted);
	}

	/// <summary>
	/// The user chose (add false) not to be asked about the assembly again, or (add true) to be asked.
	/// </summary>
	public void AddRemoveFilter(string fullName, bool add)
	{
		lock (m_Lock)
		{
			if (add)
				m_Ignored.Remove(fullName);
			else
				m_Ignored[fullName] = true;
		}
	}

	#endregion

	#region Prompting

	/// <summary>
	/// Whether the user should be asked to locate missing assemblies before the next analysis: some
	/// are missing that the user has not chosen to ignore.
	/// </summary>
	public bool EnsureAnalysisIsRunning()
	{
		return CountAskable() > 0;
	}

	private int CountAskable()
	{
		int count = 0;
		lock (m_Lock)
		{
			foreach (string name in m_Unresolved)
			{
				if (!m_Ignored.ContainsKey(name))
					count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Asks the user whether to locate the missing assemblies now. Returns true when some were
	/// located, so the analysis should be done again; declining ignores them from then on.
	/// </summary>
	public bool Start(IWin32Window owner)
	{
		int count = CountAskable();
		if (count == 0)
			return false;
		DialogResult answer = MessageBox.Show(owner,
			string.Format("{0} assemblies referenced by the loaded assemblies could not be found, so the analysis may be incomplete.\r\n\r\nDo you want to locate them now?", count),
			"Exception Hunter", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		if (answer == DialogResult.Yes)
			return LocateAssemblies(owner);
		foreach (string name in GetUnresolvedAssemblies())
			AddRemoveFilter(name, false);
		return false;
	}

	/// <summary>
	/// Shows the Locate dialog. Returns true when the user accepted it with assemblies located.
	/// </summary>
	public bool LocateAssemblies(IWin32Window owner)
	{
		lock (m_Lock)
			m_Located.Clear();
		using (LocatorForm form = new LocatorForm())
		{
			form.ResolvedIcon = m_LoadedImage;
			form.UnresolvedIcon = m_UnresolvedImage;
			form.Engine = this;
			m_Locating = true;
			DialogResult result = form.ShowDialog(owner);
			m_Locating = false;
			if (result != DialogResult.OK)
				return false;
		}
		lock (m_Lock)
			return m_Located.Count > 0;
	}

	/// <summary>
	/// Lets the user pick the file of a missing assembly. A file that holds that assembly has its
	/// folder added to the search paths; otherwise the user is told why it was refused.
	/// </summary>
	public bool QueueLocation(string fullName, IWin32Window owner, bool silent)
	{
		string path;
		using (OpenFileDialog dialog = new OpenFileDialog())
		{
			dialog.Title = string.Format(LocatorStrings.OpenDialogTitleText, AssemblyNameReference.Parse(fullName).Name);
			dialog.Filter = "DLLs (*.dll) and executables (*.exe)|*.dll;*.exe";
			dialog.CheckFileExists = true;
			if (dialog.ShowDialog(owner) != DialogResult.OK)
				return false;
			path = dialog.FileName;
		}
		string error = CheckAssemblyFile(path, fullName);
		if (error != null)
		{
			if (!silent)
				MessageBox.Show(owner, error, "Exception Hunter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}
		AddSearchPath(Path.GetDirectoryName(Path.GetFullPath(path)));
		Resolve();
		Raise(AssemblyResolutionsStarted);
		return true;
	}

	/// <summary>
	/// Null when the file holds the assembly with the given full name; otherwise why it does not.
	/// </summary>
	internal static string CheckAssemblyFile(string path, string fullName)
	{
		AssemblyDefinition assembly;
		try
		{
			assembly = AssemblyDefinition.ReadAssembly(path);
		}
		catch (BadImageFormatException)
		{
			return string.Format(LocatorStrings.NotAnAssemblyText, path);
		}
		catch (IOException ex)
		{
			return string.Format(LocatorStrings.CannotReadAssemblyText, path, ex.Message);
		}
		catch (UnauthorizedAccessException ex)
		{
			return string.Format(LocatorStrings.CannotReadAssemblyText, path, ex.Message);
		}
		catch (Exception ex)
		{
			return string.Format(LocatorStrings.CouldNotLoadAssemblyText, path, ex.Message);
		}
		using (assembly)
		{
			AssemblyNameReference wanted = AssemblyNameReference.Parse(fullName);
			AssemblyNameDefinition found = assembly.Name;
			if (!string.Equals(found.Name, wanted.Name, StringComparison.OrdinalIgnoreCase) ||
				(wanted.Version != null && wanted.Version != new Version(0, 0, 0, 0) && found.Version != wanted.Version))
			{
				return string.Format(LocatorStrings.NotTheRightAssemblyText, path, found.FullName, fullName);
			}
		}
		return null;
	}

	private void AddSearchPath(string folder)
	{
		List<string> paths = new List<string>(m_Engine.SearchPaths);
		foreach (string existing in paths)
		{
			if (string.Equals(existing, folder, StringComparison.OrdinalIgnoreCase))
				return;
		}
		paths.Add(folder);
		m_Engine.SetSearchPaths(paths);
	}

	#endregion

	private void Raise(EventHandler handler)
	{
		if (handler != null)
			handler(this, EventArgs.Empty);
	}

	public void Dispose()
	{
		Thread search;
		lock (m_Lock)
		{
			if (m_Disposed)
				return;
			m_Disposed = true;
			search = m_SearchThread;
		}
		m_Engine.ProcessingFinished -= m_ProcessingFinishedHandler;
		if (search != null && search.IsAlive)
		{
			m_Stopping = true;
			try
			{
				search.Join(5000);
			}
			finally
			{
				m_Stopping = false;
			}
		}
	}
}
