using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Interface to define the output and behaviour for a set of unhandled exceptions.
	/// </summary>
	public interface IUnhandledExceptionInfoCollection:IEnumerable<IUnhandledExceptionInfo>
	{
		/// <summary>
		/// Returns the number of direct UnhandledExceptionsInfos stored.
		/// </summary>
		int Count
		{
			get;
		}

		IUnhandledExceptionInfo this[int index]
		{
			get;
		}

		/// <summary>
		/// Returns the root UnhandledExceptionsInfos. Each one is pretty much just a thin wrapper around it's
		/// exception type and then has a list of the further types it's referenced by.
		/// </summary>
		IList<IUnhandledExceptionInfo> Roots
		{
			get;
		}
	}
}
