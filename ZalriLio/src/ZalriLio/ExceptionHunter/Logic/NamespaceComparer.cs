using System;
using System.Collections.Generic;

namespace ZalriLio.ExceptionHunter.Logic {

	/// <summary>
	/// Orders namespaces by name, ignoring case first; the default namespace ("") comes first.
	/// </summary>
	internal class NamespaceComparer : IComparer<INamespace> {

		public int Compare(INamespace x, INamespace y) {
			int result = StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
			return (result != 0) ? result : StringComparer.Ordinal.Compare(x.Name, y.Name);
		}
	}
}
