/*
 * Analyses one method on the session's worker thread and builds the result of exceptions it
 * throws, releasing the session lock between units of work. Setup copies the cloned options into
 * the engine and queues the method's signature. After that, each ProcessNextMessage call runs
 * under its own LockSession, so other threads can read the session between messages. CancelTask,
 * called by CancelTasks from another thread, sets a flag that the loop checks before each message;
 * a cancelled run leaves Result null.
 */
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Calculates the <see cref="ZalriLio.Exceptions.Engine.IThrownExceptions"/> thrown by a single method
/// </summary>
internal sealed class CalculateExceptionsTask : AsyncTask, IAsyncTask<IThrownExceptions>
{
    /// <summary>
    /// The method to analyse
    /// </summary>
    private readonly IClassMethod targetMethod;

    /// <summary>
    /// Whether or not to cancel the task
    /// </summary>
    private bool cancelRequested;

    /// <summary>
    /// The result, after this task has finished
    /// </summary>
    private IThrownExceptions result;

    /// <summary>
    /// The options to analyse with
    /// </summary>
    private readonly IOptions options;

    /// <summary>
    /// The value for the CurrentObject
    /// </summary>
    private string currentObject;

    /// <summary>
    /// Creates the task
    /// </summary>
    public CalculateExceptionsTask(AsyncEngineSession session, IClassMethod method,  IOptions options) : base (session)
    {
        targetMethod = method;
        // Cloning fixes the options at creation time, so later edits to the session's options do
        // not change this analysis.
        this.options = options.Clone();
    }

    #region IAsyncTask members

    /// <inheritdoc />
    public override object Result
    {
        get
        {
            return (this as ZalriLio.Exceptions.Engine.IAsyncTask<ZalriLio.Exceptions.Engine.IThrownExceptions>).Result;
        }
    }

    /// <inheritdoc />
    IThrownExceptions IAsyncTask<IThrownExceptions>.Result
    {
        get
        {
            return result;
        }
    }

    /// <inheritdoc />
    public override object CurrentObject
    {
        get
        {
            return currentObject;
        }
    }
    #endregion

    /// <inheritdoc />
    public override void PerformTask()
    {
        GetSession().LockSession();

        ExceptionAnalysis engine;
        IMethodReference method;

        try
        {
            GetSession().GetEngine().AnalysisOptions.SetValuesFrom (options);

            GetSession().GetEngine().RefreshCache();
            GetSession().GetEngine().ApplyChattyClassOptions();
            engine = GetSession().GetEngine().GetAnalysisEngine();
            // If the method object is not an IMethodReference, this cast throws and DoWork records
            // the exception on the task.
            method = (IMethodReference) targetMethod;
            engine.EnqueueSignature (method, engine.AnalysisInstance (method), engine.AnalysisParameters (method));
            engine.Initialize();
            engine.Options = GetSession().GetEngine().AnalysisOptions;
        }
        finally
        {
            GetSession().UnlockSession();
        }

        bool finishedEarly;

        try
        {
            bool keepGoing = true;
            while (keepGoing && !cancelRequested)
            {
                GetSession().LockSession();
                try
                {
                    // Record which method is currently being analysed
                    IMethodReference obj = engine.CurrentMethod;
                    if (obj != null)
                    {
                        // currentObject backs CurrentObject, so other threads can show which
                        // method is being analysed; it is reset to null once the loop ends.
                        currentObject = obj.ToString();
                    }

                    // The loop stops when ProcessNextMessage returns false or a cancel is
                    // requested. The lock is released after every message, so a reader waits for
                    // at most one message.
                    keepGoing = engine.ProcessNextMessage();
                }
                finally
                {
                    GetSession().UnlockSession();
                }
            }
        }
        finally
        {
            currentObject = null;
            // A cancel that arrives after the last message but before this read still counts as
            // early, and the result then stays null.
            finishedEarly = cancelRequested;

            GetSession().LockSession();
            try
            {
                if (finishedEarly)
                {
                    engine.MarkDependentSignatures ((IMethodSignature) null);
                }

                // Messages are reported and the engine is reset on every path, including a cancel
                // or an exception from the loop.
                engine.ReportMessages();
                engine.Reset();
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }

        // Dirty cache entries are flushed with sessionLock released, whether or not the run was
        // cancelled.
        ExceptionCache.GetInstance().FlushDirty();

        if (!finishedEarly)
        {
            GetSession().LockSession();
            try
            {
                IThrownExceptions thrownExceptions = new ThrownExceptions (engine.GetExceptionsForMethod (method), targetMethod, GetSession().GetEngine().GetTypeProvider());
                result = new LockedThrownExceptions (GetSession(), thrownExceptions);
            }
            finally
            {
                GetSession().UnlockSession();
            }
        }
        else
        {
            result = null;
        }
    }

    public override bool CancelTask()
    {
        // Returns true only on the first call; the flag is never cleared, so a cancelled task
        // stays cancelled.
        if (cancelRequested)
        {
            return false;
        }

        cancelRequested = true;
        return true;
    }
}
