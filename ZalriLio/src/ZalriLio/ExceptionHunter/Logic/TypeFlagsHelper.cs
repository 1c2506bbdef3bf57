/*
 * Tests type flags bit by bit and names a type's kind for display.
 */
using System;
using System.Text;

namespace ZalriLio.ExceptionHunter.Logic {

	/// <summary>
	/// Provides helpful methods for handling the type flags
	/// </summary>
	public static class TypeFlagsHelper {

		#region Static Methods

		public static bool IsClass(TypeFlags flags) {
			return (flags & TypeFlags.Class) == TypeFlags.Class;
		}

		public static bool IsInterface(TypeFlags flags) {
			return (flags & TypeFlags.Interface) == TypeFlags.Interface;
		}

		public static bool IsAbstract(TypeFlags flags) {
			return (flags & TypeFlags.Abstract) == TypeFlags.Abstract;
		}

		public static bool IsEnum(TypeFlags flags) {
			return (flags & TypeFlags.Enum) == TypeFlags.Enum;
		}

		public static bool IsStruct(TypeFlags flags) {
			return (flags & TypeFlags.Struct) == TypeFlags.Struct;
		}

		public static bool IsValueType(TypeFlags flags) {
			return (flags & TypeFlags.ValueType) == TypeFlags.ValueType;
		}

		/// <summary>
		/// The first match wins, in the order interface, enum, struct, value type, class. "abstract
		/// " is put in front only for a class, and flags that match none of these give "(none)".
		/// </summary>
		public static string GetDisplayString(TypeFlags flags) {
			StringBuilder sb = new StringBuilder();
			if (IsInterface(flags)) {
				sb.Append("interface");
			} else if (IsEnum(flags)) {
				sb.Append("enum");
			} else if (IsStruct(flags)) {
				sb.Append("struct");
			} else if (IsValueType(flags)) {
				sb.Append("value type");
			} else if (IsClass(flags)) {
				// Example: Class and Abstract give "abstract class"; Interface and Abstract give
				// "interface"; Abstract alone gives "(none)".
				if (IsAbstract(flags)) {
					sb.Append("abstract ");
				}
				sb.Append("class");
			} else {
				sb.Append("(none)");
			}
			return sb.ToString();
		}
		#endregion
	}
}
