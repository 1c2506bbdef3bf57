/*
 * Adds a strongly typed Result to a task, hiding the object-typed one.
 */
using System;

namespace ZalriLio.Exceptions.Engine
{
	public interface IAsyncTask<ResultType> : IAsyncTask, IDisposable
	{
		new ResultType Result { get; }
	}
}
