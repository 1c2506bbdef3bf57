using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Code.Interfaces;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Describes a .NET assembly.
	/// </summary>
	public interface IAssembly : IDescribedObject
	{
		/// <summary>
		/// The full name ("strong name") of the assembly, as known to the CLR.
		/// </summary>
		string FullName { get; }
		string FileName { get; }
		AssemblyFlags Flags { get; }
		ICollection<IClass> Classes { get; }
		IClass this[ string className ] { get; }
	}
}
