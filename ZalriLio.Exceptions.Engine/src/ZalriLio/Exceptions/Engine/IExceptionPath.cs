using System.Collections.Generic;

namespace ZalriLio.Exceptions.Engine
{
	public interface IExceptionPath
	{
		/// <summary>
		/// The exception being thrown.
		/// </summary>
		IClass ExceptionClass{ get; }

		// alternatively think of it as IncludesSubclasses or AnyExceptionInHierarchy
		/// <summary>
		/// If true, only the exact class is being caught. If false,
		/// the called methods might throw any exception assignable
		/// to ExceptionClass.
		/// </summary>
		bool ExactClass{ get; }

		/// <summary>
		/// If the class type if this method changes, the exceptions thrown
		/// by the called method may change.
		/// </summary>
		IClassMethod Method{ get; }

		/// <summary>
		/// Offset in the IL of this method where the call that could trigger
		/// the exception is located.
		/// </summary>
		int Offset{ get; }

		/// <summary>
		/// The method in this path that eventually leads to the exceptions being thrown.
		/// </summary>
		IEnumerable<IExceptionPath> NextCall{ get; }
	}
}
