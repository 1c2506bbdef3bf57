/*
 * Base for synthetic methods of array types: subclasses supply the name, return type and
 * parameters, and this class reports them as a public, instance, runtime-implemented member of the
 * array type. Sequence builds a new MethodSignature2 from those values on each read. Equality
 * needs an ArrayMethodBase with the same method name and an equal array type, and the hash
 * combines the same two values.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions.Code.Interfaces;

internal abstract class ArrayMethodBase : IMethodReference, IDescribedObject, IMethodImplementation
{
	protected readonly ArrayElementType arrayType;
	protected readonly IType int32Type;
	private readonly ITypeResolver typeResolver;

	public abstract string MethodName
	{
		get;
	}

	public abstract IType ReturnType
	{
		get;
	}

	public abstract IEnumerable<IVariable> Parameters
	{
		get;
	}

	public ArrayMethodBase(ArrayElementType arrayType, IType int32Type, ITypeResolver typeResolver)
	{
		this.arrayType = arrayType;
		this.int32Type = int32Type;
		this.typeResolver = typeResolver;
	}

	public IType MemberOf
	{
		get { return arrayType; }
	}

	public virtual bool Equals(IMethodReference method)
	{
		ArrayMethodBase other = method as ArrayMethodBase;
		if (other == null)
		{
			return false;
		}

		if (!other.MethodName.Equals(MethodName))
		{
			return false;
		}

		if (!other.arrayType.Equals(arrayType))
		{
			return false;
		}
		return true;
	}

	public MethodFlags Flags
	{
		get { return MethodFlags.Public | MethodFlags.Instance | MethodFlags.RuntimeImplemented; }
	}

	public IEnumerable<IMethodReference> Overrides
	{
		get { return null; }
	}

	public string Name
	{
		get { return MethodName; }
	}

	public ICodeSequence Sequence
	{
		get { return new MethodSignature2(Parameters, ReturnType, typeResolver); }
	}

	public bool HasImplementation
	{
		get { return true; }
	}

	public override bool Equals(object obj)
	{
		if (object.ReferenceEquals(this, obj))
		{
			return true;
		}

		// Casting to ArrayMethodBase first makes any other kind of object unequal, since the typed
		// Equals returns false for null.
		IMethodReference method = obj as ArrayMethodBase;
		return Equals(method);
	}

	public override int GetHashCode()
	{
		return arrayType.GetHashCode() ^ MethodName.GetHashCode();
	}
}
