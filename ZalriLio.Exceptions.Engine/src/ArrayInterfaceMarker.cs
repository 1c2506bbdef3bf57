/// <summary>
/// Describes the built-in value-type base type as one shared instance reached through GetInstance,
/// whose constructor registers it with TypeIdRegistry for the number TypeIdentifier returns. Name,
/// base type, flags and the empty interface and method lists are fixed, while Fields and
/// ImplicitOverrides return null.
/// </summary>
internal sealed class ArrayInterfaceMarker : IType, ZalriLio.Exceptions.Code.Interfaces.IDescribedObject
{
    private readonly uint typeId;

    private ArrayInterfaceMarker()
    {
        typeId = TypeIdRegistry.GetOrAssignId(this);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static ArrayInterfaceMarker GetInstance()
    {
        return instance;
    }

    public object Owner { get { return null; } }

    public bool Equals(IType type)
    {
        // Compares references, so only this one instance is equal; any other IType, or null, gives
        // false.
        return (object)type == (object)this;
    }

    public IType BaseType { get { return Defaults.GetObjectType(); } }

    public System.Collections.Generic.IEnumerable<IType> Interfaces { get { return interfaces; } }

    public System.Collections.Generic.IEnumerable<IMethodReference> Methods { get { return methods; } }

    public string Name { get { return "ValueType"; } }

    public TypeFlags Flags { get { return TypeFlags.Abstract; } }

    public System.Collections.Generic.IEnumerable<IVariable> Fields { get { return null; } }

    /// <summary>
    /// There are no implicit overrides on a ValueType.Equals method.
    /// All user defined structs are implicitly sealed/final.
    /// </summary>
    public System.Collections.Generic.IEnumerable<IMethodOverrideMapping> ImplicitOverrides { get { return null; } }

    public uint TypeIdentifier { get { return typeId; } }

    public override string ToString()
    {
        return Name;
    }

    // Use of this type in a collection can break the identity function.
    public override bool Equals(object obj)
    {
        // A non-IType object becomes null through the as cast, which the reference check rejects.
        return Equals(obj as IType);
    }

    public override int GetHashCode()
    {
        // A constant hash fits reference equality, since only one instance exists.
        return 942118964;
    }

    /// <summary>
    /// Built once when the class initializes; the private constructor permits no other instance.
    /// </summary>
    private static ArrayInterfaceMarker instance = new ArrayInterfaceMarker();
    private static readonly System.Collections.Generic.IEnumerable<IType> interfaces = new System.Collections.Generic.List<IType>();
    private static readonly System.Collections.Generic.IEnumerable<IMethodReference> methods = new System.Collections.Generic.List<IMethodReference>();
}
