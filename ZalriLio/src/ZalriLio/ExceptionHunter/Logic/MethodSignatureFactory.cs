using System;
using System.Text;

namespace ZalriLio.ExceptionHunter.Logic {

	/// <summary>
	/// Builds method signatures in the form "Name(ParameterType, ...) : ReturnType".
	/// </summary>
	public class MethodSignatureFactory {

		/// <summary>
		/// The longest parameter list a short signature shows before it is cut off with "...".
		/// </summary>
		private const int MaxShortParameterListLength = 60;

		private static readonly MethodSignatureFactory instance = new MethodSignatureFactory();

		private MethodSignatureFactory() {
		}

		public static MethodSignatureFactory Get() {
			return instance;
		}

		/// <summary>
		/// The full signature: qualified type names, except the primitive types, which are well known by
		/// their short names. Methods that differ only in their parameter or return types differ here.
		/// </summary>
		public string GetSignatureReturnTypeLast(IMethod method) {
			return BuildSignature(method, false, int.MaxValue);
		}

		/// <summary>
		/// The signature for display: short type names, and a long parameter list cut off with "...".
		/// </summary>
		public string GetShortTruncatedSignatureReturnTypeLast(IMethod method) {
			return BuildSignature(method, true, MaxShortParameterListLength);
		}

		private static string GetTypeName(IType type, bool shortName) {
			if (type == null) {
				return "void";
			}
			if (shortName || PrimitiveTypeNames.IsPrimitiveType(type)) {
				return type.Name;
			}
			return type.QualifiedName;
		}

		private static string BuildSignature(IMethod method, bool shortNames, int maxParameterListLength) {
			StringBuilder sb = new StringBuilder(method.Name);
			sb.Append('(');
			int start = sb.Length;
			foreach (IType type in method.ParameterTypes) {
				string separator = (sb.Length > start) ? ", " : "";
				string name = GetTypeName(type, shortNames);
				if (sb.Length - start + separator.Length + name.Length > maxParameterListLength) {
					sb.Append(separator);
					sb.Append("...");
					break;
				}
				sb.Append(separator);
				sb.Append(name);
			}
			sb.Append(") : ");
			sb.Append(GetTypeName(method.ReturnType, shortNames));
			return sb.ToString();
		}
	}
}
