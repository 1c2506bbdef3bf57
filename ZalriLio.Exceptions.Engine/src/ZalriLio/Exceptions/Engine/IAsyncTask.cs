/*
 * Declares a cancellable background task that raises events as it starts, yields partial results,
 * finishes or fails.
 */
using System;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Handlers receive the task itself as the first argument.
	/// </summary>
	public delegate void AsyncTaskEventHandler( IAsyncTask task, EventArgs e );

	public interface IAsyncTask : IDisposable
	{
		event AsyncTaskEventHandler TaskStarted;
		event AsyncTaskEventHandler PartialResultsAvailable;
		event AsyncTaskEventHandler TaskFinished;
		event AsyncTaskEventHandler TaskException;

		bool CancelTask();
		bool TaskComplete{ get; }
		object Result { get; }
		object CurrentObject { get; }
		Exception Exception { get; }
	}
}
