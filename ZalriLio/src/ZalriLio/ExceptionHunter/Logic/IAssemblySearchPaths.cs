/*
 * Declares an indexed, enumerable list of search path strings that raises SearchPathsChanged, so
 * listeners can react when paths are added, removed, replaced or cleared.
 */
using System;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	public interface IAssemblySearchPaths:IEnumerable<string>
	{
		event EventHandler<EventArgs> SearchPathsChanged;

		int Count
		{
			get;
		}

		string this[int index]
		{
			get;set;
		}

		void Add(string searchPath);

		void Remove(string searchPath);

		void RemoveAt(int index);

		bool Contains(string searchPath);

		void Clear();
	}
}
