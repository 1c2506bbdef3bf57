using System.Collections.Generic;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Defines the exceptions that a method can throw.
	/// </summary>
	public interface IThrownExceptions
	{
		IClassMethod Method { get; }
		IEnumerable<IExceptionPath> Exceptions { get; }
	}
}
