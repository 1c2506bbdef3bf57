using System;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Event data naming the assemblies added to or removed from a session's list, and the index of the first.
	/// </summary>
	public class IndexedPortableExecutableEventArgs : EventArgs
	{
		private readonly int index;
		private readonly IList<IPortableExecutable> assemblies;

		internal IndexedPortableExecutableEventArgs(int index, IList<IPortableExecutable> assemblies)
		{
			this.index = index;
			this.assemblies = assemblies;
		}

		/// <summary>
		/// The index in the list of the first assembly concerned.
		/// </summary>
		public int Index
		{
			get { return index; }
		}

		public IList<IPortableExecutable> Assemblies
		{
			get { return assemblies; }
		}
	}
}
