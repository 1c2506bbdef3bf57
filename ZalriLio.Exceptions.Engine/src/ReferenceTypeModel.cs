/*
 * Models a by-reference type (T&) as a thin wrapper around the type it refers to. Naming, access,
 * assembly and PDB queries go to the referenced type when it implements IClass. Member queries
 * report no interfaces, fields or methods. Identity follows the referenced type: Equals and
 * GetHashCode look only at it, and binding generic parameters rebuilds the wrapper over the bound
 * referenced type.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class ReferenceTypeModel : IBindableType, IType, IClass, IDescribedObject, IModifiers
{
	// Fields
	private readonly IType _referenceTo;
	private IType _baseType;
	private readonly uint _typeIdentifier;

	// Methods
	public ReferenceTypeModel(IType referenceTo)
	{
		if (referenceTo == null)
		{
			throw new System.ArgumentNullException("referenceTo", ExceptionMessages.ByrefReferenceToMustNotBeNull);
		}
		this._referenceTo = referenceTo;
		// The identifier is taken once from TypeIdRegistry at construction, and TypeIdentifier
		// returns it unchanged afterwards.
		this._typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
	}

	/// <summary>
	/// The type the reference points to.
	/// </summary>
	internal IType ReferenceTo
	{
		get
		{
			return this._referenceTo;
		}
	}

	public object Owner
	{
		get
		{
			return this._referenceTo.Owner;
		}
	}

	public bool Equals(IType type)
	{
		ReferenceTypeModel byref = type as ReferenceTypeModel;
		if (byref == null)
		{
			return false;
		}
		// Two by-reference wrappers are equal exactly when their referenced types are equal. Any
		// other IType is unequal, including a pointer or array model over the same type.
		return this._referenceTo.Equals(byref._referenceTo);
	}

	public TypeFlags Flags
	{
		get
		{
			return TypeFlags.IsByref;
		}
	}

	public IType BaseType
	{
		get
		{
			// The base is built once and cached. For Derived& whose Derived has base Base, the
			// result is a new Base& wrapper. A referenced type with no base yields the
			// ArrayInterfaceMarker instance instead.
			if (this._baseType == null)
			{
				if (this._referenceTo.BaseType != null)
				{
					this._baseType = new ReferenceTypeModel(this._referenceTo.BaseType);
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
			// A referenced type named Int32 gives Int32&.
			return (this._referenceTo.Name + "&");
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

	public IType TypeByBindingParameters(System.Collections.Generic.IDictionary<IType, IType> bindings)
	{
		// Only a bindable referenced type can change under the bindings; otherwise this same
		// instance is returned.
		IBindableType type = this._referenceTo as IBindableType;
		if (type != null)
		{
			return new ReferenceTypeModel(type.TypeByBindingParameters(bindings));
		}
		return this;
	}

	public IMethodReference MethodByBindingParameters(IMethodReference method, System.Collections.Generic.IDictionary<IType, IType> bindings)
	{
		// Always throws, since this type has no methods to bind, so method binding must not be
		// routed here.
		throw new System.InvalidOperationException();
	}

	// Properties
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
			IClass type = this._referenceTo as IClass;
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
			IClass type = this._referenceTo as IClass;
			// When the referenced type is not an IClass, its short Name stands in for the full
			// name, so Name and FullName then give the same text.
			if (type == null)
			{
				return (this._referenceTo.Name + "&");
			}
			return (type.FullName + "&");
		}
	}

	public string AssemblyName
	{
		get
		{
			IClass type = this._referenceTo as IClass;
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
			IClass type = this._referenceTo as IClass;
			if (type != null)
			{
				return type.PdbFilename;
			}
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
			// Every lookup by name fails, which matches the empty method collections above.
			throw new MethodNotFoundException(ExceptionMessages.ByRefHasNoMethods);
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

	public override bool Equals(object obj)
	{
		return this.Equals(obj as IType);
	}

	public override int GetHashCode()
	{
		// Hashing only the referenced type keeps the hash consistent with Equals, which compares
		// nothing else.
		return this._referenceTo.GetHashCode();
	}

	public IType ReferencedType
	{
		get
		{
			return this._referenceTo;
		}
	}
}
