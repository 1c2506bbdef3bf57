/*
 * Wraps one asynchronous engine session for the GUI, builds on it the helpers that turn engine
 * data into model objects (each is handed this session), and forwards every search-path change to
 * the engine. Assemblies enter through AddSessionAssembliesAndReferences, which adds the chosen
 * files and their direct references, and UpdateAssembliesFromEngine later loads those the engine
 * has since found. GetUnhandledExceptionsFor runs one method's analysis on the engine, publishes
 * the running task for CurrentAnalysisObject, and raises start and stop events around the run.
 * Dispose cancels worker tasks and then disposes the engine session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mono.Cecil;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Shared.Threading;

/// <summary>
/// The GUI's analysis session: the assemblies the user opened (with their references), the search
/// paths, the model objects made from the engine's, and method analysis, all over one asynchronous
/// engine session.
/// </summary>
internal class AnalysisSession : IExceptionHunterSession {

    #region Members

    private readonly IAsyncEngineSession engineSession;
    private readonly ConfigurableThreadPool workerThreads;
    private readonly PortableExecutableFactory peFactory;
    private readonly AssemblySearchPaths searchPaths;
    private readonly SessionAssemblies assemblies;
    private readonly TypeResolver resolver;
    private readonly DotNetObjectResolver objectResolver;
    private readonly MethodCache methodCache;

    /// <summary>
    /// Guards currentTask and currentMethod together, so CurrentAnalysisObject, which may be read
    /// from another thread during an analysis, never sees one of them set without the other.
    /// </summary>
    private readonly object analysisLock = new object();
    private IAsyncTask currentTask;
    private IMethod currentMethod;
    private bool disposed;

    #endregion

    #region Constructor

    internal AnalysisSession(IAsyncEngineSession engineSession) {
        if (null == engineSession) {
            throw new ArgumentNullException("engineSession");
        }
        this.engineSession = engineSession;
        this.workerThreads = new ConfigurableThreadPool();
        this.searchPaths = new AssemblySearchPaths();
        // Removed again in Dispose, so later path changes are not sent to a disposed engine
        // session.
        this.searchPaths.SearchPathsChanged += HandleSearchPathsChanged;
        this.assemblies = new SessionAssemblies();
        this.resolver = new TypeResolver(this);
        this.objectResolver = new DotNetObjectResolver(this);
        this.methodCache = new MethodCache(this);
        this.peFactory = new PortableExecutableFactory(this);
    }

    #endregion

    #region Events

    public event EventHandler<EventArgs> MethodAnalysisStarted;
    public event EventHandler<EventArgs> MethodAnalysisStopped;
    public event EventHandler<EventArgs> AddSessionAssembliesStarted;
    public event EventHandler<EventArgs> AddSessionAssembliesFinished;

    private void Raise(EventHandler<EventArgs> handler) {
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    #endregion

    #region Parts

    public ConfigurableThreadPool WorkerThreads {
        get { return workerThreads; }
    }

    public IPortableExecutableFactory PEFactory {
        get { return peFactory; }
    }

    public IAssemblySearchPaths AssemblySearchPaths {
        get { return searchPaths; }
    }

    public IAsyncEngineSession EngineSession {
        get { return engineSession; }
    }

    public ISessionAssemblies Assemblies {
        get { return assemblies; }
    }

    public IObjectResolver ObjectResolver {
        get { return objectResolver; }
    }

    internal TypeResolver GetResolver() {
        return resolver;
    }

    internal MethodCache GetMethodCache() {
        return methodCache;
    }

    /// <summary>
    /// The one object for the named assembly; the hint is where to look when the engine can't
    /// locate it.
    /// </summary>
    internal IPortableExecutable GetPortableExecutable(string fullName, string hintPathname) {
        // A null or empty name gives null and is not handed to AssemblyNameReference.Parse.
        if (fullName == null || fullName.Length == 0) {
            return null;
        }
        return peFactory.FromReference(AssemblyNameReference.Parse(fullName), hintPathname);
    }

    /// <summary>
    /// Each change of the search paths goes on to the engine.
    /// </summary>
    private void HandleSearchPathsChanged(object sender, EventArgs e) {
        // The whole current list is sent each time, not just the path that changed.
        engineSession.SetSearchPaths(searchPaths.ToArray());
    }

    #endregion

    #region Assemblies

    public int AddSessionAssembliesAndReferences(IEnumerable<string> filenames) {
        CheckDisposed();
        // Finished is raised in the finally block, so it follows Started even when getting a file
        // or adding the list throws.
        Raise(AddSessionAssembliesStarted);
        try {
            List<IPortableExecutable> added = new List<IPortableExecutable>();
            foreach (string filename in filenames) {
                IPortableExecutable pe = peFactory.GetPE(filename);
                // Each file given is marked as user-added, even when it repeats an earlier one; a
                // repeat is not listed twice.
                pe.IsUserAdded = true;
                if (!added.Contains(pe)) {
                    added.Add(pe);
                }
            }
            // The bound is the count of user files taken before references are appended, so only
            // direct references are added. For example, with files A and B, where A references C
            // and C references D, the list ends as A, B, C, without D.
            for (int index = 0, userAdded = added.Count; index < userAdded; index++) {
                IList<IPortableExecutable> references = added[index].GetReferences();
                if (references == null) {
                    continue;
                }
                foreach (IPortableExecutable reference in references) {
                    if (!added.Contains(reference)) {
                        added.Add(reference);
                    }
                }
            }
            return assemblies.Add(added);
        } finally {
            Raise(AddSessionAssembliesFinished);
        }
    }

    /// <summary>
    /// Brings the session's assemblies up to date with the ones the engine has loaded since, such as
    /// missing references the user has located: each gets the engine's file and is loaded.
    /// </summary>
    public void UpdateAssembliesFromEngine() {
        CheckDisposed();
        foreach (IPortableExecutable pe in assemblies) {
            PortableExecutable executable = pe as PortableExecutable;
            if (executable == null) {
                continue;
            }
            string fullName = executable.FullName;
            if (!PortableExecutable.IsAssemblyLoaded(engineSession, fullName)) {
                continue;
            }
            // Only an assembly still unresolved takes its location from the engine's file; one
            // already located keeps its own, and both are then loaded.
            if (executable.Status == PEStatus.Unresolved) {
                executable.SetLocation(engineSession[fullName].FileName);
            }
            executable.Load();
        }
    }

    #endregion

    #region Analysis

    public object CurrentAnalysisObject {
        get {
            CheckDisposed();
            lock (analysisLock) {
                if (currentTask == null) {
                    return null;
                }
                // When the task reports no object of its own, the method being analysed is
                // returned instead.
                return currentTask.CurrentObject ?? currentMethod;
            }
        }
    }

    public IUnhandledExceptionInfoCollection GetUnhandledExceptionsFor(IMethod method) {
        CheckDisposed();
        MethodAdapter adapter = method as MethodAdapter;
        if (adapter == null) {
            throw new ArgumentException("The method was not made by this session.", "method");
        }
        string signature = MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(method);
        IAsyncTask<IThrownExceptions> task = engineSession.CalculateExceptionsThrownByMethodTask(adapter.ClassMethod);
        // Published before MethodAnalysisStarted is raised, so its handlers can already see this
        // analysis through CurrentAnalysisObject.
        lock (analysisLock) {
            currentTask = task;
            currentMethod = method;
        }
        Raise(MethodAnalysisStarted);
        try {
            engineSession.QueueTask(task);
            // The result and exception are read only after this wait on the engine's queued tasks.
            engineSession.WaitForTasks();
            if (task.Exception != null) {
                throw new MethodAnalysisException(string.Format("The method {0} could not be analysed.", signature), task.Exception);
            }
            // A task cancelled before or while it ran is complete, but has no result.
            IThrownExceptions thrown = task.Result;
            if (thrown == null) {
                throw new MethodAnalysisCancelledException(string.Format("The analysis of the method {0} was cancelled.", signature));
            }
            return new UnhandledExceptionInfoCollection(this, thrown);
        } finally {
            // Cleared on every outcome, including a failed or cancelled run, before
            // MethodAnalysisStopped is raised, so afterwards CurrentAnalysisObject returns null.
            lock (analysisLock) {
                currentTask = null;
                currentMethod = null;
            }
            Raise(MethodAnalysisStopped);
        }
    }

    public void PrintExceptionHierarchy(IMethod method, IUnhandledExceptionInfoCollection exceptions, TextWriter writer) {
        writer.WriteLine("Unhandled exceptions of {0}:", MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(method));
        // A null collection and one with no roots print the same single line.
        if (exceptions == null || exceptions.Roots.Count == 0) {
            writer.WriteLine("  (none)");
            return;
        }
        foreach (IUnhandledExceptionInfo root in exceptions.Roots) {
            PrintExceptionInfo(writer, root, 1);
        }
    }

    private static void PrintExceptionInfo(TextWriter writer, IUnhandledExceptionInfo info, int depth) {
        // Indents two spaces per level, and roots are at depth 1. A thrown root that is not an
        // exact class and has 3 traces prints as two spaces, its name and " or a subclass (3
        // trace(s))", and its subclasses follow with four spaces.
        writer.Write(new string(' ', depth * 2));
        writer.Write(info.QualifiedName);
        // An entry not thrown itself prints no trace count, but its subclasses are still printed
        // below it.
        if (!info.IsThrown) {
            writer.WriteLine(" (not thrown directly)");
        } else {
            writer.WriteLine("{0} ({1} trace(s))", info.IsExactClass ? "" : " or a subclass", info.TraceCount);
        }
        foreach (IUnhandledExceptionInfo subclassInfo in info.SubclassInfos) {
            PrintExceptionInfo(writer, subclassInfo, depth + 1);
        }
    }

    #endregion

    #region IDisposable

    private void CheckDisposed() {
        if (disposed) {
            throw new ObjectDisposedException(GetType().Name);
        }
    }

    /// <summary>
    /// A second call returns at once. Pending worker tasks are cancelled before the pool is
    /// disposed, and the engine session is disposed last. Afterwards, members that call
    /// CheckDisposed throw ObjectDisposedException, while the part properties still return their
    /// objects.
    /// </summary>
    public void Dispose() {
        if (disposed) {
            return;
        }
        disposed = true;
        searchPaths.SearchPathsChanged -= HandleSearchPathsChanged;
        workerThreads.CancelPendingTasks();
        workerThreads.Dispose();
        engineSession.Dispose();
    }

    #endregion
}
