/*
 * Wraps an assembly context and an exception-analysis engine in one session that loads assemblies,
 * answers type and method queries, computes the exceptions a method can throw and manages on-disk
 * caches. Loading goes through the context. Its AssemblyLoaded callback records each assembly for
 * precomputed-signature loading and, when no valid search index is on disk, queues it for a
 * background indexer thread. That thread and callers share the index map and queue under
 * indexLock. Dispose nulls the queue to stop the thread and clears the context, after which most
 * public members throw ObjectDisposedException.
 */
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

internal sealed class EngineSession : IEngineSession, IDisposable
{
	/// <summary>
	/// User-controlled filter that excludes a method when its assembly's full name, its class or
	/// the method itself was recorded; otherwise it returns Default.
	/// </summary>
	private sealed class MethodFilter : IMethodFilter
	{
		/// <summary>
		/// Assembly full names are compared with string.Equals, so matching is ordinal and
		/// case-sensitive; duplicate entries are kept and only add iterations.
		/// </summary>
		private readonly List<string> filteredAssemblies = new List<string>();

		private readonly List<IClass> filteredClasses = new List<IClass>();

		private readonly List<IClassMethod> filteredMethods = new List<IClassMethod>();

		public MethodFilterResult FilterMethod(IClassMethod method)
		{
			// Checks run in the order assembly, class, method, and the first match returns at
			// once; each list is scanned linearly, so cost grows with the number of recorded
			// entries.
			if (this.filteredAssemblies.Count > 0)
			{
				string assemblyName = method.Class.AssemblyName;
				foreach (string filteredAssembly in this.filteredAssemblies)
				{
					if (filteredAssembly.Equals(assemblyName))
					{
						return MethodFilterResult.DoNotProcess;
					}
				}
			}
			if (this.filteredClasses.Count > 0)
			{
				IClass methodClass = method.Class;
				foreach (IClass filteredClass in this.filteredClasses)
				{
					if (filteredClass.Equals(methodClass))
					{
						return MethodFilterResult.DoNotProcess;
					}
				}
			}
			if (this.filteredMethods.Count > 0)
			{
				foreach (IClassMethod filteredMethod in this.filteredMethods)
				{
					if (filteredMethod.Equals(method))
					{
						return MethodFilterResult.DoNotProcess;
					}
				}
			}
			return MethodFilterResult.Default;
		}

		public void RecordFilteredAssembly(IAssembly assembly)
		{
			this.filteredAssemblies.Add(assembly.FullName);
		}

		public void RecordFilteredClass(IClass cls)
		{
			this.filteredClasses.Add(cls);
		}

		public void RecordFilteredMethod(IClassMethod method)
		{
			this.filteredMethods.Add(method);
		}
	}

	private IAssemblyContext context;

	/// <summary>
	/// Framework directories set by LoadFramework; UpdateSearchPaths puts them ahead of the user's
	/// searchPaths in the context's list.
	/// </summary>
	private List<string> frameworkPaths;

	private List<string> searchPaths;

	/// <summary>
	/// ResetState replaces this object, so anything that must survive a reset (options, message
	/// target, filters) is kept in session fields and applied again.
	/// </summary>
	private ExceptionAnalysis engine;

	private readonly IOptions options;

	private readonly IAssemblyLoader pathLoader;

	private readonly IAssemblyLoader gacLoader;

	private bool searchGac;

	/// <summary>
	/// Every registered filter with its priority, in registration order, kept so that ResetState
	/// can set them all on a fresh engine.
	/// </summary>
	private readonly List<KeyValuePair<IMethodFilter, int>> methodFilters = new List<KeyValuePair<IMethodFilter, int>>();

	/// <summary>
	/// Receives FilterAssembly, FilterClass and FilterMethod calls; it is registered once in the
	/// constructor, so later recordings take effect without registering it again.
	/// </summary>
	private readonly MethodFilter userFilter = new MethodFilter();

	/// <summary>
	/// Its Enabled flag is copied from AnalysisOptions.IgnoreChattyClasses before each analysis.
	/// </summary>
	private readonly FrameworkMethodFilter chattyClassFilter = new FrameworkMethodFilter();

	/// <summary>
	/// Cache for GetDebugInformationForClass keyed by assembly name; a null value records that no
	/// symbols were found, and the dictionary itself is set to null by Dispose.
	/// </summary>
	private Dictionary<string, IDebugInformation> debugInformation = new Dictionary<string, IDebugInformation>();

