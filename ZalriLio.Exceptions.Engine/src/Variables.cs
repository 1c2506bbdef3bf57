using System;
using Mono.Cecil;

/// <summary>
/// A variable whose address can be taken and stored through: a field.
/// </summary>
internal interface IAddressable : IVariable
{
	string Name { get; }

	IType DeclaringType { get; }
}

/// <summary>
/// A method parameter, known by its zero-based position and type. Two parameters at the same
/// position with the same type are the same variable, so every model of a method's parameters
/// shares the analysis slots.
/// </summary>
internal sealed class ArrayIndexParameter : IVariable
{
	private readonly int m_index;
	private readonly IType m_type;

	public ArrayIndexParameter(int index, IType type)
	{
		m_index = index;
		m_type = type;
	}

	public int Index
	{
		get { return m_index; }
	}

	public IType BaseType
	{
		get { return m_type; }
	}

	public bool StoreInClone
	{
		get { return true; }
	}

	public bool IsVolatile
	{
		get { return false; }
	}

	public IVariable NewVariableByBindingType(IType bindTo)
	{
		return new ArrayIndexParameter(m_index, bindTo);
	}

	public IValueSet CreateValue()
	{
		return new ObjectValueSet(this);
	}

	/// <summary>
	/// A parameter nothing was stored in holds any value of its type, null included.
	/// </summary>
	public IValueSet LoadDefaultValue(ITypeProvider typeProvider)
	{
		ObjectValueSet value = new ObjectValueSet(this);
		value.FiniteTypes = false;
		value.BaseType = m_type ?? Defaults.GetObjectType();
		return value;
	}

	public override bool Equals(object obj)
	{
		ArrayIndexParameter other = obj as ArrayIndexParameter;
		return other != null && other.m_index == m_index && object.Equals(other.m_type, m_type);
	}

	public override int GetHashCode()
	{
		return unchecked((m_index * 7919) ^ (m_type == null ? 0 : m_type.GetHashCode()));
	}
}

/// <summary>
/// A local variable of a method body; each instance is its own variable.
/// </summary>
internal sealed class LocalVariable : IVariable
{
	private readonly IType m_type;

	public LocalVariable(IType type)
	{
		m_type = type;
	}

	public IType BaseType
	{
		get { return m_type; }
	}

	public bool StoreInClone
	{
		get { return true; }
	}

	public bool IsVolatile
	{
		get { return false; }
	}

	public IVariable NewVariableByBindingType(IType bindTo)
	{
		return new LocalVariable(bindTo);
	}

	public IValueSet CreateValue()
	{
		return new ObjectValueSet(this);
	}

	public IValueSet LoadDefaultValue(ITypeProvider typeProvider)
	{
		ObjectValueSet value = new ObjectValueSet(this);
		value.FiniteTypes = false;
		value.BaseType = m_type ?? Defaults.GetObjectType();
		return value;
	}
}

/// <summary>
/// A field, one variable for every instance of its type; a call may change it, so it is
/// volatile and falls back to any value of its type after one.
/// </summary>
internal sealed class FieldVariable : IAddressable
{
	private readonly IType m_declaringType;
	private readonly string m_name;
	private readonly IType m_type;

	public FieldVariable(IType declaringType, string name, IType type)
	{
		m_declaringType = declaringType;
		m_name = name;
		m_type = type;
	}

	public string Name
	{
		get { return m_name; }
	}

	public IType DeclaringType
	{
		get { return m_declaringType; }
	}

	public IType BaseType
	{
		get { return m_type; }
	}

	public bool StoreInClone
	{
		get { return true; }
	}

	public bool IsVolatile
	{
		get { return true; }
	}

	public IVariable NewVariableByBindingType(IType bindTo)
	{
		return new FieldVariable(m_declaringType, m_name, bindTo);
	}

	public IValueSet CreateValue()
	{
		return new ObjectValueSet(this);
	}

	public IValueSet LoadDefaultValue(ITypeProvider typeProvider)
	{
		ObjectValueSet value = new ObjectValueSet(this);
		value.FiniteTypes = false;
		value.BaseType = m_type ?? Defaults.GetObjectType();
		return value;
	}

	public override bool Equals(object obj)
	{
		FieldVariable other = obj as FieldVariable;
		return other != null && other.m_name == m_name && object.Equals(other.m_declaringType, m_declaringType);
	}

	public override int GetHashCode()
	{
		return unchecked(m_name.GetHashCode() ^ (m_declaringType == null ? 0 : m_declaringType.GetHashCode()));
	}

	public override string ToString()
	{
		return m_declaringType == null ? m_name : m_declaringType.Name + "." + m_name;
	}
}

/// <summary>
/// Makes the field variables for Cecil's field definitions and references.
/// </summary>
internal static class FieldHelper
{
	public static IAddressable VariableForReference(FieldReference field, ITypeResolver resolver)
	{
		if (field == null)
		{
			throw new ArgumentNullException("field");
		}

		return new FieldVariable(
			CecilClass.ResolveType(field.DeclaringType, resolver),
			field.Name,
			CecilClass.ResolveType(field.FieldType, resolver));
	}

	public static IVariable Create(FieldDefinition field, ITypeResolver resolver)
	{
		return VariableForReference(field, resolver);
	}
}
