using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	public interface INamespace
	{
		/// <summary>
		/// Return the assembly containing this namespace.
		/// </summary>
		IPortableExecutable Assembly
		{
			get;
		}

		/// <summary>
		/// Gets the name of the namespace, eg 'System'.
		/// </summary>
		string Name
		{
			get;
		}

		/// <summary>
		/// Returns the number of types in the namespace.
		/// </summary>
		int TypeCount
		{
			get;
		}

		/// <summary>
		/// Returns a read-only collection of the types in the namespace.
		/// </summary>
		IList<IType> Types
		{
			get;
		}

		/// <summary>
		/// Returns the named type in the namespace.
		/// </summary>
		IType this[string unqualifiedName]
		{
			get;
		}
	}
}
