/*
 * Models an unmanaged pointer type (T*) as a wrapper around its pointee, built the same way as the
 * by-reference model. Access, full name, assembly and PDB queries are forwarded to the pointee
 * when it is an IClass. The pointer itself exposes no fields, interfaces or methods. Equality and
 * hashing depend only on the pointee, and binding generic parameters produces a new pointer over
 * the bound pointee.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class PointerTypeModel : IBindableType, IType, IClass, IDescribedObject, IModifiers
{
    // Fields
    private readonly IType _pointerTo;
    private IType _baseType;
    private readonly uint _typeIdentifier;

    // Methods
    public PointerTypeModel(IType pointerTo)
    {
        if (pointerTo == null)
        {
            throw new System.ArgumentNullException("pointerTo", ExceptionMessages.PointerPointerToMustNotBeNull);
        }
        this._pointerTo = pointerTo;
        // The identifier comes once from TypeIdRegistry and is what TypeIdentifier returns from
        // then on.
        this._typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
    }

    // Properties: IDescribedObject
    public object Owner
    {
        get
        {
            return this._pointerTo.Owner;
        }
    }

    // Methods: IType
    public bool Equals(IType type)
    {
        PointerTypeModel that = type as PointerTypeModel;
        if (that == null)
        {
            return false;
        }
        // Equal only to another pointer model over an equal pointee; a by-reference or array model
        // over the same type is unequal.
        return this._pointerTo.Equals(that._pointerTo);
    }

    // Properties: IType
    public TypeFlags Flags
    {
        get
        {
            // Shares its flag value with the by-reference model, so telling the two apart needs a
            // type test or PointeeType rather than Flags.
            return TypeFlags.IsByref;
        }
    }

    public IType BaseType
    {
        get
        {
            if (this._baseType == null)
            {
                // For Derived* whose Derived has base Base, the cached base is a new Base*. A
                // pointee without a base gives the ArrayInterfaceMarker instance.
                if (this._pointerTo.BaseType != null)
                {
                    this._baseType = new PointerTypeModel(this._pointerTo.BaseType);
                }
                else
                {
                    this._baseType = ArrayInterfaceMarker.GetInstance();
                }
            }
            return this._baseType;
        }
    }

    public System.Collections.Generic.IEnumerable<IType> Interfaces
    {
        get
        {
            return null;
        }
    }

    public System.Collections.Generic.IEnumerable<IVariable> Fields
    {
        get
        {
            return null;
        }
    }

    public System.Collections.Generic.IEnumerable<IMethodReference> Methods
    {
        get
        {
            return new IMethodReference[0];
        }
    }

    public string Name
    {
        get
        {
            // A pointee named Int32 gives Int32*; FullName appends the same suffix to the
            // pointee's full name when one is available.
            return this._pointerTo.Name + "*";
        }
    }

    public System.Collections.Generic.IEnumerable<IMethodOverrideMapping> ImplicitOverrides
    {
        get
        {
            return null;
        }
    }

    public uint TypeIdentifier
    {
        get
        {
            return this._typeIdentifier;
        }
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as IType);
    }

    public override int GetHashCode()
    {
        // Only the pointee is hashed, which matches Equals, so equal pointers always hash alike.
        return this._pointerTo.GetHashCode();
    }

    // Properties: IClass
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
        get { return false; }
    }

    public AccessModifier Access
    {
        get
        {
            IClass type = this._pointerTo as IClass;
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
            IClass type = this._pointerTo as IClass;
            if (type != null)
            {
                return type.FullName + "*";
            }
            return this._pointerTo.Name + "*";
        }
    }

    public string AssemblyName
    {
        get
        {
            IClass type = this._pointerTo as IClass;
            if (type != null)
            {
                return type.AssemblyName;
            }
            return null;
        }
    }

    public string PdbFilename
    {
        get
        {
            IClass type = this._pointerTo as IClass;
            if (type != null)
            {
                return type.PdbFilename;
            }
            // A pointee that is not an IClass gives no PDB file name; null is returned rather than
            // an error.
            return null;
        }
    }

    System.Collections.Generic.ICollection<IClassMethod> IClass.Methods
    {
        get
        {
            return new IClassMethod[0];
        }
    }

    public IClassMethod this[string methodName]
    {
        get
        {
            // Any lookup by name fails, consistent with the empty method collections.
            throw new MethodNotFoundException(ExceptionMessages.PointerHasNoMethods);
        }
    }

    public IClass Superclass
    {
        get
        {
            return null;
        }
    }

    System.Collections.Generic.IEnumerable<IClass> IClass.Interfaces
    {
        get
        {
            return new IClass[0];
        }
    }

    // Methods: IBindableType
    public IType TypeByBindingParameters(System.Collections.Generic.IDictionary<IType, IType> bindings)
    {
        // Only a bindable pointee can change; otherwise this same instance is returned.
        IBindableType bindable = this._pointerTo as IBindableType;
        if (bindable != null)
        {
            return new PointerTypeModel(bindable.TypeByBindingParameters(bindings));
        }
        return this;
    }

    public IMethodReference MethodByBindingParameters(IMethodReference method, System.Collections.Generic.IDictionary<IType, IType> bindings)
    {
        // Always throws because pointers have no methods to bind.
        throw new System.InvalidOperationException();
    }

    public IType PointeeType
    {
        get
        {
            return this._pointerTo;
        }
    }
}
