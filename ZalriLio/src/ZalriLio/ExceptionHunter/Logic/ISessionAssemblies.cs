using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// And interface for the collection of assemblies that a session has been asked to load.
	/// </summary>
	public interface ISessionAssemblies:IEnumerable<IPortableExecutable>
	{
		/// <summary>
		/// Returns the number of assemblies in the collection.
		/// </summary>
		int Count
		{
			get;
		}

		/// <summary>
		/// Gets the PE at the given index in the session.
		/// </summary>
		IPortableExecutable this[int index]
		{
			get;
		}

		/// <summary>
		/// Adds a PE to the session.
		/// </summary>
		/// <param name="assembly">PE to add.</param> 
		/// <returns>True if the PE was added, false if it is already in the session.</returns>
		bool Add(IPortableExecutable assembly);

		/// <summary>
		/// Adds a list of PEs to the session.
		/// </summary>
		/// <param name="assemblies">The PEs to add.</param> 
		/// <returns>The number of PEs added to the session. 0 if the list contained no PEs or PEs already in the session.</returns>
		int Add(IEnumerable<IPortableExecutable> assemblies);

		/// <summary>
		/// Removes the PE at the given index in the session.
		/// </summary>
		/// <param name="index">The 0-based index of the PE to remove.</param> 
		/// <returns>The PE removed from the session.</returns>
		IPortableExecutable RemoveAt(int index);

		/// <summary>
		/// Removes the given PE from the session.
		/// </summary>
		/// <param name="pe">The PE to be removed.</param> 
		void Remove(IPortableExecutable pe);

		/// <summary>
		/// Clears the entire session.
		/// </summary>
		void Clear();

		event EventHandler<IndexedPortableExecutableEventArgs> AssembliesAdded;
		event EventHandler<IndexedPortableExecutableEventArgs> AssembliesRemoved;
		event EventHandler<EventArgs> AssembliesCleared;

		bool Contains(IPortableExecutable assembly);

		object SyncRoot
		{
			get;
		}
	}
}
