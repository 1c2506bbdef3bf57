/// <summary>
/// The built-in types the code model asks the resolver for (ITypeResolver.ValueType), numbered as
/// the ECMA-335 element types. Float is the evaluation stack's floating-point type, modelled as
/// System.Double.
/// </summary>
internal enum TypeCategory {
    Int32 = 8,
    UInt32 = 9,
    Int64 = 10,
    UInt64 = 11,
    Single = 12,
    Float = 13,
    TypedReference = 22,
    NativeInt = 24,
    NativeUInt = 25,
    ObjectReference = 28
}
