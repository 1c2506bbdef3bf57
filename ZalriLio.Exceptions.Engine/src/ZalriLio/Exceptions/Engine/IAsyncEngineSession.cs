/*
 * Extends the engine session with task-returning forms of its framework, assembly, cache and
 * exception-calculation calls. It adds a queue to run those tasks and events for when processing
 * starts and finishes.
 */
using System;

namespace ZalriLio.Exceptions.Engine
{
	public interface IAsyncEngineSession : IEngineSession, IDisposable
	{
		event EventHandler ProcessingStarted;
		event EventHandler ProcessingFinished;

		/// <summary>
		/// Unlike the assembly and exception tasks, this one has no typed result.
		/// </summary>
		IAsyncTask LoadFrameworkTask( NetFrameworkVersion frameworkVersion );
		IAsyncTask<IAssembly> LoadAssemblyFromFileTask( string filename );
		IAsyncTask<IAssembly> LoadAssemblyTask( string fullName );
		IAsyncTask<IThrownExceptions> CalculateExceptionsThrownByMethodTask( IClassMethod method );
		IAsyncTask LoadCacheTask();
		IAsyncTask SaveCacheTask();

		void QueueTask( IAsyncTask task );
		bool CancelTasks();
		void WaitForTasks();
		void LockSession();
		void UnlockSession();
	}
}
