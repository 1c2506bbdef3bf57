/// <summary>
/// Describes the general reference type as one shared instance built during static initialisation,
/// with its type identifier fixed at construction; equality is by reference, so only that instance
/// matches.
/// </summary>
internal sealed class ObjectTypeFallback : IType, ZalriLio.Exceptions.Code.Interfaces.IDescribedObject
{
	//
	// Constructor
	// 

	private ObjectTypeFallback()
	{
		// Runs once, since the constructor is private and only the static initialiser calls it. It
		// must not touch emptyInterfaces or emptyMethods, which are assigned after instance.
		typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
	}

	//
	// Singleton access
	// 

	public static ObjectTypeFallback GetInstance()
	{
		return instance;
	}

	//
	// Type description
	// 

	public object Owner
	{
		get { return null; }
	}

	public string Name
	{
		get { return "Reference"; }
	}

	public bool Equals(IType type)
	{
		// Reference comparison, so a null argument yields false.
		return type == this;
	}

	public IType BaseType
	{
		get { return Defaults.a(); }
	}

	public System.Collections.Generic.IEnumerable<IType> Interfaces
	{
		get { return emptyInterfaces; }
	}

	public System.Collections.Generic.IEnumerable<IVariable> Fields
	{
		// Unlike Interfaces and Methods, this yields null rather than an empty sequence, so
		// callers must check for null.
		get { return null; }
	}

	public System.Collections.Generic.IEnumerable<IMethodReference> Methods
	{
		get { return emptyMethods; }
	}

	public TypeFlags Flags
	{
		get { return TypeFlags.Class; }
	}

	public System.Collections.Generic.IEnumerable<IMethodOverrideMapping> ImplicitOverrides
	{
		get { return null; }
	}

	//
	// IDescribedObject implementation
	// 

	public uint TypeIdentifier
	{
		get { return typeIdentifier; }
	}

	//
	// Private fields
	// 

	private static readonly ObjectTypeFallback instance = new ObjectTypeFallback();
	private static readonly System.Collections.Generic.IEnumerable<IType> emptyInterfaces = new System.Collections.Generic.List<IType>();
	private static readonly System.Collections.Generic.IEnumerable<IMethodReference> emptyMethods = new System.Collections.Generic.List<IMethodReference>();

	private readonly uint typeIdentifier;

	//
	// Public methods
	// 

	public override string ToString()
	{
		return Name;
	}

	public override bool Equals(object obj)
	{
		// A non-IType argument becomes null and so compares unequal.
		return Equals(obj as IType);
	}

	public override int GetHashCode()
	{
		// A constant hash is consistent with Equals, because only this one instance is ever equal.
		return 392728594;
	}
}
