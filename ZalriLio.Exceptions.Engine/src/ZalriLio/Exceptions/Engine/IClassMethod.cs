/*
 * Declares a method of a type, giving its owning type, return type, parameter types and modifier
 * flags.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions.Code.Interfaces;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Describes a method in a class.
	/// </summary>
	public interface IClassMethod : IDescribedObject, IModifiers
	{
		IClass Class { get; }
		IClass Returns { get; }
		/// <summary>
		/// Parameters are given by type only.
		/// </summary>
		IEnumerable<IClass> Parameters { get; }
		bool IsAbstract { get; }
		bool IsStatic { get; }
		bool IsGeneric { get; }
		bool IsOverride { get; }
	}
}
