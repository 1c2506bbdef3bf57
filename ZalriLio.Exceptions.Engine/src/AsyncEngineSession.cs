/*
 * Wraps an EngineSession so that work on the engine runs on one dedicated background thread, in
 * the order the tasks were queued. Public methods either build an AsyncTask and pass it to
 * QueueTask, or, for the blocking forms, queue it, call WaitForTasks, and turn the task's
 * Exception or TaskComplete flag into a thrown exception. DoWork takes tasks from the queue one at
 * a time under taskListLock, runs each one's PerformTask, and pulses queueEmptyLock after each one
 * so that waiters recheck. Most reads of engine state take sessionLock, the same lock every task
 * holds around its engine calls. Settings such as search paths, GAC searching, the message target
 * and the options are stored on the session at once and reach the engine later through queued
 * tasks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

/// <summary>
/// The actual implementation of <see cref="IAsyncEngineSession"/>
/// </summary>
internal sealed class AsyncEngineSession : IAsyncEngineSession, IEngineSession, IDisposable
{
    /// <summary>
    /// Locked when doing anything with the session itself. Public access to the session
    /// (i.e. anything that's not part of the object model) requires locking this object.
    /// </summary>
    private readonly object sessionLock = new object();

    /// <summary>
    /// Locked when the search paths are changing
    /// </summary>
    private readonly object searchPathLock = new object();

    /// <summary>
    /// Locked when the list of tasks is changing.  When this object and <see cref="sessionLock"/> are both locked,
    /// <see cref="sessionLock"/> must always be locked first.
    /// </summary>
    private readonly object taskListLock = new object();

    /// <summary>
    /// Locked when the queue is empty
    /// </summary>
    private readonly object queueEmptyLock = new object();

    /// <summary>
    /// The internal engine, which loads assemblies and analyses methods
    /// </summary>
    private readonly EngineSession engine = new EngineSession();

    /// <summary>
    /// The list of tasks waiting to be run
    /// </summary>
    private readonly Queue<AsyncTask> tasks = new Queue<AsyncTask>();

    /// <summary>
    /// Whether or not the system should look in the Global Asssembly Cache
    /// </summary>
    private bool searchGac;

    /// <summary>
    /// The internal list of assembly search paths
    /// </summary>
    private List<string> searchPaths;

    /// <summary>
    /// Whether or not the system should quit - set by Dispose, should only
    /// be read in the task processing thread.
    /// </summary>
    private bool quit;

    /// <summary>
    /// The analysis options, which get passed in to each analysis operation.  These are
    /// saved in a member variable to ensure that they persist (under the lock)
    /// </summary>
    private readonly EngineOptions options = new EngineOptions();

    /// <summary>
    /// The task currently being run, or null if no tasks are being run at the moment
    /// </summary>
    private AsyncTask currentTask;

    /// <summary>
    /// The component that receives the engine's messages
    /// </summary>
    private IMessageTarget messageTarget;

    /// <summary>
    /// <see cref="ProcessingStarted"/>
    /// </summary>
    private EventHandler processingStarted;

    /// <summary>
    /// <see cref="ProcessingFinished"/>
    /// </summary>
    private EventHandler processingFinished;

    /// <summary>
    /// Initialises the session
    /// </summary>
    public AsyncEngineSession()
    {
        // The worker thread runs DoWork for the whole life of the session and is the only thread
        // that calls PerformTask. It is started before the rest of the constructor runs, so it may
        // already be waiting on taskListLock while the fields below are being set.
        Thread workerThread = new Thread (new ThreadStart(DoWork));
        // The worker runs in a single-threaded apartment, so any COM objects the engine creates on
        // it belong to that apartment.
        workerThread.SetApartmentState(ApartmentState.STA);
        // As a background thread it does not keep the process alive on its own; Dispose is what
        // makes the loop in DoWork end.
        workerThread.IsBackground = true;
        workerThread.Name = "Asynchronous Engine worker";
        workerThread.Start();

        // Every OptionsChanged raised by the public options object queues an ApplyOptionsTask, so
        // the engine picks up the change in order with other queued work and never in the middle
        // of a running task.
        options.OptionsChanged += new EventHandler(HandleOptionsChanged);

        // The session keeps its own copy of the search paths so that the SearchPaths getter can
        // answer without waiting on the worker. The copy starts from what the engine already has,
        // or is empty when the engine reports null.
        if (engine.SearchPaths != null)
        {
            searchPaths = new List<string>(engine.SearchPaths);
        }
        else
        {
            searchPaths = new List<string>();
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Queued tasks are dropped and a running one is asked to stop. WaitForTasks then blocks
        // until that task has returned, so the engine is not disposed underneath it.
        CancelTasks();
        WaitForTasks();

        // Remove all the event handlers
        processingStarted = null;
        processingFinished = null;

        // sessionLock is taken before taskListLock, which is the order the taskListLock field
        // requires whenever both are held.
        lock (sessionLock)
        {
            lock (taskListLock)
            {
                quit = true;
                // Setting quit and pulsing under taskListLock wakes a worker blocked in
                // Monitor.Wait; it sees quit and breaks out of its loop.
                Monitor.PulseAll (taskListLock);

                // The engine is disposed while sessionLock is held, so no reader or task that
                // takes sessionLock is inside an engine call at that moment.
                engine.Dispose();
            }
        }
    }

    /// <summary>
    /// Returns the internal engine, useful for testing
    /// </summary>
    public EngineSession GetEngine()
    {
        // Every task class below reaches the wrapped engine through this method and holds
        // sessionLock around each call, as the sessionLock field requires for access to the
        // session.
        return engine;
    }

    /// <summary>
    /// Adds a task to tell the engine that the options have changed when this sesion's options
    /// are changed.
    /// </summary>
    private void HandleOptionsChanged(object sender, EventArgs e)
    {
        IAsyncTask task;

        lock (sessionLock)
        {
            // The ApplyOptionsTask constructor takes a snapshot of the options with CloneSettings.
            // The queued values are therefore those at the moment of this change, not those in
            // place when the task later runs.
            task = new ApplyOptionsTask (this, options);
        }

        // The task is queued outside sessionLock because QueueTask only needs taskListLock.
        QueueTask (task);
    }

    #region IAsyncEngineSession members

    /// <inheritdoc />
    public event EventHandler<NewAssemblyEventArgs> NewAssemblyLoaded
    {
        add
        {
            // These accessors forward subscriptions straight to the wrapped engine without taking
            // sessionLock, so the engine itself stores and raises these events.
            GetEngine().NewAssemblyLoaded += value;
        }
        remove
        {
            GetEngine().NewAssemblyLoaded -= value;
        }
    }

    /// <inheritdoc />
    public event EventHandler<NewAssemblyEventArgs> LoadingAssembly
    {
        add
        {
            GetEngine().LoadingAssembly += value;
        }
        remove
        {
            GetEngine().LoadingAssembly -= value;
        }
    }

    /// <inheritdoc />
    public event EventHandler SearchIndexUpdated
    {
        add
        {
            GetEngine().SearchIndexUpdated += value;
        }
        remove
        {
            GetEngine().SearchIndexUpdated -= value;
        }
    }

    /// <inheritdoc />
    public IAsyncTask LoadFrameworkTask(NetFrameworkVersion frameworkVersion)
    {
        // The factory methods only build a task. Nothing runs until the task is passed to
        // QueueTask on this same session, which rejects tasks from any other session.
        return new FrameworkLoadTask (this, frameworkVersion);
    }

    /// <inheritdoc />
    public IAsyncTask<IAssembly> LoadAssemblyFromFileTask (string filename)
    {
        // AnalysisContext is the task that loads an assembly from a file; its typed Result is the
        // loaded assembly once it has run.
        return new AnalysisContext (this, filename);
    }

    /// <inheritdoc />
    public IAsyncTask<IAssembly> LoadAssemblyTask(string fullName)
    {
        return new AssemblyByNameLoadTask (this, fullName);
    }

    /// <inheritdoc />
    public event EventHandler ProcessingStarted
    {
        // Synchronized accessors lock on this instance, which is not one of the session's lock
        // objects, so subscribing does not contend with the worker's locks.
        [MethodImpl (MethodImplOptions.Synchronized)]
        add
        {
            processingStarted += value;
        }

        [MethodImpl (MethodImplOptions.Synchronized)]
        remove
        {
            processingStarted -= value;
        }
    }

    /// <inheritdoc />
    public event EventHandler ProcessingFinished
    {
        [MethodImpl (MethodImplOptions.Synchronized)]
        add
        {
            processingFinished += value;
        }

        [MethodImpl (MethodImplOptions.Synchronized)]
        remove
        {
            processingFinished -= value;
        }
    }

    /// <inheritdoc />
    public IAsyncTask<IThrownExceptions> CalculateExceptionsThrownByMethodTask(IClassMethod method)
    {
        IAsyncTask<IThrownExceptions> task;

        lock (sessionLock)
        {
            // The task clones the options in its constructor, so the analysis uses the options as
            // they are now; sessionLock is held while that copy is made.
            task = new CalculateExceptionsTask (this, method, options);
        }

        return task;
    }

    /// <inheritdoc />
    public IAsyncTask LoadCacheTask()
    {
        return new CacheLoadTask (this);
    }

    /// <inheritdoc />
    public IAsyncTask SaveCacheTask()
    {
        return new SaveCacheTask (this);
    }

    #endregion

    #region IAsyncEngine members

    /// <inheritdoc />
    public void LoadCache()
    {
        // WaitForTasks returns only when the whole queue has drained, including tasks queued by
        // other callers, not just the one queued here.
        QueueTask (LoadCacheTask());
        WaitForTasks();
    }

    /// <inheritdoc />
    public void SaveCache()
    {
        QueueTask (SaveCacheTask());
        WaitForTasks();
    }

    /// <inheritdoc />
    public void QueueTask(IAsyncTask task)
    {
        // Only tasks built by this session's own factory methods or task classes pass this check.
        // A task from another session, or any IAsyncTask that is not an AsyncTask, is rejected
        // before it reaches the queue.
        if (!(task is AsyncTask && ((AsyncTask)task).GetSession() == this))
        {
            throw new InvalidOperationException (ExceptionMessages.bo());
        }

        lock (taskListLock)
        {
            tasks.Enqueue ((AsyncTask)task);
            // PulseAll wakes the worker if it is blocked waiting for work in DoWork.
            Monitor.PulseAll (taskListLock);
        }
    }

    /// <inheritdoc />
    public bool CancelTasks()
    {
        // queueEmptyLock is taken before taskListLock here, the same order used in WaitForTasks
        // and DoWork.
        lock (queueEmptyLock)
        {
            lock (taskListLock)
            {
                // Returns false, with nothing changed, when the queue is empty and the worker is
                // idle.
                if (tasks.Count == 0 && currentTask == null)
                {
                    return false;
                }

                foreach (AsyncTask task in tasks)
                {
                    // Tasks still in the queue never run. Each is marked incomplete and gets
                    // TaskFinished at once on the caller's thread, which is how the blocking
                    // methods tell a dropped task from one that ran.
                    task.TaskComplete = false;
                    task.RaiseTaskFinished (EventArgs.Empty);
                }

                tasks.Clear();

                if (currentTask != null)
                {
                    // The running task is only asked to stop. AsyncTask.CancelTask returns false
                    // and does nothing, and among the tasks in this document only
                    // CalculateExceptionsTask overrides it. Either way, DoWork still marks the
                    // task complete when PerformTask returns.
                    currentTask.CancelTask();
                }
            }

            return true;
        }
    }

    /// <inheritdoc />
    public void WaitForTasks()
    {
        // Monitor.Wait below releases queueEmptyLock while it sleeps, which lets DoWork take that
        // lock and pulse after each task.
        lock (queueEmptyLock)
        {
            bool busy;
            do
            {
                lock (taskListLock)
                {
                    // Busy means a task is queued or running. The check is repeated after every
                    // pulse because DoWork pulses after each task even when more are queued.
                    // Example: with A and B queued, the pulse after A finds B queued or current
                    // and waits again; the pulse after B ends the loop.
                    if (tasks.Count > 0 || currentTask != null)
                    {
                        busy = true;
                    }
                    else
                    {
                        busy = false;
                    }
                }

                if (busy)
                {
                    Monitor.Wait (queueEmptyLock);
                }
            } while (busy);
        }
    }
    #endregion

    #region ISession members

    /// <inheritdoc />
    public void LoadFramework(NetFrameworkVersion frameworkVersion)
    {
        IAsyncTask task = LoadFrameworkTask(frameworkVersion);
        QueueTask(task);
        WaitForTasks();

        // A non-null Exception means PerformTask threw, and DoWork stored that exception on the
        // task.
        if (task.Exception != null)
        {
            throw new AssemblyNotLoadedException (ExceptionMessages.af());
        }

        // TaskComplete is false only when CancelTasks removed the task from the queue before the
        // worker took it, because DoWork sets it to true on every task it runs.
        if (!task.TaskComplete)
        {
            throw new AssemblyNotLoadedException (ExceptionMessages.ao());
        }
    }

    /// <inheritdoc />
    public void SetSearchPaths(IEnumerable<string> searchPaths)
    {
        // Storing the list and queuing the task under one lock keeps the queued
        // SetSearchPathsTasks in the same order as the lists stored here when two callers race.
        // The engine and the session therefore end up with the same last list.
        lock (searchPathLock)
        {
            if (searchPaths == null)
            {
                // A null argument clears all search paths.
                searchPaths = new string[0];
            }

            // Remember the search paths so that we can give them back later
            this.searchPaths = new List<string>(searchPaths);

            // Transfer the paths
            QueueTask (new SetSearchPathsTask (searchPaths, this));
        }
    }

    /// <inheritdoc />
    public bool SearchGac
    {
        get
        {
            lock (sessionLock)
            {
                return searchGac;
            }
        }
        set
        {
            lock (sessionLock)
            {
                searchGac = value;
            }

            // The session's value changes at once, but the engine only sees it when the queued
            // SearchGacTask runs. Until then the getter can return a value the engine is not yet
            // using.
            IAsyncTask task = new SearchGacTask (value, this);
            QueueTask(task);
        }
    }

    /// <inheritdoc />
    public IAssembly LoadAssemblyFromFile(string filename)
    {
        // Blocks until the queue drains, then turns a failure into AssemblyNotLoadedException with
        // both messages formatted with the file name. A thrown load keeps its exception as the
        // inner one, and a task dropped before it ran gives the second message.
        IAsyncTask<IAssembly> task = LoadAssemblyFromFileTask(filename);
        QueueTask(task);
        WaitForTasks();

        if (task.Exception != null)
        {
            throw new AssemblyNotLoadedException (string.Format (System.Globalization.CultureInfo.InvariantCulture, ExceptionMessages.ae(), filename), task.Exception);
        }

        if (!task.TaskComplete)
        {
            throw new AssemblyNotLoadedException (string.Format (System.Globalization.CultureInfo.InvariantCulture, ExceptionMessages.c(), filename));
        }

        return task.Result;
    }

    /// <inheritdoc />
    public IAssembly LoadAssembly(string fullName)
    {
        // Same pattern as LoadAssemblyFromFile, with the assembly's full name in the messages.
        IAsyncTask<IAssembly> task = new AssemblyByNameLoadTask (this, fullName);
        QueueTask(task);
        WaitForTasks();

        if (task.Exception != null)
        {
            throw new AssemblyNotLoadedException (string.Format (System.Globalization.CultureInfo.InvariantCulture, ExceptionMessages.ae(), fullName), task.Exception);
        }

        if (!task.TaskComplete)
        {
            throw new AssemblyNotLoadedException (string.Format (System.Globalization.CultureInfo.InvariantCulture, ExceptionMessages.c(), fullName));
        }

        return task.Result;
    }

    /// <inheritdoc />
    public IEnumerable<string> MissingAssemblies
    {
        get
        {
            IEnumerable<string> items;

            lock (sessionLock)
            {
                // The engine's list is copied into a new List under sessionLock and wrapped
                // read-only. The caller can then enumerate it after the lock is released while
                // tasks keep changing the engine.
                items = new System.Collections.ObjectModel.ReadOnlyCollection<string>
                    (new List<string> (engine.MissingAssemblies));
            }

            return items;
        }
    }

    /// <inheritdoc />
    public IOptions AnalysisOptions
    {
        get
        {
            // Returns the live options object without locking. A change that raises OptionsChanged
            // queues an ApplyOptionsTask, so the engine sees it only after the tasks queued
            // earlier.
            return options;
        }
    }

    /// <inheritdoc />
    public System.Collections.Generic.ICollection<IAssembly> LoadedAssemblies
    {
        get
        {
            System.Collections.Generic.ICollection<IAssembly> collection;

            lock (sessionLock)
            {
                // This is a snapshot, as in MissingAssemblies, so assemblies loaded later do not
                // show up in the returned collection.
                collection = new System.Collections.ObjectModel.ReadOnlyCollection<IAssembly>
                    (new System.Collections.Generic.List<IAssembly>(engine.LoadedAssemblies));
            }

            return collection;
        }
    }

    /// <inheritdoc />
    public IAssembly this [string assemblyName]
    {
        get
        {
            IAssembly loadedAssembly;
            lock (sessionLock)
            {
                // Reading under sessionLock waits for a running task to release the lock, but not
                // for queued tasks, so an assembly whose load is still queued is not found yet.
                loadedAssembly = engine[assemblyName];
            }
            return loadedAssembly;
        }
    }

    /// <inheritdoc />
    public bool IsAssemblyLoaded(string assemblyName)
    {
        // LockSession and UnlockSession wrap Monitor on sessionLock, so this is the same guard as
        // lock (sessionLock) in the other members.
        LockSession();

        try
        {
            return GetEngine().IsAssemblyLoaded(assemblyName);
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <inheritdoc />
    public IClass GetClassWithFullName(string className)
    {
        IClass loadedClass;
        lock (sessionLock)
        {
            loadedClass = engine.GetClassWithFullName(className);
        }
        return loadedClass;
    }

    /// <inheritdoc />
    public string LocateAssembly(string fullName)
    {
        // Waits for the queue first, so that queued search path and GAC changes have reached the
        // engine before it looks for the assembly.
        WaitForTasks();

        string assemblyPath;
        lock (sessionLock)
        {
            assemblyPath = engine.LocateAssembly(fullName);
        }

        return assemblyPath;
    }

    /// <inheritdoc />
    public void ResetState()
    {
        // Returns at once; the reset happens when the worker reaches this task, after everything
        // queued before it.
        QueueTask (new ResetStateTask (this));
    }

    /// <inheritdoc />
    public IThrownExceptions CalculateExceptionsThrownByMethod(IClassMethod method)
    {
        IAsyncTask<IThrownExceptions> task;

        lock (sessionLock)
        {
            // The factory method takes sessionLock again; Monitor locks are reentrant, so taking
            // it twice on this thread is allowed.
            task = CalculateExceptionsThrownByMethodTask (method);
        }
        QueueTask (task);
        WaitForTasks();

        if (task.Exception != null)
        {
            // Both failures become CouldNotAnalyseMethodException carrying the method, with the
            // method formatted into the message.
            throw new CouldNotAnalyseMethodException (method, string.Format (System.Globalization.CultureInfo.InvariantCulture, ExceptionMessages.ad(), method), task.Exception);
        }

        // This only catches a task dropped while still queued. A CalculateExceptionsTask cancelled
        // while running is still marked complete by DoWork and leaves Result null, which this
        // method then returns.
        if (!task.TaskComplete)
        {
            throw new CouldNotAnalyseMethodException (method, string.Format (System.Globalization.CultureInfo.InvariantCulture, ExceptionMessages.av(), method));
        }

        return task.Result;
    }

    /// <inheritdoc />
    public void LockSession()
    {
        // Monitor.Enter blocks until sessionLock is free and is reentrant. Each call must be
        // matched by UnlockSession on the same thread, or Monitor.Exit throws
        // SynchronizationLockException.
        Monitor.Enter (sessionLock);
    }

    /// <inheritdoc />
    public void UnlockSession()
    {
        Monitor.Exit (sessionLock);
    }

    /// <inheritdoc />
    public void AddMethodFilter(IMethodFilter filter, int priority)
    {
        // Filter changes are queued and take effect only after earlier tasks; WaitForTasks is how
        // a caller makes sure they have been applied.
        QueueTask (new AddMethodFilterTask (this, filter, priority));
    }

    /// <inheritdoc />
    public void FilterAssembly(IAssembly assembly)
    {
        QueueTask (new FilterAssemblyTask (this, assembly));
    }

    /// <inheritdoc />
    public void FilterClass(IClass cls)
    {
        QueueTask (new FilterClassTask (this, cls));
    }

    /// <inheritdoc />
    public void FilterMethod(IClassMethod method)
    {
        QueueTask (new FilterMethodTask (this, method));
    }

    /// <inheritdoc />
    public IClass[] SubclassesOfClass(IClass @class)
    {
        LockSession();

        try
        {
            // This read is done directly under sessionLock rather than as a task, so it sees the
            // engine as of the last engine call that finished.
            return GetEngine().SubclassesOfClass(@class);
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <inheritdoc />
    public IClassMethod[] ImplementationsOfMethod(IClassMethod method)
    {
        LockSession();

        try
        {
            return GetEngine().ImplementationsOfMethod(method);
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <inheritdoc />
    public IDebugInformation GetDebugInformationForAssembly(IAssembly assembly)
    {
        LockSession();

        try
        {
            return GetEngine().GetDebugInformationForAssembly(assembly);
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <inheritdoc />
    public IDebugInformation GetDebugInformationForClass(IClass @class)
    {
        LockSession();

        try
        {
            return GetEngine().GetDebugInformationForClass(@class);
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <inheritdoc />
    public void DisposeDebugInformationForClasses()
    {
        LockSession();

        try
        {
            GetEngine().DisposeDebugInformationForClasses();
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <inheritdoc />
    public IMessageTarget MessageTarget
    {
        get
        {
            // Returns the session's value, which can be ahead of the engine's until the queued
            // SetMessageTargetTask runs.
            return messageTarget;
        }
        set
        {
            LockSession();
            try
            {
                messageTarget = value;
            }
            finally
            {
                UnlockSession();
            }
            // The engine gets the new target only when this task runs, after everything already
            // queued.
            QueueTask (new SetMessageTargetTask (this, value));
        }
    }
    #endregion

    /// <inheritdoc />
    public IEnumerable<string> SearchPaths
    {
        get
        {
            IEnumerable<string> paths;

            lock (searchPathLock)
            {
                // SetSearchPaths replaces the list rather than changing it, so a wrapper returned
                // here keeps showing the paths it was created with.
                paths = new System.Collections.ObjectModel.ReadOnlyCollection<string>(searchPaths);
            }

            return paths;
        }
    }

    /// <inheritdoc />
    public void ClearCache()
    {
        // Cache work runs on the worker in queue order, like every other engine change.
        QueueTask (new ClearCacheTask (this));
    }

    /// <inheritdoc />
    public void PruneCache(TimeSpan maxTime)
    {
        // maxTime is passed unchanged to the engine's PruneCache when the task runs.
        QueueTask (new PruneCacheTask (maxTime, this));
    }

    /// <inheritdoc />
    public ISessionSearcher GetSessionSearcher()
    {
        LockSession();

        try
        {
            return GetEngine().GetSessionSearcher();
        }
        finally
        {
            UnlockSession();
        }
    }

    /// <summary>
    /// Processes tasks in a background thread.
    /// </summary>
    private void DoWork()
    {
        // Whether or not the ProcessingStarted event has been raised
        bool eventRaised = false;

        // quit is set only by Dispose, under taskListLock; the loop ends either here or at the
        // break below.
        while (!quit)
        {
            // The current task being run
            AsyncTask task = null;

            lock (taskListLock)
            {
                // Wait, if there are no tasks ready to run
                if (!quit && tasks.Count <= 0)
                {
                    // Wait releases taskListLock while sleeping, which lets QueueTask enqueue and
                    // pulse. It waits only once, so after waking the queue may still be empty;
                    // task then stays null and the loop goes round again.
                    Monitor.Wait (taskListLock);
                }

                // Get the next task to run, if there is one
                if (quit)
                {
                    // Once quit is set the worker stops, even if tasks are still queued, and those
                    // tasks never run.
                    break;
                }

                if (tasks.Count > 0)
                {
                    task = tasks.Dequeue();
                }

                // currentTask is set under the same lock as the dequeue, so CancelTasks and
                // WaitForTasks never see a task that is neither queued nor current.
                currentTask = task;
            }

            // Only do anything if a task was taken from the queue
            if (task != null)
            {
                // If the event hasn't been raised yet, raise it now
                if (!eventRaised)
                {
                    // eventRaised makes ProcessingStarted fire once per batch, before the first
                    // task taken since the queue last drained.
                    eventRaised = true;
                    EventHandler handler = processingStarted;
                    if (handler != null)
                    {
                        // ProcessingStarted handlers run on the worker thread with no session lock
                        // held.
                        handler (this, EventArgs.Empty);
                    }
                }

                try
                {
                    // Remove any exceptions from the last run
                    task.Exception = null;

                    try
                    {
                        // Run the task, but catch exceptions
                        task.RaiseTaskStarted (EventArgs.Empty);
                        // Anything thrown by PerformTask or by a TaskStarted handler is caught and
                        // kept on the task, so one failing task does not stop the worker.
                        task.PerformTask();
                    }
                    catch (Exception exception)
                    {
                        // Save the exception and let the task know what's happening
                        task.Exception = exception;
                        task.RaiseTaskException (EventArgs.Empty);
                    }
                    finally
                    {
                        // Tell the task that we've finished
                        task.TaskComplete = true;
                        // TaskComplete is set to true whether the task succeeded or threw; callers
                        // tell a failure apart through Exception.
                        task.RaiseTaskFinished (EventArgs.Empty);
                    }
                }
                finally
                {
                    // This outer finally clears currentTask and wakes waiters even if a
                    // TaskException or TaskFinished handler throws.
                    bool fireEvents = false;

                    // queueEmptyLock is taken before taskListLock, the same order as in
                    // CancelTasks and WaitForTasks.
                    lock (queueEmptyLock)
                    {
                        lock (taskListLock)
                        {
                            currentTask = null;

                            // Only tell the UI that we've finished if there's nothing left to do, because otherwise
                            // the UI can report a completion when we're just between tasks
                            if (tasks.Count == 0)
                            {
                                // Example: with tasks A and B queued together, ProcessingStarted
                                // is raised before A, nothing is raised between them because B is
                                // still queued, and ProcessingFinished is raised after B.
                                fireEvents = true;
                            }
                        }

                        if (fireEvents)
                        {
                            // Make sure that the ProcessingStarted event is raised when we've received a new task
                            eventRaised = false;

                            // Tell the handlers that we've done all the available tasks
                            EventHandler handler = processingFinished;
                            if (handler != null)
                            {
                                // ProcessingFinished handlers run while the worker holds
                                // queueEmptyLock, so WaitForTasks and CancelTasks callers wait
                                // until the handlers return.
                                handler (this, EventArgs.Empty);
                            }
                        }

                        // Let anybody know that we are not busy if they are waiting
                        Monitor.PulseAll (queueEmptyLock);
                    }
                }
            }
        }
    }

    #region Actual task implementations

    /// <summary>
    /// Transfers the search paths to the session. If there are any paths that are not in <paramref name="paths"/>
    /// they are removed from the session.
    /// </summary>
    private sealed class SetSearchPathsTask : AsyncTask
    {
        private readonly List<string> paths;

        public SetSearchPathsTask(IEnumerable<string> paths, AsyncEngineSession session) : base (session)
        {
            // The paths are copied when the task is created, so later changes to the caller's
            // collection do not change what reaches the engine.
            this.paths = new List<string>(paths);
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Each task's PerformTask runs on the worker thread and holds sessionLock only around its
        /// engine call, so readers on other threads are blocked only while that call runs.
        /// </summary>
        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().SetSearchPaths(paths);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Tells the engine whether on not the system should follow references into the Global Assembly Cache
    /// </summary>
    private sealed class SearchGacTask : AsyncTask
    {
        private readonly bool searchGac;

        public SearchGacTask(bool searchGac, AsyncEngineSession session) : base (session)
        {
            this.searchGac = searchGac;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().SearchGac = searchGac;
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Transfers the options to the engine, for subsequent analysis operations
    /// </summary>
    private sealed class ApplyOptionsTask : AsyncTask
    {
        private readonly EngineOptions options;

        public ApplyOptionsTask(AsyncEngineSession session, EngineOptions options) : base(session)
        {
            // CloneSettings takes the snapshot now, and PerformTask later overwrites the engine's
            // options from it with CopyValuesFrom. Edits made after the change that queued this
            // task arrive with their own task.
            this.options = options.CloneSettings();
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                ((EngineOptions)GetSession().GetEngine().AnalysisOptions).CopyValuesFrom (options);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Loads a framework version
    /// </summary>
    private sealed class FrameworkLoadTask : AsyncTask
    {
        private readonly NetFrameworkVersion frameworkVersion;

        public FrameworkLoadTask(AsyncEngineSession session, NetFrameworkVersion frameworkVersion) : base (session)
        {
            this.frameworkVersion = frameworkVersion;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().LoadFramework (frameworkVersion);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Loads and analyses an assembly from a file
    /// </summary>
    private sealed class AnalysisContext : AsyncTask, IAsyncTask<ZalriLio.Exceptions.Engine.IAssembly>
    {
        private readonly string filename;
        private IAssembly assembly;

        public AnalysisContext(AsyncEngineSession session, string filename) : base (session)
        {
            this.filename = filename;
        }

        public override object Result
        {
            get
            {
                return assembly;
            }
        }

        IAssembly IAsyncTask<IAssembly>.Result
        {
            get
            {
                // The typed Result reuses the object Result. It is null until PerformTask has
                // stored the loaded assembly, and it stays null if the load threw.
                return Result as IAssembly;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                // assembly is written on the worker thread; callers read it after WaitForTasks
                // returns or from TaskFinished.
                assembly = GetSession().GetEngine().LoadAssemblyFromFile (filename);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Loads and analyses an assembly by name
    /// </summary>
    private sealed class AssemblyByNameLoadTask : AsyncTask, IAsyncTask<ZalriLio.Exceptions.Engine.IAssembly>
    {
        private readonly string fullName;
        private IAssembly assembly;

        public AssemblyByNameLoadTask(AsyncEngineSession session, string fullName) : base (session)
        {
            this.fullName = fullName;
        }

        public override object Result
        {
            get
            {
                return assembly;
            }
        }

        IAssembly IAsyncTask<IAssembly>.Result
        {
            get
            {
                // As in AnalysisContext, this is null until the load has finished and stays null
                // if it threw.
                return Result as IAssembly;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                assembly = GetSession().GetEngine().LoadAssembly (fullName);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Resets all the state in the engine
    /// </summary>
    private sealed class ResetStateTask : AsyncTask
    {
        public ResetStateTask(AsyncEngineSession session) : base (session)
        {
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().ResetState();
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Adds a method filter to the engine
    /// </summary>
    private sealed class AddMethodFilterTask : AsyncTask
    {
        private readonly ZalriLio.Exceptions.Engine.IMethodFilter filter;
        private readonly int priority;

        public AddMethodFilterTask(AsyncEngineSession session, IMethodFilter newFilter, int priority) : base (session)
        {
            filter = newFilter;
            // The priority is passed unchanged to the engine's AddMethodFilter when the task runs.
            this.priority = priority;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().AddMethodFilter (filter, priority);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Filters an assembly
    /// </summary>
    private sealed class FilterAssemblyTask : AsyncTask
    {
        private readonly IAssembly assembly;

        public FilterAssemblyTask(AsyncEngineSession session, IAssembly assembly) : base (session)
        {
            this.assembly = assembly;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().FilterAssembly (assembly);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Filters a class
    /// </summary>
    private sealed class FilterClassTask : AsyncTask
    {
        private readonly IClass cls;

        public FilterClassTask(AsyncEngineSession session, IClass @class) : base (session)
        {
            cls = @class;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().FilterClass (cls);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Filters a method
    /// </summary>
    private sealed class FilterMethodTask : AsyncTask
    {
        private readonly ZalriLio.Exceptions.Engine.IClassMethod method;

        public FilterMethodTask(AsyncEngineSession session, IClassMethod method) : base (session)
        {
            this.method = method;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().FilterMethod (method);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Changes which component is reporting exceptions
    /// </summary>
    private sealed class SetMessageTargetTask : AsyncTask
    {
        private readonly IMessageTarget target;

        public SetMessageTargetTask(AsyncEngineSession session, IMessageTarget newTarget) : base(session)
        {
            target = newTarget;
        }

        public override object Result
        {
            get
            {
                // Unlike the other setting tasks, Result returns the target passed in rather than
                // null.
                return target;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().MessageTarget = target;
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Runs the engine's ClearCache method
    /// </summary>
    private sealed class ClearCacheTask : AsyncTask
    {
        public ClearCacheTask(AsyncEngineSession session) : base(session)
        {
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().ClearCache();
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    /// <summary>
    /// Runs the engine's PruneCache method
    /// </summary>
    private sealed class PruneCacheTask : AsyncTask
    {
        private readonly TimeSpan maxTime;

        public PruneCacheTask(TimeSpan time, AsyncEngineSession session) : base(session)
        {
            maxTime = time;
        }

        public override object Result
        {
            get
            {
                return null;
            }
        }

        public override void PerformTask()
        {
            GetSession().LockSession();

            try
            {
                GetSession().GetEngine().PruneCache(maxTime);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
    }

    #endregion
}