	private IMessageTarget messageTarget;

	/// <summary>
	/// Loaded search indexes keyed by assembly full name, read and written only while indexLock is
	/// held.
	/// </summary>
	private readonly Dictionary<string, IMatchStore> searchIndexes = new Dictionary<string, IMatchStore>();

	/// <summary>
	/// Guards searchIndexes, indexQueue and queuedAssemblies, and is the monitor the indexer thread
	/// waits on.
	/// </summary>
	private readonly object indexLock = new object();

	/// <summary>
	/// Assemblies waiting to be indexed; null means the session was disposed and tells the indexer
	/// thread to exit.
	/// </summary>
	private Queue<IAssembly> indexQueue = new Queue<IAssembly>();

	/// <summary>
	/// Full names ever queued, so each assembly is queued at most once per session, even when its
	/// index build fails.
	/// </summary>
	private readonly Dictionary<string, bool> queuedAssemblies = new Dictionary<string, bool>();

	/// <summary>
	/// Names loaded since precomputed signatures were last read; LoadCache and RefreshCache pass
	/// them to SignatureCache.LoadPrecomputed and then clear the list.
	/// </summary>
	private readonly List<string> loadedAssemblyNames = new List<string>();

	/// <summary>
	/// Set by LoadCache; while true, the next RefreshCache reads precomputed data for the
	/// assemblies loaded in between and then resets it.
	/// </summary>
	private bool cacheLoaded;

	private EventHandler<NewAssemblyEventArgs> newAssemblyLoaded;

	private EventHandler<NewAssemblyEventArgs> loadingAssembly;

	private EventHandler searchIndexUpdated;

