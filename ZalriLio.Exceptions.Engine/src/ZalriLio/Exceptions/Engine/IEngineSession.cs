using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Analysis;

namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// A session of using the engine.
	/// </summary>
	public interface IEngineSession : IDisposable
	{
		void LoadFramework( NetFrameworkVersion frameworkVersion );

		void SetSearchPaths( IEnumerable< string > searchPaths );
		IEnumerable< string > SearchPaths { get; }
		bool SearchGac { get; set; }

		IAssembly LoadAssemblyFromFile( string filename );
		string LocateAssembly( string fullName );
		IAssembly LoadAssembly( string fullName );
		IEnumerable<string> MissingAssemblies { get; }

		/// <summary>
		/// These are the options the user controls
		/// </summary>
		IOptions AnalysisOptions { get; }
		void LoadCache();
		void SaveCache();
		void ClearCache();

		void PruneCache( TimeSpan maxTime );

		event EventHandler< NewAssemblyEventArgs > NewAssemblyLoaded;
		event EventHandler< NewAssemblyEventArgs > LoadingAssembly;

		void AddMethodFilter( IMethodFilter filter, int priority );
		void FilterAssembly( IAssembly assembly );
		void FilterClass( IClass cls );
		void FilterMethod( IClassMethod method );

		ICollection< IAssembly > LoadedAssemblies { get; }
		IAssembly this[ string assemblyName ]{ get; }
		bool IsAssemblyLoaded( string assemblyName );
		IClass GetClassWithFullName( string className );
		IMessageTarget MessageTarget { get; set; }

		IClass[] SubclassesOfClass( IClass @class );
		IClassMethod[] ImplementationsOfMethod( IClassMethod method );

		void ResetState();

		/// <summary>
		/// Calculate the exceptions that can be thrown by a method in a synchronous manner.
		/// </summary>
		/// <param name="method">The method to calculate exceptions thrown for.</param>
		IThrownExceptions CalculateExceptionsThrownByMethod( IClassMethod method );
		
		ISessionSearcher GetSessionSearcher();
		event EventHandler SearchIndexUpdated;

		IDebugInformation GetDebugInformationForAssembly( IAssembly assembly );
		IDebugInformation GetDebugInformationForClass( IClass @class );
		void DisposeDebugInformationForClasses();
	}
}
