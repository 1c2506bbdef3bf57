/*
 * Declares a described type with its names, debug-symbol file name, base type, interfaces, kind
 * flags and methods.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions.Code.Interfaces;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Describes a type, or reference.
	/// </summary>
	public interface IClass : IDescribedObject, IModifiers
	{
		string FullName{ get; }
		string AssemblyName{ get; }
		string PdbFilename{ get; }
        IClass Superclass { get; }
        IEnumerable<IClass> Interfaces { get; }
        bool IsSealed { get; }
        bool IsInterface { get; }
        bool IsAbstract { get; }
        bool IsGeneric { get; }
		ICollection<IClassMethod> Methods { get; }
		/// <summary>
		/// Indexer that finds a single method from a name string.
		/// </summary>
		IClassMethod this[ string methodName ] { get; }
	}
}