	public event EventHandler<NewAssemblyEventArgs> NewAssemblyLoaded
	{
		// Synchronized accessors lock on the session instance, so concurrent subscribe and
		// unsubscribe calls do not lose handlers.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.newAssemblyLoaded = (EventHandler<NewAssemblyEventArgs>)Delegate.Combine(this.newAssemblyLoaded, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.newAssemblyLoaded = (EventHandler<NewAssemblyEventArgs>)Delegate.Remove(this.newAssemblyLoaded, value);
		}
	}

	public event EventHandler<NewAssemblyEventArgs> LoadingAssembly
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.loadingAssembly = (EventHandler<NewAssemblyEventArgs>)Delegate.Combine(this.loadingAssembly, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.loadingAssembly = (EventHandler<NewAssemblyEventArgs>)Delegate.Remove(this.loadingAssembly, value);
		}
	}

	public IMessageTarget MessageTarget
	{
		get
		{
			return this.messageTarget;
		}
		set
		{
			this.messageTarget = value;
			// Forwarded at once so the current engine reports through the new target; ResetState
			// repeats this for a replacement engine.
			this.engine.SetMessageDelegate(this.messageTarget);
		}
	}

	public event EventHandler SearchIndexUpdated
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			this.searchIndexUpdated = (EventHandler)Delegate.Combine(this.searchIndexUpdated, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			this.searchIndexUpdated = (EventHandler)Delegate.Remove(this.searchIndexUpdated, value);
		}
	}

	public EngineSession()
	{
		// Order matters: the context gets options before loaders are added, the engine needs the
		// context's type provider, and AddMethodFilter requires both a live context and an engine.
		this.options = new EngineOptions();
		this.context = new IAssemblyContext();
		this.context.Options = this.options;
		this.context.AssemblyLoaded += new AssemblyLoadedHandler(this.OnAssemblyLoaded);
		this.context.AddLoadingHandler(new EventHandler<NewAssemblyEventArgs>(this.OnLoadingAssembly));
		this.pathLoader = new PathAssemblyLoader();
		// The path loader is added before the GAC loader, and SearchGac later removes or re-adds
		// only the GAC loader.
		this.gacLoader = new GacAssemblyLoader(new PathAssemblyLoader());
		this.context.AddLoader(this.pathLoader);
		this.context.AddLoader(this.gacLoader);
		this.searchGac = true;
		this.engine = new ExceptionAnalysis(this.context.GetTypeProvider());
		this.engine.Options = this.options;
		// Registering both filters through AddMethodFilter puts them in methodFilters, so
		// ResetState applies them again with their priorities of -1 and -2.
		this.AddMethodFilter(this.userFilter, -1);
		this.AddMethodFilter(this.chattyClassFilter, -2);
		// A background thread does not keep the process alive; it blocks on indexLock until
		// OnAssemblyLoaded queues work or Dispose nulls the queue.
		Thread thread = new Thread(new ThreadStart(this.IndexAssemblies));
		thread.IsBackground = true;
		thread.SetApartmentState(ApartmentState.STA);
		thread.Name = "Assembly indexer";
		thread.Start();
	}

	/// <summary>
	/// A second call throws because context is already null. Cached debug information and search
	/// indexes are disposed before the context, and the queue is nulled and pulsed under the lock
	/// so the waiting indexer thread wakes and returns.
	/// </summary>
	public void Dispose()
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		foreach (IDebugInformation information in this.debugInformation.Values)
		{
			if (information != null)
			{
				information.Dispose();
			}
		}
		this.debugInformation = null;
		this.context.AssemblyLoaded -= new AssemblyLoadedHandler(this.OnAssemblyLoaded);
		this.context.RemoveLoadingHandler(new EventHandler<NewAssemblyEventArgs>(this.OnLoadingAssembly));
		foreach (IMatchStore store in this.searchIndexes.Values)
		{
			IDisposable disposable = store as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		this.searchIndexes.Clear();
		this.context.Dispose();
		this.engine = null;
		this.context = null;
		lock (this.indexLock)
		{
			this.indexQueue = null;
			Monitor.PulseAll(this.indexLock);
		}
	}

	/// <summary>
	/// Rebuilds the context's list from scratch: framework directories first, then user paths,
	/// skipping either list when it is null.
	/// </summary>
	private void UpdateSearchPaths()
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		this.context.GetSearchPaths().Clear();
		if (this.frameworkPaths != null)
		{
			foreach (string path in this.frameworkPaths)
			{
				this.context.GetSearchPaths().Add(path);
			}
		}
		if (this.searchPaths != null)
		{
			foreach (string path in this.searchPaths)
			{
				this.context.GetSearchPaths().Add(path);
			}
		}
	}

	/// <summary>
	/// A null directory list means the version is not installed and raises
	/// FrameworkNotInstalledException. References are resolved once, after every framework assembly
	/// has been loaded by name, not after each one.
	/// </summary>
	public void LoadFramework(NetFrameworkVersion frameworkVersion)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		IEnumerable<string> directories = NetFrameworkPaths.GetFrameworkDirectories(frameworkVersion);
		if (directories == null)
		{
			throw new FrameworkNotInstalledException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.FrameworkNotInstalled(), new object[]
			{
				NetFrameworkPaths.GetFrameworkVersionName(frameworkVersion)
			}));
		}
		this.frameworkPaths = new List<string>(directories);
		this.UpdateSearchPaths();
		foreach (string assemblyName in NetFrameworkPaths.GetFrameworkAssemblyNames(frameworkVersion))
		{
			this.context.LoadAssembly(assemblyName);
		}
		this.context.ResolveReferences();
	}

	/// <summary>
	/// A null argument clears the user paths; otherwise the sequence is copied, so later changes to
	/// the caller's collection have no effect.
	/// </summary>
	public void SetSearchPaths(IEnumerable<string> searchPaths)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		this.searchPaths = null;
		if (searchPaths != null)
		{
			this.searchPaths = new List<string>(searchPaths);
		}
		this.UpdateSearchPaths();
	}

	/// <summary>
	/// Returns null when no user paths are set, otherwise a read-only view of the stored copy.
	/// </summary>
	public IEnumerable<string> SearchPaths
	{
		get
		{
			IEnumerable<string> result;
			if (this.searchPaths == null)
			{
				result = null;
			}
			else
			{
				result = this.searchPaths.AsReadOnly();
			}
			return result;
		}
	}

	public bool SearchGac
	{
		get
		{
			return this.searchGac;
		}
		set
		{
			if (this.context == null)
			{
				throw new ObjectDisposedException("EngineSession");
			}
			// Acts only on a change, so the GAC loader is never added to the context twice or
			// removed when it is absent.
			if (this.searchGac != value)
			{
				this.searchGac = value;
				if (this.searchGac)
				{
					this.context.AddLoader(this.gacLoader);
					return;
				}
				this.context.RemoveLoader(this.gacLoader);
			}
		}
	}

	public IAssembly LoadAssemblyFromFile(string filename)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		// ResolveReferences runs after each single load, so the new assembly's references are
		// processed before it is returned.
		IAssembly assembly = this.context.LoadAssemblyFromFile(filename);
		this.context.ResolveReferences();
		return assembly;
	}

	public IAssembly LoadAssembly(string fullName)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		IAssembly assembly = this.context.LoadAssembly(fullName);
		this.context.ResolveReferences();
		return assembly;
	}

	public IEnumerable<string> MissingAssemblies
	{
		get
		{
			if (this.context == null)
			{
				throw new ObjectDisposedException("EngineSession");
			}
			return this.context.GetMissingAssemblies();
		}
	}

	public IOptions AnalysisOptions
	{
		get
		{
			return this.options;
		}
	}

	/// <summary>
	/// Updates the context cache first. If LoadCache has run since the last refresh, it also loads
	/// precomputed signatures for assemblies loaded in between, then clears the flag and the name
	/// list so this happens only once.
	/// </summary>
	public void RefreshCache()
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		this.context.UpdateCache();
		if (this.cacheLoaded)
		{
			SignatureCache signatureCache = new SignatureCache();
			signatureCache.LoadPrecomputed(this.loadedAssemblyNames, this.engine.Analyzer, this.context);
			this.cacheLoaded = false;
			this.loadedAssemblyNames.Clear();
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Loads precomputed signatures for every assembly loaded so far, then sets cacheLoaded so the
	/// next RefreshCache covers assemblies loaded after this call.
	/// </summary>
	public void LoadCache()
	{
		SignatureCache signatureCache = new SignatureCache();
		signatureCache.LoadPrecomputed(this.loadedAssemblyNames, this.engine.Analyzer, this.context);
		this.loadedAssemblyNames.Clear();
		System.GC.Collect();
		this.cacheLoaded = true;
	}

	/// <summary>
	/// Writes the analyzer's current signature data through SignatureCache.SavePrecomputed.
	/// </summary>
	public void SaveCache()
	{
		SignatureCache signatureCache = new SignatureCache();
		signatureCache.SavePrecomputed(this.engine.Analyzer, this.context);
		System.GC.Collect();
	}

	public ICollection<IAssembly> LoadedAssemblies
	{
		get
		{
			if (this.context == null)
			{
				throw new ObjectDisposedException("EngineSession");
			}
			return this.context.GetLoadedAssemblies();
		}
	}

	public IAssembly this[string assemblyName]
	{
		get
		{
			if (this.context == null)
			{
				throw new ObjectDisposedException("EngineSession");
			}
			return this.context.GetAssembly(assemblyName);
		}
	}

	public bool IsAssemblyLoaded(string assemblyName)
	{
		return this.context.IsAssemblyLoaded(assemblyName);
	}

	public IClass GetClassWithFullName(string className)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		// A name that resolves to a non-class type raises TypeNotFoundException, the same as an
		// unknown name.
		IClass iClass = this.context.TypeWithName(className) as IClass;
		if (iClass != null)
		{
			return iClass;
		}
		throw new TypeNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.TypeNotFound(), new object[]
		{
			className
		}));
	}

	public string LocateAssembly(string fullName)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		return this.context.LocateAssembly(fullName);
	}

	/// <summary>
	/// Replaces the engine and so discards its analysis state, then applies the options, the
	/// message target and every filter again in the original registration order with the original
	/// priorities.
	/// </summary>
	public void ResetState()
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		this.engine = new ExceptionAnalysis(this.context.GetTypeProvider());
		this.engine.Options = this.options;
		this.engine.SetMessageDelegate(this.messageTarget);
		foreach (KeyValuePair<IMethodFilter, int> keyValuePair in this.methodFilters)
		{
			this.engine.SetMethodFilter(keyValuePair.Key, keyValuePair.Value);
		}
	}

	internal void ApplyChattyClassOptions()
	{
		this.chattyClassFilter.Enabled = this.AnalysisOptions.IgnoreChattyClasses;
	}

	/// <summary>
	/// RefreshCache runs first so precomputed signatures for newly loaded assemblies reach the
	/// analyzer. Methods that are not IMethodReference are rejected. The chatty filter is synced
	/// before analysis, and dirty entries in the shared ExceptionCache are flushed before the
	/// result is wrapped.
	/// </summary>
	public IThrownExceptions CalculateExceptionsThrownByMethod(IClassMethod method)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (method == null)
		{
			throw new ArgumentNullException("method", ExceptionMessages.MethodNull());
		}
		this.RefreshCache();
		IMethodReference methodReference = method as IMethodReference;
		if (methodReference == null)
		{
			throw new InvalidOperationException(ExceptionMessages.MethodNotAnalysable());
		}
		this.chattyClassFilter.Enabled = this.AnalysisOptions.IgnoreChattyClasses;
		IEnumerable<ExceptionValue> exceptions = this.engine.GetExceptionsForMethod(methodReference);
		ExceptionCache.GetInstance().FlushDirty();
		return new ThrownExceptions(exceptions, method, this.context.GetTypeProvider());
	}

	/// <summary>
	/// Recorded before being set on the engine so it survives ResetState; duplicates are not
	/// removed, so the same filter added twice is set twice on every reset.
	/// </summary>
	public void AddMethodFilter(IMethodFilter filter, int priority)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		this.methodFilters.Add(new KeyValuePair<IMethodFilter, int>(filter, priority));
		this.engine.SetMethodFilter(filter, priority);
	}

	/// <summary>
	/// Recording into userFilter is enough because that filter instance is already registered with
	/// the engine.
	/// </summary>
	public void FilterAssembly(IAssembly assembly)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (assembly == null)
		{
			throw new ArgumentNullException("assembly", ExceptionMessages.FilterAssemblyNull());
		}
		this.userFilter.RecordFilteredAssembly(assembly);
	}

	public void FilterClass(IClass cls)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (cls == null)
		{
			throw new ArgumentNullException("cls", ExceptionMessages.FilterClassNull());
		}
		this.userFilter.RecordFilteredClass(cls);
	}

	public void FilterMethod(IClassMethod method)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (method == null)
		{
			throw new ArgumentNullException("method", ExceptionMessages.FilterMethodNull());
		}
		this.userFilter.RecordFilteredMethod(method);
	}

	/// <summary>
	/// Input that is not an IType gives an empty array, and subclasses that are not IClass are left
	/// out of the result.
	/// </summary>
	public IClass[] SubclassesOfClass(IClass @class)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		IType type = @class as IType;
		if (type == null)
		{
			return new IClass[0];
		}
		List<IClass> list = new List<IClass>();
		foreach (IType subclass in this.context.GetTypeProvider().SubclassesOf(type))
		{
			IClass item = subclass as IClass;
			if (item != null)
			{
				list.Add(item);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Input that is not an IMethodReference gives an empty array, and implementations that are not
	/// IClassMethod are left out.
	/// </summary>
	public IClassMethod[] ImplementationsOfMethod(IClassMethod classMethod)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		IMethodReference methodReference = classMethod as IMethodReference;
		if (methodReference == null)
		{
			return new IClassMethod[0];
		}
		List<IClassMethod> list = new List<IClassMethod>();
		foreach (IMethodReference implementation in this.context.GetTypeProvider().ImplementationsOf(methodReference))
		{
			IClassMethod item = implementation as IClassMethod;
			if (item != null)
			{
				list.Add(item);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Not cached: each call builds a new DebugInformation that the session does not track, so
	/// neither Dispose nor DisposeDebugInformationForClasses disposes it.
	/// </summary>
	public IDebugInformation GetDebugInformationForAssembly(IAssembly assembly)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (assembly == null)
		{
			throw new ArgumentNullException("assembly", ExceptionMessages.AssemblyNull());
		}
		string text = this.context.FindSymbolFile(assembly.FullName);
		if (text == null)
		{
			throw new NoDebugInformationException(assembly.FullName, string.Format(CultureInfo.InvariantCulture, ExceptionMessages.NoDebugInformation(), new object[]
			{
				assembly.FullName
			}));
		}
		return new DebugInformation(assembly, text);
	}

	/// <summary>
	/// Results are cached per assembly name, including negative ones. A missing symbol file or a
	/// NoDebugInformationException stores null, so later calls for any class of that assembly
	/// return null without searching again until DisposeDebugInformationForClasses clears the
	/// cache.
	/// </summary>
	public IDebugInformation GetDebugInformationForClass(IClass @class)
	{
		if (this.context == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (this.debugInformation == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		if (@class == null)
		{
			throw new ArgumentNullException("class", ExceptionMessages.ClassNull());
		}
		string text = @class.AssemblyName;
		IDebugInformation iDebugInformation;
		if (this.debugInformation.TryGetValue(text, out iDebugInformation))
		{
			return iDebugInformation;
		}
		string text2 = this.context.FindSymbolFile(text);
		try
		{
			if (text2 == null)
			{
				iDebugInformation = null;
			}
			else
			{
				iDebugInformation = new DebugInformation(this.context.GetAssembly(text), text2);
			}
		}
		catch (NoDebugInformationException)
		{
			iDebugInformation = null;
		}
		return this.debugInformation[text] = iDebugInformation;
	}

	/// <summary>
	/// Disposes every cached entry and empties the cache; unlike Dispose, it leaves the dictionary
	/// in place so the session stays usable.
	/// </summary>
	public void DisposeDebugInformationForClasses()
	{
		if (this.debugInformation == null)
		{
			throw new ObjectDisposedException("EngineSession");
		}
		foreach (KeyValuePair<string, IDebugInformation> keyValuePair in this.debugInformation)
		{
			if (keyValuePair.Value != null)
			{
				keyValuePair.Value.Dispose();
			}
		}
		this.debugInformation.Clear();
		System.GC.Collect();
	}

	/// <summary>
	/// CouldNotAnalyseMethod needs 3 arguments and UnexpectedException needs 1. For example, 2
	/// items for CouldNotAnalyseMethod make arguments[2] throw IndexOutOfRangeException, which is
	/// rethrown as InvalidOperationException with ErrorArgumentsMissing. Any other error value
	/// falls through to the UnknownError throw.
	/// </summary>
	public static string FormatEngineError(EngineError error, object[] arguments)
	{
		string result;
		try
		{
			switch (error)
			{
			case EngineError.CouldNotAnalyseMethod:
				result = string.Format(CultureInfo.InvariantCulture, Errors.CouldNotAnalyseMethod, new object[]
				{
					arguments[0],
					arguments[1],
					arguments[2]
				});
				return result;
			case EngineError.UnexpectedException:
				result = string.Format(CultureInfo.InvariantCulture, Errors.UnexpectedException, new object[]
				{
					arguments[0]
				});
				return result;
			}
		}
		catch (IndexOutOfRangeException innerException)
		{
			throw new InvalidOperationException(ExceptionMessages.ErrorArgumentsMissing(), innerException);
		}
		throw new InvalidOperationException(ExceptionMessages.UnknownError());
	}

	/// <summary>
	/// Both NoMethodImplementationLoaded variants read 4 arguments; the other three warnings read
	/// none. Short arrays and unknown values are turned into InvalidOperationException the same way
	/// as in FormatEngineError.
	/// </summary>
	public static string FormatEngineWarning(EngineWarning warning, object[] arguments)
	{
		string result;
		try
		{
			switch (warning)
			{
			case EngineWarning.FilterAfterFunctionCall:
				result = string.Format(CultureInfo.InvariantCulture, Warnings.FilterAfterFunctionCall(), new object[0]);
				return result;
			case EngineWarning.NoMethodImplementationLoaded:
				result = string.Format(CultureInfo.InvariantCulture, Warnings.NoMethodImplementationLoaded(), new object[]
				{
					arguments[0],
					arguments[1],
					arguments[2],
					arguments[3]
				});
				return result;
			case EngineWarning.NoMethodImplementationLoadedGeneric:
				result = string.Format(CultureInfo.InvariantCulture, Warnings.NoMethodImplementationLoadedGeneric(), new object[]
				{
					arguments[0],
					arguments[1],
					arguments[2],
					arguments[3]
				});
				return result;
			case EngineWarning.UnboundReference:
				result = string.Format(CultureInfo.InvariantCulture, Warnings.UnboundReference(), new object[0]);
				return result;
			case EngineWarning.UnknownTargetForInitObj:
				result = string.Format(CultureInfo.InvariantCulture, Warnings.UnknownTargetForInitObj(), new object[0]);
				return result;
			}
		}
		catch (IndexOutOfRangeException innerException)
		{
			throw new InvalidOperationException(ExceptionMessages.WarningArgumentsMissing(), innerException);
		}
		throw new InvalidOperationException(ExceptionMessages.UnknownWarning());
	}

	/// <summary>
	/// Pairs each loaded assembly with its search index; an assembly whose index is not built yet
	/// or is stale gets null.
	/// </summary>
	public ISessionSearcher GetSessionSearcher()
	{
		List<KeyValuePair<IAssembly, IMatchStore>> list = new List<KeyValuePair<IAssembly, IMatchStore>>();
		foreach (IAssembly current in this.LoadedAssemblies)
		{
			list.Add(new KeyValuePair<IAssembly, IMatchStore>(current, this.TryLoadSearchIndex(current)));
		}
		return new AssemblyIndexSearcher(list);
	}

	public static string GetSearchIndexPath(IAssembly assembly)
	{
		return CacheLocator.GetCachePath(assembly.FullName, "cache", "SearchIndex");
	}

	/// <summary>
	/// Re-entering indexLock from OnAssemblyLoaded, which already holds it, works because Monitor
	/// locks are reentrant. A missing file, an IOException on open or a header mismatch returns
	/// null without caching, so a later call reads the disk again. Only a matching file is cached,
	/// and the session disposes it in Dispose.
	/// </summary>
	public IMatchStore TryLoadSearchIndex(IAssembly assembly)
	{
		lock (this.indexLock)
		{
			IMatchStore existing;
			if (this.searchIndexes.TryGetValue(assembly.FullName, out existing))
			{
				return existing;
			}
			AssemblyNode node = new AssemblyNode(this, assembly);
			string path = EngineSession.GetSearchIndexPath(assembly);
			if (!File.Exists(path))
			{
				return null;
			}
			Stream stream = null;
			CacheFile cacheFile;
			try
			{
				stream = new FileStream(path, FileMode.Open, FileAccess.Read);
				cacheFile = new CacheFile(stream);
			}
			catch (IOException)
			{
				if (stream != null)
				{
					stream.Close();
				}
				return null;
			}
			catch (InvalidOperationException)
			{
				// A bad index header: the index is built again.
				stream.Close();
				return null;
			}
			catch
			{
				if (stream != null)
				{
					stream.Close();
				}
				// Any other failure closes the stream and propagates unchanged.
				throw;
			}
			// Both the signature and the version computed for the loaded assembly must equal those
			// stored in the file; otherwise the file is released and treated as absent.
			if (!node.Signature.Equals(cacheFile.Signature) || !node.Version.Equals(cacheFile.Version))
			{
				cacheFile.Dispose();
				return null;
			}
			this.searchIndexes[assembly.FullName] = cacheFile;
			return cacheFile;
		}
	}

	/// <summary>
	/// Waits under indexLock until the queue has work or is null, dequeues one assembly and builds
	/// its index outside the lock so threads loading assemblies are not blocked. The index is only
	/// written to disk; the next TryLoadSearchIndex call loads it into searchIndexes.
	/// </summary>
	private void IndexAssemblies()
	{
		while (true)
		{
			IAssembly assembly;
			lock (this.indexLock)
			{
				while (this.indexQueue != null && this.indexQueue.Count == 0)
				{
					Monitor.Wait(this.indexLock);
				}
				if (this.indexQueue == null)
				{
					return;
				}
				assembly = this.indexQueue.Dequeue();
			}
			if (assembly == null)
			{
				continue;
			}
			string path = EngineSession.GetSearchIndexPath(assembly);
			if (path == null)
			{
				continue;
			}
			// A ThreadAbortException is caught without logging or deleting the file, and the
			// runtime raises it again at the end of that catch, so the thread still ends.
			try
			{
				AssemblyNode node = new AssemblyNode(this, assembly);
				SearchCache searchCache = new SearchCache(node.Signature, node.Version);
				SuffixTreeBuilder builder = new SuffixTreeBuilder(searchCache);
				builder.BuildFromTree(node);
				CacheFile.Save(searchCache, path);
				// Handler exceptions are swallowed so a failing subscriber cannot send control to
				// the outer catch, which would delete the index that was just saved.
				try
				{
					if (this.searchIndexUpdated != null)
					{
						this.searchIndexUpdated(this, EventArgs.Empty);
					}
				}
				catch
				{
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception exception)
			{
				// Logs the failure and deletes any file written for this assembly, so no partial
				// index is left; an IOException during the delete is ignored.
				Console.Out.WriteLine("Indexing failed: {0}", exception);
				try
				{
					if (File.Exists(path))
					{
						File.Delete(path);
					}
				}
				catch (IOException)
				{
				}
			}
		}
	}

	/// <summary>
	/// Relays the context's event with the session as sender and a fresh args object.
	/// </summary>
	private void OnLoadingAssembly(object sender, NewAssemblyEventArgs e)
	{
		if (this.loadingAssembly != null)
		{
			this.loadingAssembly(this, new NewAssemblyEventArgs(e.FullName, e.Filename));
		}
	}

	internal ExceptionAnalysis GetAnalysisEngine()
	{
		return this.engine;
	}

	internal ITypeProvider GetTypeProvider()
	{
		return this.context.GetTypeProvider();
	}

	/// <summary>
	/// Records the source path in the shared ExceptionCache, raises NewAssemblyLoaded, then under
	/// the lock queues the assembly when no valid index loads and it was never queued before, and
	/// wakes the indexer. The name is added for the next precomputed load, and SearchIndexUpdated
	/// is raised on every load.
	/// </summary>
	private void OnAssemblyLoaded(object sender, IAssembly assembly)
	{
		if (assembly.FileName != null)
		{
			ExceptionCache.GetInstance().SetSourcePath(assembly.FullName, assembly.FileName);
		}
		if (this.newAssemblyLoaded != null)
		{
			this.newAssemblyLoaded(this, new NewAssemblyEventArgs(assembly.FullName, assembly.FileName));
		}
		lock (this.indexLock)
		{
			if (this.TryLoadSearchIndex(assembly) == null && !this.queuedAssemblies.ContainsKey(assembly.FullName))
			{
				this.queuedAssemblies[assembly.FullName] = true;
				this.indexQueue.Enqueue(assembly);
				Monitor.PulseAll(this.indexLock);
			}
			this.loadedAssemblyNames.Add(assembly.FullName);
		}
		if (this.searchIndexUpdated != null)
		{
			this.searchIndexUpdated(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Clears the in-memory ExceptionCache, then deletes .precomputed and .boring files (extension
	/// compared case-insensitively) from the Precomputed folder, keeping search index files. With
	/// no cache root or no Precomputed folder it returns first, and the in-memory cache is left as
	/// it is.
	/// </summary>
	public void ClearCache()
	{
		string text = CacheLocator.GetCacheRoot();
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		text = Path.Combine(text, "Precomputed");
		if (!Directory.Exists(text))
		{
			return;
		}
		ExceptionCache.GetInstance().ClearAll();
		string[] files = Directory.GetFiles(text);
		for (int i = 0; i < files.Length; i++)
		{
			string text2 = files[i];
			string extension = Path.GetExtension(text2);
			if (!string.IsNullOrEmpty(extension))
			{
				extension = extension.ToLowerInvariant();
				if (extension == ".precomputed" || extension == ".boring")
				{
					File.Delete(text2);
				}
			}
		}
	}

	/// <summary>
	/// Deletes .precomputed, .boring and .cache files in the Precomputed and SearchIndex folders
	/// whose last access is older than maxTime. With maxTime of 7 days, a file last accessed 10
	/// days ago is deleted and one accessed 3 days ago stays. Per-file IO or access errors skip
	/// only that file; such errors while listing end the run silently.
	/// </summary>
	public void PruneCache(TimeSpan maxTime)
	{
		string text = CacheLocator.GetCacheRoot();
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		DateTime now = DateTime.Now;
		try
		{
			string path = Path.Combine(text, "Precomputed");
			string text2 = Path.Combine(text, "SearchIndex");
			if (!Directory.Exists(text))
			{
				return;
			}
			List<string> list = new List<string>();
			if (Directory.Exists(path))
			{
				list.AddRange(Directory.GetFiles(path));
			}
			if (Directory.Exists(text2))
			{
				list.AddRange(Directory.GetFiles(text2));
			}
			foreach (string text3 in list)
			{
				string extension = Path.GetExtension(text3);
				if (!string.IsNullOrEmpty(extension))
				{
					extension = extension.ToLowerInvariant();
					if (extension == ".precomputed" || extension == ".boring" || extension == ".cache")
					{
						try
						{
							if (File.Exists(text3))
							{
								FileInfo fileInfo = new FileInfo(text3);
								TimeSpan timeSpan = now - fileInfo.LastAccessTime;
								if (timeSpan > maxTime)
								{
									File.Delete(text3);
								}
							}
						}
						catch (IOException)
						{
						}
						catch (UnauthorizedAccessException)
						{
						}
					}
				}
			}
		}
		catch (IOException)
		{
		}
		catch (UnauthorizedAccessException)
		{
		}
	}
}
