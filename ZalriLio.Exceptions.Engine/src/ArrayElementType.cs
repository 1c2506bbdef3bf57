/*
 * Models an array type over an element type and gives it the members the analysis needs. These are
 * synthetic get, set and address methods and two constructors. When a list generic is supplied,
 * the array also gets the list interface and its methods, instantiated over the element type. The
 * base-type chain mirrors the element's own chain and ends at the supplied System.Array type.
 * Derived data such as the base, the interface array, the method list and the overrides is built
 * lazily on first access and cached in fields. Binding generic parameters rebuilds the array over
 * the bound element and reuses the same Array, Int32, list and resolver dependencies.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class ArrayElementType : IBindableType, IType, IClass, IDescribedObject, IModifiers
{
    // Fields

    private readonly IType _arrayOf;
    /// <summary>
    /// Compared by Equals and mixed into GetHashCode, so arrays over one element type with
    /// different dimension counts are distinct.
    /// </summary>
    private readonly int _dimensions;
    private IType _baseType;

    private readonly IType _systemArray;
    private readonly IType _int32Type;
    private readonly IGenericType<IType> _listGeneric;

    private IType[] _interfaces;
    private IEnumerable<IMethodOverrideMapping> _implicitOverrides;
    /// <summary>
    /// Cached view over the list generic instantiated with the element type; it stays null when no
    /// list generic was given.
    /// </summary>
    private IType _listOfArrayOf;

    /// <summary>
    /// Filled once on the first read of Methods, and the same list is returned after that.
    /// </summary>
    private List<IMethodReference> _methods;
    private readonly uint _typeIdentifier;
    private readonly ITypeResolver _typeResolver;

    // Methods
    public ArrayElementType(IType arrayOf, IType systemArray, int dimensions, IType int32Type, IGenericType<IType> listGeneric, ITypeResolver typeResolver)
    {
        if (arrayOf == null)
        {
            throw new System.ArgumentNullException("arrayOf", ExceptionMessages.ArrayTypeArrayOfMustNotBeNull);
        }
        if (systemArray == null)
        {
            throw new System.ArgumentNullException("systemArray", ExceptionMessages.ArrayTypeSystemArrayMustNotBeNull);
        }

        this._arrayOf = arrayOf;
        this._systemArray = systemArray;
        this._dimensions = dimensions;

        this._int32Type = int32Type;
        // listGeneric may be null, which turns off the list interface, the list methods and
        // ListOfArrayOf. These dependencies are stored without checks, and Equals later reads
        // TypeIdentifier from int32Type.
        this._listGeneric = listGeneric;
        this._typeResolver = typeResolver;
        this._typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
    }

    private IType ListOfArrayOf
    {
        get
        {
            // Built only once and only when a list generic exists; later calls return the same
            // view, or null.
            if (this._listOfArrayOf == null && this._listGeneric != null)
            {
                this._listOfArrayOf = this._listGeneric.InstanceWithTypeParameters(new IType[] { this._arrayOf });
            }
            return this._listOfArrayOf;
        }
    }

    // Properties: IDescribedObject
    public object Owner
    {
        get
        {
            // Unlike the pointer and by-reference models, the owner is the resolver passed in
            // rather than the element's owner.
            return this._typeResolver;
        }
    }

    // Methods: IType
    public bool Equals(IType type)
    {
        ArrayElementType that = type as ArrayElementType;
        if (that == null)
        {
            return false;
        }

        if (this._dimensions != that._dimensions)
        {
            return false;
        }
        if (!this._arrayOf.Equals(that._arrayOf))
        {
            return false;
        }

        // The helper types are compared by identifier rather than by Equals, so arrays built from
        // the same Int32 and Array types match.
        if (this._int32Type.TypeIdentifier != that._int32Type.TypeIdentifier)
        {
            return false;
        }
        if (this._systemArray.TypeIdentifier != that._systemArray.TypeIdentifier)
        {
            return false;
        }

        // Either both sides have no list generic or both have equal ones; one null and one set
        // compares unequal.
        if (this._listGeneric != null)
        {
            if (that._listGeneric == null)
            {
                return false;
            }
            if (!this._listGeneric.Equals((object)that._listGeneric))
            {
                return false;
            }
        }
        else if (that._listGeneric != null)
        {
            return false;
        }

        return true;
    }

    // Properties: IType
    public TypeFlags Flags
    {
        get
        {
            return TypeFlags.IsArrayType;
        }
    }

    public IType BaseType
    {
        get
        {
            // For String[] whose String has base Object, the base is a new Object[] with the same
            // dimensions and dependencies. An element with no base gives the System.Array type.
            // The result is cached.
            if (this._baseType == null)
            {
                if (this._arrayOf.BaseType != null)
                {
                    this._baseType = new ArrayElementType(this._arrayOf.BaseType, this._systemArray, this._dimensions, this._int32Type, this._listGeneric, this._typeResolver);
                }
                else
                {
                    this._baseType = this._systemArray;
                }
            }
            return this._baseType;
        }
    }

    public System.Collections.Generic.IEnumerable<IType> Interfaces
    {
        get
        {
            // Without a list generic this stays null rather than empty, so readers must handle a
            // null sequence.
            if ((this._listGeneric != null) && (this._interfaces == null))
            {
                this._interfaces = new IType[] { this._listGeneric.InstanceWithTypeParameters(new IType[] { this._arrayOf }) };
            }
            return this._interfaces;
        }
    }

    public System.Collections.Generic.IEnumerable<IMethodReference> Methods
    {
        get
        {
            if (this._methods == null)
            {
                // The two constructor entries differ only in their first flag argument.
                this._methods = new List<IMethodReference>(new IMethodReference[] {
					new GetMethod(this, this._int32Type, this._typeResolver),
					new SetMethod(this, this._int32Type, this._typeResolver),
					new AddressMethod(this, this._int32Type, this._typeResolver),
					new ArrayConstructorMethod(false, this, this._int32Type, this._typeResolver),
					new ArrayConstructorMethod(true, this, this._int32Type, this._typeResolver)
				});

                // Each list method is wrapped as an InstantiatedMethod on this array, so it
                // appears as a member of the array type rather than of the list.
                if (this.ListOfArrayOf != null)
                {
                    foreach (IMethodReference method in this.ListOfArrayOf.Methods)
                    {
                        this._methods.Add(new InstantiatedMethod(method, this));
                    }
                }
            }
            return this._methods;
        }
    }

    public System.Collections.Generic.IEnumerable<IVariable> Fields
    {
        get
        {
            return null;
        }
    }

    public string Name
    {
        get
        {
            return this._arrayOf.Name + "[]";
        }
    }

    public System.Collections.Generic.IEnumerable<IMethodOverrideMapping> ImplicitOverrides
    {
        get
        {
            // Computed once for this array from CecilClass.FindImplicitOverrides and cached; a null
            // result is recomputed on the next read.
            if (this._implicitOverrides == null)
            {
                this._implicitOverrides = CecilClass.FindImplicitOverrides(this);
            }
            return this._implicitOverrides;
        }
    }

    public uint TypeIdentifier
    {
        get
        {
            return this._typeIdentifier;
        }
    }

    // Methods: IType
    public override bool Equals(object obj)
    {
        return this.Equals(obj as IType);
    }
    
    public override int GetHashCode()
    {
        // XOR of the element hash and the dimension count. Equal arrays share both values, so
        // their hashes agree. For the same element, 1 and 2 dimensions give different hashes.
        int nameHashCode = this._arrayOf.GetHashCode();
        nameHashCode ^= this._dimensions.GetHashCode();
        return nameHashCode;
    }

    public IType TypeByBindingParameters(System.Collections.Generic.IDictionary<IType, IType> bindings)
    {
        // A non-bindable element cannot change under the bindings, so this instance is returned as
        // it is.
        IBindableType arrayType = this._arrayOf as IBindableType;
        if (arrayType != null)
        {
            return new ArrayElementType(arrayType.TypeByBindingParameters(bindings), this._systemArray, this._dimensions, this._int32Type, this._listGeneric, this._typeResolver);
        }
        return this;
    }

    public IMethodReference MethodByBindingParameters(IMethodReference method, System.Collections.Generic.IDictionary<IType, IType> bindings)
    {
        // Always throws, so method binding must not be routed to an array type.
        throw new System.InvalidOperationException();
    }

    public IType ArrayOf
    {
        get
        {
            return this._arrayOf;
        }
    }

    public int Dimensions
    {
        get
        {
            return this._dimensions;
        }
    }

    // Properties: IClass
    // An array type is sealed and concrete; it is generic when its element type is.
    public bool IsSealed
    {
        get { return true; }
    }

    public bool IsInterface
    {
        get { return false; }
    }

    public bool IsAbstract
    {
        get { return false; }
    }

    public bool IsGeneric
    {
        get
        {
            IClass type = this._arrayOf as IClass;
            return type != null && type.IsGeneric;
        }
    }

    public AccessModifier Access
    {
        get
        {
            IClass type = this._arrayOf as IClass;
            if (type != null)
            {
                return type.Access;
            }
            return AccessModifier.Unknown;
        }
    }

    public string FullName
    {
        get
        {
            IClass type = this._arrayOf as IClass;
            if (type != null)
            {
                return type.FullName + "[]";
            }
            return this._arrayOf.Name + "[]";
        }
    }

    public string AssemblyName
    {
        get
        {
            IClass type = this._arrayOf as IClass;
            if (type != null)
            {
                return type.AssemblyName;
            }
            IDerivedFrom<IType> gtype = (this._arrayOf as IDerivedFrom<IType>);
            IClass type2 = gtype as IClass;
            if (type2 != null)
            {
                return type2.AssemblyName;
            }
            return null;
        }
    }

    public string PdbFilename
    {
        get
        {
            IClass type = this._arrayOf as IClass;
            if (type == null)
            {
                // Here a missing PDB source is an error: an element that is not an IClass raises
                // TypeNotFoundException, whereas the pointer and by-reference models return null.
                throw new TypeNotFoundException(ExceptionMessages.NoPDBForType);
            }
            return type.PdbFilename;
        }
    }

    public IClass Superclass
    {
        get
        {
            // Null when the base is not an IClass, for example when it is a System.Array type that
            // does not implement IClass.
            return this.BaseType as IClass;
        }
    }

    System.Collections.Generic.IEnumerable<IClass> IClass.Interfaces
    {
        get
        {
            // Deferred iterator that filters the interfaces on each enumeration; a null Interfaces
            // yields an empty sequence.
            if (this.Interfaces != null)
            {
                foreach (IType intface in this.Interfaces)
                {
                    IClass @class = intface as IClass;
                    if (@class != null)
                    {
                        yield return @class;
                    }
                }
            }
        }
    }

    System.Collections.Generic.ICollection<IClassMethod> IClass.Methods
    {
        get
        {
            if (this.Methods != null)
            {
                // A fresh list is built on every read and holds only the methods that are
                // IClassMethod; changing it does not touch the cached method list.
                IList<IClassMethod> methods = new List<IClassMethod>();
                foreach (IMethodReference method in this.Methods)
                {
                    IClassMethod methodCast = method as IClassMethod;
                    if (methodCast != null)
                    {
                        methods.Add(methodCast);
                    }
                }
                return methods;
            }
            return new IClassMethod[] { };
        }
    }

    public IClassMethod this[string methodName]
    {
        get
        {
            // A linear search that returns the first method with exactly this name. Among
            // overloads, the earliest in Methods wins, and the comparison is ordinal and
            // case-sensitive.
            foreach (IClassMethod method in ((IClass)this).Methods)
            {
                if (method.Name == methodName)
                {
                    return method;
                }
            }
            // The message is formatted with the invariant culture and includes the requested name.
            throw new MethodNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.NoSuchMethod, methodName));
        }
    }
}
