/*
 * Maps methods, and IL offsets inside them, to source locations for one assembly; disposable.
 */
using System;

namespace ZalriLio.Exceptions.Engine
{
	public interface IDebugInformation : IDisposable
	{
		IAssembly SourceAssembly { get; }
		IDebugLocation LocationForMethod( IClassMethod method );
		IDebugLocation LocationForOffset( IClassMethod method, int ilOffset );
	}
}
