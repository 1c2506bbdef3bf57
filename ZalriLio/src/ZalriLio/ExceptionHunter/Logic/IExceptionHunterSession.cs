using System;
using System.Collections.Generic;

using Mono.Cecil;

using log4net;

using ZalriLio.Exceptions.Engine;
using ZalriLio.Shared.Threading;

namespace ZalriLio.ExceptionHunter.Logic
{
	public interface IExceptionHunterSession:IDisposable
	{
		/// <summary>
		/// The <see cref="ConfigurableThreadPool"/> that is shared between all components of this session.
		/// </summary>
		ConfigurableThreadPool WorkerThreads
		{
			get;
		}

		/// <summary>
		/// A factory used to create <see cref="IPortableExecutable"/>s for use in this session.
		/// </summary>
		IPortableExecutableFactory PEFactory
		{
			get;
		}

		/// <summary>
		/// A collection used to keep track of which search paths to use when probing for assemblies to load.
		/// </summary>
		IAssemblySearchPaths AssemblySearchPaths
		{
			get;
		}

		/// <summary>
		/// The underlying engine session.
		/// </summary>
		IAsyncEngineSession EngineSession
		{
			get;
		}
		
		/// <summary>
		/// Fires when the exception hunter engine has started to analyse a method or property.
		/// </summary>
		event EventHandler<EventArgs> MethodAnalysisStarted;

		/// <summary>
		/// Fires when the exception hunter engine has finished (possibly abandoned) the analysis of
		/// a method or property.
		/// </summary>
		event EventHandler<EventArgs> MethodAnalysisStopped;
		
		/// <summary>
		///  The object that we are currently performing exception-hunting analysis upon.
		/// </summary>
		object CurrentAnalysisObject
		{
			get;
		}

		/// <summary>
		/// Returns the specified <paramref name="method"/>'s unhandled exceptions in a collection
		/// suitable for display during a GUI session.
		/// </summary>
		/// <param name="method">The provider of unhandled exceptions.</param> 
		/// <returns>A tree of unhandled exceptions that might be thrown by the specified <paramref name="method"/>.</returns>
		IUnhandledExceptionInfoCollection GetUnhandledExceptionsFor(IMethod method);
		/// <summary>
		/// Prints just the exception hierarchy for the specified method to the specified writer instance.
		/// </summary>
		/// <param name="method">The provider of unhandled exceptions.</param> 
		/// <param name="exceptions">The tree of unhandled exceptions that might be thrown, rendered into string form.</param> 
		/// <param name="writer">The text writer to dump output out to.</param> 
		void PrintExceptionHierarchy(IMethod method, IUnhandledExceptionInfoCollection exceptions, System.IO.TextWriter writer);

		/// <summary>
		/// Returns the <see cref="ISessionAssemblies"/>-typed collection of assemblies currently open in this session.
		/// <seealso cref="UpdateAssembliesFromEngine" />
		/// </summary>
		ISessionAssemblies Assemblies
		{
			get;
		}

		/// <summary>
		/// Updates the session assemblies collection using the underlying engine's assembly collection.
		/// </summary>
		void UpdateAssembliesFromEngine();

		/// <summary>
		/// Fires when this instance starts trying to add assemblies to its <see cref="Assemblies" />
		/// collection. If you're opening any GUI stuff that blocks it may be worth opening it in here.
		/// </summary>
		event EventHandler<EventArgs> AddSessionAssembliesStarted;

		/// <summary>
		/// Fires when this instance has finished (possibly abandoned) trying to add assemblies to
		/// its <see cref="Assemblies" /> collection. If you've opened any GUI stuff for the 
		/// <see cref="AddSessionAssembliesStarted" /> event you should close it here.
		/// </summary>
		event EventHandler<EventArgs> AddSessionAssembliesFinished;

		/// <summary>
		/// Adds to the specified assembly list all other assemblies that the specified assemblies
		/// reference.
		/// </summary>
		int AddSessionAssembliesAndReferences(IEnumerable<string> filenames);

		/// <summary>
		/// The object responsible for telling you which other types inherit from a given type
		/// given all the assemblies in this instance's <see cref="Assemblies" /> collection.
		/// </summary>
		IObjectResolver ObjectResolver
		{
			get;
		}
	}
}
