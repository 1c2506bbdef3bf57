/*
 * Tests method flags bit by bit and turns them into a short lower-case label of the method's kind,
 * such as "static property get".
 */
using System;
using System.Text;

namespace ZalriLio.ExceptionHunter.Logic {

	/// <summary>
	/// Provides helpful methods for handling the method flags
	/// </summary>
	public static class MethodFlagsHelper {

		#region Static Methods

		public static bool IsConstructor(MethodFlags flags) {
			// Each test requires every bit of the named flag to be set, not just some of them.
			return (flags & MethodFlags.Constructor) == MethodFlags.Constructor;
		}

		public static bool IsProperty(MethodFlags flags) {
			return (flags & MethodFlags.Property) == MethodFlags.Property;
		}

		public static bool IsIndexer(MethodFlags flags) {
			return (flags & MethodFlags.Indexer) == MethodFlags.Indexer;
		}

		public static bool IsGet(MethodFlags flags) {
			return (flags & MethodFlags.Get) == MethodFlags.Get;
		}

		public static bool IsSet(MethodFlags flags) {
			return (flags & MethodFlags.Set) == MethodFlags.Set;
		}

		public static bool IsEventAdd(MethodFlags flags) {
			return (flags & MethodFlags.EventAdd) == MethodFlags.EventAdd;
		}

		public static bool IsEventRemove(MethodFlags flags) {
			return (flags & MethodFlags.EventRemove) == MethodFlags.EventRemove;
		}

		public static bool IsOperatorOverload(MethodFlags flags) {
			return (flags & MethodFlags.OperatorOverload) == MethodFlags.OperatorOverload;
		}

		/// <summary>
		/// The first matching kind wins, in the order constructor, property or indexer, event add,
		/// event remove, operator, and otherwise method. An indexer flag beats a property flag, and
		/// get beats set.
		/// </summary>
		public static string GetDisplayString(MethodFlags flags, bool isStatic) {
			StringBuilder sb = new StringBuilder();
			if (isStatic) {
				sb.Append("static ");
			}
			// Example: Indexer and Set with isStatic false give "indexer set"; Property and Get
			// with isStatic true give "static property get".
			if (IsConstructor(flags)) {
				sb.Append("constructor");
			} else if (IsProperty(flags) || IsIndexer(flags)) {
				sb.Append(IsIndexer(flags) ? "indexer" : "property");
				if (IsGet(flags)) {
					sb.Append(" get");
				} else if (IsSet(flags)) {
					sb.Append(" set");
				}
			} else if (IsEventAdd(flags)) {
				sb.Append("event add");
			} else if (IsEventRemove(flags)) {
				sb.Append("event remove");
			} else if (IsOperatorOverload(flags)) {
				sb.Append("operator");
			} else {
				sb.Append("method");
			}
			return sb.ToString();
		}
		#endregion
	}
}
