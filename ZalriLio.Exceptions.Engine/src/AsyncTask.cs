using System;
using System.Runtime.CompilerServices;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// The implementation of <see cref="IAsyncTask"/>, which is the thing that's
/// on the back of <see cref="IAsyncEngineSession.QueueTask"/>.
/// </summary>
internal abstract class AsyncTask : IAsyncTask, IDisposable
{
    /// <summary>
    /// The asynchronous engine session this task is running in
    /// </summary>
    private readonly AsyncEngineSession session;

    /// <summary>
    /// The exception, is one happened.
    /// </summary>
    private Exception exception;

    /// <summary>
    /// When this task is complete
    /// </summary>
    private bool taskComplete;

    /// <summary>
    /// Called when the task starts
    /// </summary>
    private AsyncTaskEventHandler taskStarted;

    /// <summary>
    /// Called when there's a partial result here
    /// </summary>
    private AsyncTaskEventHandler partialResultsAvailable;

    /// <summary>
    /// Called when the task finishes
    /// </summary>
    private AsyncTaskEventHandler taskFinished;

    /// <summary>
    /// Called when the task throws an exception
    /// </summary>
    private AsyncTaskEventHandler taskException;

    /// <summary>
    /// Creates the task in the specified session
    /// </summary>
    protected AsyncTask(AsyncEngineSession session)
    {
        this.session = session;
    }

    #region IAsyncTask members

    /// <inheritdoc />
    public abstract object Result { get; }

    /// <inheritdoc />
    public void Dispose()
    {
    }
    #endregion

    /// <summary>
    /// Returns the session that owns this task
    /// </summary>
    public AsyncEngineSession GetSession()
    {
        return session;
    }

    #region IAsyncTask members

    /// <inheritdoc />
    public event AsyncTaskEventHandler TaskStarted
    {
        [MethodImpl (MethodImplOptions.Synchronized)]
        add
        {
            taskStarted += value;
        }

        [MethodImpl (MethodImplOptions.Synchronized)]
        remove
        {
            taskStarted -= value;
        }
    }

    /// <summary>
    /// Invokes the TaskStarted event
    /// </summary>
    public void RaiseTaskStarted(EventArgs args)
    {
        AsyncTaskEventHandler handler = taskStarted;
        if (handler != null)
        {
            handler (this, args);
        }
    }

    /// <inheritdoc />
    public event AsyncTaskEventHandler PartialResultsAvailable
    {
        [MethodImpl (MethodImplOptions.Synchronized)]
        add
        {
            partialResultsAvailable += value;
        }

        [MethodImpl (MethodImplOptions.Synchronized)]
        remove
        {
            partialResultsAvailable -= value;
        }
    }

    /// <inheritdoc />
    public virtual object CurrentObject
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Invokes the PartialResultsAvailable event
    /// </summary>
    public void RaisePartialResultsAvailable(EventArgs args)
    {
        AsyncTaskEventHandler handler = partialResultsAvailable;
        if (handler != null)
        {
            handler (this, args);
        }
    }

    /// <inheritdoc />
    public event AsyncTaskEventHandler TaskFinished
    {
        [MethodImpl (MethodImplOptions.Synchronized)]
        add
        {
            taskFinished += value;
        }

        [MethodImpl (MethodImplOptions.Synchronized)]
        remove
        {
            taskFinished -= value;
        }
    }

    /// <summary>
    /// Invokes the TaskFinished event
    /// </summary>
    public void RaiseTaskFinished(EventArgs args)
    {
        AsyncTaskEventHandler handler = taskFinished;
        if (handler != null)
        {
            handler (this, args);
        }
    }

    /// <inheritdoc />
    public event AsyncTaskEventHandler TaskException
    {
        [MethodImpl (MethodImplOptions.Synchronized)]
        add
        {
            taskException += value;
        }

        [MethodImpl (MethodImplOptions.Synchronized)]
        remove
        {
            taskException -= value;
        }
    }

    /// <summary>
    /// Invokes the TaskException member
    /// </summary>
    public void RaiseTaskException(EventArgs args)
    {
        AsyncTaskEventHandler handler = taskException;
        if (handler != null)
        {
            handler (this, args);
        }
    }

    /// <inheritdoc />
    public bool TaskComplete
    {
        get
        {
            return taskComplete;
        }
        set
        {
            taskComplete = value;
        }
    }

    /// <inheritdoc />
    public Exception Exception
    {
        get
        {
            return exception;
        }
        set
        {
            exception = value;
        }
    }

    /// <inheritdoc />
    public virtual bool CancelTask()
    {
        return false;
    }
    #endregion

    /// <summary>
    /// Performs the task on the background thread
    /// </summary>
    public abstract void PerformTask();
}
