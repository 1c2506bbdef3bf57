using System;
using ZalriLio.Exceptions.Engine;

namespace ZalriLio.ExceptionHunter.Logic {

	/// <summary>
	/// Splits the engine's type names ("Namespace.Outer/Nested", "Namespace.Generic`1&lt;Arg&gt;") into
	/// namespace and simple name.
	/// </summary>
	internal static class SimpleNameHelper {

		private static readonly char[] nameEnds = new char[] { '/', '+', '<', '[' };

		/// <summary>
		/// The index of the dot that ends the namespace part of a type name, or -1 where there is none.
		/// Dots inside nested names, generic arguments or array brackets don't count.
		/// </summary>
		private static int GetNamespaceEnd(string qualifiedName) {
			int end = qualifiedName.IndexOfAny(nameEnds);
			if (end < 0) {
				end = qualifiedName.Length;
			}
			return qualifiedName.LastIndexOf('.', Math.Max(end - 1, 0), end);
		}

		/// <summary>
		/// Returns the last element of a qualified name: "String" for "System.String".
		/// </summary>
		public static string GetLastNamespaceElement(string qualifiedName) {
			if (qualifiedName == null) {
				return null;
			}
			int end = GetNamespaceEnd(qualifiedName);
			return (end < 0) ? qualifiedName : qualifiedName.Substring(end + 1);
		}

		/// <summary>
		/// Returns the namespace part of a qualified name, "" where the type is in the default namespace.
		/// </summary>
		public static string GetNamespace(string qualifiedName) {
			if (qualifiedName == null) {
				return null;
			}
			int end = GetNamespaceEnd(qualifiedName);
			return (end < 0) ? "" : qualifiedName.Substring(0, end);
		}

		/// <summary>
		/// Returns the namespace of the class, or null where the compiler made the class (its name or the
		/// name of a class it is nested in starts with '&lt;', like "&lt;Module&gt;" or "&lt;&gt;c").
		/// </summary>
		public static string GetNamespaceIfNotSynthesised(IClass clazz) {
			string qualifiedName = clazz.FullName;
			if (qualifiedName == null) {
				return null;
			}
			foreach (string part in GetLastNamespaceElement(qualifiedName).Split('/', '+')) {
				if (part.StartsWith("<")) {
					return null;
				}
			}
			return GetNamespace(qualifiedName);
		}
	}
}
