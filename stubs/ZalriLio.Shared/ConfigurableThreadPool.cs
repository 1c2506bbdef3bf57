// Stand-in for ZalriLio.Shared (not served by any package registry here): a pool of background
// worker threads that run queued delegates in the order they were queued.
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZalriLio.Shared.Threading
{
	public class ConfigurableThreadPool : IDisposable
	{
		private readonly Queue<Task> m_Queue = new Queue<Task>();
		private readonly List<Thread> m_Workers = new List<Thread>();
		private readonly object m_Lock = new object();
		private bool m_ShuttingDown;

		/// <summary>One worker: tasks run one after another, in order.</summary>
		public ConfigurableThreadPool()
			: this("ConfigurableThreadPool", 1)
		{
		}

		public ConfigurableThreadPool(string name, int workerCount)
		{
			if (workerCount < 1)
				throw new ArgumentOutOfRangeException("workerCount");
			for (int i = 0; i < workerCount; i++)
			{
				Thread worker = new Thread(Work);
				worker.Name = name + " " + i;
				worker.IsBackground = true;
				m_Workers.Add(worker);
				worker.Start();
			}
		}

		/// <summary>Queues <paramref name="method"/> to run on a worker thread with <paramref name="args"/>.</summary>
		public void BeginInvoke(Delegate method, params object[] args)
		{
			if (method == null)
				throw new ArgumentNullException("method");
			lock (m_Lock)
			{
				if (m_ShuttingDown)
					throw new ObjectDisposedException(GetType().Name);
				m_Queue.Enqueue(new Task(method, args));
				Monitor.Pulse(m_Lock);
			}
		}

		/// <summary>Drops every queued task that has not started; running tasks finish.</summary>
		public void CancelPendingTasks()
		{
			lock (m_Lock)
			{
				m_Queue.Clear();
			}
		}

		/// <summary>Cancels pending tasks and lets the workers end once their current task is done.</summary>
		public void Dispose()
		{
			lock (m_Lock)
			{
				m_ShuttingDown = true;
				m_Queue.Clear();
				Monitor.PulseAll(m_Lock);
			}
		}

		private void Work()
		{
			while (true)
			{
				Task task;
				lock (m_Lock)
				{
					while (m_Queue.Count == 0 && !m_ShuttingDown)
						Monitor.Wait(m_Lock);
					if (m_ShuttingDown)
						return;
					task = m_Queue.Dequeue();
				}
				try
				{
					task.Method.DynamicInvoke(task.Args);
				}
				catch (Exception ex)
				{
					// a failing task must not end the worker (nor the program): it is written to the trace
					Exception cause = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
					System.Diagnostics.Trace.WriteLine("Queued task failed: " + cause);
				}
			}
		}

		private sealed class Task
		{
			internal readonly Delegate Method;
			internal readonly object[] Args;

			internal Task(Delegate method, object[] args)
			{
				Method = method;
				Args = args;
			}
		}
	}
}
