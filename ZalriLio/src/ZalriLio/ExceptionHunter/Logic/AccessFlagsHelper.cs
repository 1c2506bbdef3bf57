using System;
using System.Text;
using ZalriLio.Exceptions.Engine;

namespace ZalriLio.ExceptionHunter.Logic {

	//   Description
	//    
	//    Provides helpful methods for handling the method and type information flags.
	//    
	//    Using these flags is far easier than using for example the Cecil interface
	//    since Cecil does not provide any such helper methods on its own.
	//    
	//   
	//   Remarks
	//    - Flags are assumed to be additive. Hence a flags composition is denoted by the "|" operator, i.e.
	//      a flags instance is an "OR" of zero or more of its declared "atomic" flags.

	/// <summary>
	/// Provides helpful methods for handling the flags
	/// </summary>
	public static class AccessFlagsHelper {

		#region Static Methods

		public static bool IsPublic(AccessFlags flags) {
			return (flags & AccessFlags.Public) == AccessFlags.Public;
		}

		public static bool IsProtected(AccessFlags flags) {
			return (flags & AccessFlags.Protected) == AccessFlags.Protected;
		}

		public static bool IsInternal(AccessFlags flags) {
			return (flags & AccessFlags.Internal) == AccessFlags.Internal;
		}

		public static bool IsInternalProtected(AccessFlags flags) {
			return (flags & (AccessFlags.Protected | AccessFlags.Internal)) == (AccessFlags.Protected | AccessFlags.Internal);
		}

		public static bool IsPrivate(AccessFlags flags) {
			return (flags & AccessFlags.Private) == AccessFlags.Private;
		}

		public static bool IsStatic(AccessFlags flags) {
			return (flags & AccessFlags.Static) == AccessFlags.Static;
		}

		public static string GetDisplayString(AccessFlags flags) {
			StringBuilder sb = new StringBuilder();
			if (IsStatic(flags)) {
				sb.Append("static ");
			}
			if (IsInternalProtected(flags)) {
				sb.Append("internal protected");
			} else if (IsInternal(flags)) {
				sb.Append("internal");
			} else if (IsProtected(flags)) {
				sb.Append("protected");
			} else if (IsPrivate(flags)) {
				sb.Append("private");
			} else if (IsPublic(flags)) {
				sb.Append("public");
			} else if (sb.Length == 0) {
				sb.Append("(none)");
			}
			return sb.ToString().Trim();
		}

		public static AccessFlags GetAccessFlags(AccessModifier modifier) {
			AccessFlags flags = AccessFlags.None;
			switch (modifier) {
				case AccessModifier.Private:
					flags |= AccessFlags.Private;
					break;
				case AccessModifier.Internal:
					flags |= AccessFlags.Internal;
					break;
				case AccessModifier.ProtectedAndInternal:
				case AccessModifier.ProtectedOrInternal:
					flags |= AccessFlags.Protected | AccessFlags.Internal;
					break;
				case AccessModifier.Protected:
					flags |= AccessFlags.Protected;
					break;
				case AccessModifier.Public:
				case AccessModifier.NestedPublic:
				case AccessModifier.NotSpecified:
					flags |= AccessFlags.Public;
					break;
			}
			return flags;
		}

		public static AccessFlags GetAccessFlags(IModifiers modifiers) {
			if (null != modifiers) {
				return AccessFlagsHelper.GetAccessFlags(modifiers.Access);
			}
			return AccessFlags.None;
		}

		public static AccessFlags GetAccessFlags(object source) {
			return AccessFlagsHelper.GetAccessFlags(source as IModifiers);
		}
		#endregion
	}
}
