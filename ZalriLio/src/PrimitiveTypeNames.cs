/*
 * Checks whether a name is one of thirteen built-in numeric, character or boolean type names by
 * lookup in a set filled once by the static constructor. The three checks differ only in where the
 * name comes from: a plain string, a class's FullName or a type's QualifiedName.
 */
using C5;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Recognises the names of the primitive numeric and boolean types.
/// </summary>
internal static class PrimitiveTypeNames {

    private static readonly ICollection<string> names;

    static PrimitiveTypeNames() {
        names = new HashSet<string>();
        // Names must be namespace-qualified, so a short name such as Int32 or the alias int is not
        // matched.
        string[] primitives = new string[] {
            "System.Boolean",
            "System.Byte",
            "System.Char",
            "System.Decimal",
            "System.Double",
            "System.Int16",
            "System.Int32",
            "System.Int64",
            "System.SByte",
            "System.Single",
            "System.UInt16",
            "System.UInt32",
            "System.UInt64"
        };
        ((IExtensible<string>)names).AddAll(primitives);
    }

    internal static bool IsPrimitiveName(string name) {
        return names.Contains(name);
    }

    /// <summary>
    /// Reads FullName from the argument, so a null clazz throws rather than returning false.
    /// </summary>
    internal static bool IsPrimitiveClass(IClass clazz) {
        return names.Contains(clazz.FullName);
    }

    internal static bool IsPrimitiveType(IType type) {
        return names.Contains(type.QualifiedName);
    }
}
