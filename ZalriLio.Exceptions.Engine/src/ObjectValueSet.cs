using System;
using System.Collections.Generic;

/// <summary>
/// The abstract value of one variable or stack slot: either a finite set of exact types (a newly
/// created object has exactly one), or any subclass of a base type apart from the excluded
/// subtrees. It also records whether the value can be null, facts about it keyed by an object
/// (SetKeyPresence), the variable it was loaded from and, for an address, the variables it points to.
/// </summary>
internal sealed class ObjectValueSet : IValueSet, ICopyable<IValueSet>
{
	private readonly IVariable m_variable;
	private IType m_baseType;
	private bool m_finiteTypes = true;
	private List<IType> m_types = new List<IType>();
	private List<IType> m_excludedTypes;
	private List<IType> m_interfaces;
	private NullabilityState m_nullability = NullabilityState.MightBeNull;
	private Dictionary<object, Presence> m_keys;
	private IVariable m_source;
	private IValueSet m_sourceValueSet;
	private List<IVariable> m_references;

	public ObjectValueSet(IVariable variable)
	{
		if (variable == null)
		{
			throw new ArgumentNullException("variable");
		}

		m_variable = variable;

		// A stack slot is no source: only a named variable is.
		m_source = (variable is UnspecifiedVariable || variable is ReferenceVariable) ? null : variable;
		m_baseType = variable.BaseType;
	}

	/// <summary>
	/// A value of exactly the given type that is not null, as a new object is.
	/// </summary>
	public static ObjectValueSet NewObject(IType type)
	{
		ObjectValueSet value = new ObjectValueSet(UnspecifiedVariable.GetInstance());
		value.BaseType = type;
		value.m_nullability = NullabilityState.NotNull;
		return value;
	}

	/// <summary>
	/// Any value of the given type or a subclass, possibly null.
	/// </summary>
	public static ObjectValueSet UnknownValue(IType type)
	{
		ObjectValueSet value = new ObjectValueSet(UnspecifiedVariable.GetInstance());
		value.m_finiteTypes = false;
		value.m_baseType = type ?? Defaults.GetObjectType();
		return value;
	}

	/// <summary>
	/// The top value of a stacked value set, or the value itself.
	/// </summary>
	internal static ObjectValueSet TopOf(IValueSet value)
	{
		StackedValueSet stacked = value as StackedValueSet;
		if (stacked != null)
		{
			return stacked.CallStackDepth > 0 ? (ObjectValueSet)stacked.Peek() : null;
		}

		return value as ObjectValueSet;
	}

	/// <summary>
	/// The value as an exception thrown: an object (never null) of the same types, without the
	/// facts that only matter for a variable. Subtypes excluded by catch blocks stay possible,
	/// which keeps the values of one exception equal however they were caught on the way.
	/// </summary>
	internal ObjectValueSet AsThrown()
	{
		ObjectValueSet thrown = Clone();
		thrown.m_nullability = NullabilityState.NotNull;
		thrown.m_keys = null;
		thrown.m_excludedTypes = null;
		thrown.m_interfaces = null;
		thrown.m_source = null;
		thrown.m_sourceValueSet = null;
		thrown.m_references = null;
		return thrown;
	}

	#region Types

	public IType BaseType
	{
		get
		{
			return m_baseType;
		}

		set
		{
			// For a finite set, the value becomes exactly this type.
			m_baseType = value;
			m_excludedTypes = null;
			if (m_finiteTypes)
			{
				m_types = new List<IType>();
				if (value != null)
				{
					m_types.Add(value);
				}
			}
		}
	}

	public bool FiniteTypes
	{
		get
		{
			return m_finiteTypes;
		}

		set
		{
			if (value == m_finiteTypes)
			{
				return;
			}

			m_finiteTypes = value;
			m_types = new List<IType>();
			if (value && m_baseType != null)
			{
				m_types.Add(m_baseType);
			}
		}
	}

	public IEnumerable<IType> Interfaces
	{
		get
		{
			if (m_interfaces == null)
			{
				return new IType[0];
			}

			return m_interfaces;
		}

		set
		{
			m_interfaces = value == null ? null : new List<IType>(value);
		}
	}

	public void AddInterfacesFrom(IType type)
	{
		if (type == null || type.Interfaces == null)
		{
			return;
		}

		if (m_interfaces == null)
		{
			m_interfaces = new List<IType>();
		}

		foreach (IType implemented in type.Interfaces)
		{
			if (!Contains(m_interfaces, implemented))
			{
				m_interfaces.Add(implemented);
			}
		}
	}

	/// <summary>
	/// True when no value at all is left (the null value aside).
	/// </summary>
	public bool IsEmpty
	{
		get
		{
			if (m_finiteTypes)
			{
				return m_types.Count == 0;
			}

			return m_excludedTypes != null && Contains(m_excludedTypes, m_baseType);
		}
	}

	public bool MightBeSubclass
	{
		get { return !m_finiteTypes; }
	}

	public IEnumerable<IType> GetPossibleTypes(ITypeProvider typeProvider)
	{
		if (m_finiteTypes)
		{
			return new List<IType>(m_types);
		}

		List<IType> result = new List<IType>();
		if (m_baseType == null)
		{
			return result;
		}

		if (!IsExcluded(m_baseType, typeProvider))
		{
			result.Add(m_baseType);
		}

		if (typeProvider != null)
		{
			foreach (IType subclass in typeProvider.GetAllSubclassesOfType(m_baseType))
			{
				if (!IsExcluded(subclass, typeProvider) && !Contains(result, subclass))
				{
					result.Add(subclass);
				}
			}
		}

		return result;
	}

	private bool IsExcluded(IType type, ITypeProvider provider)
	{
		if (m_excludedTypes == null)
		{
			return false;
		}

		foreach (IType excluded in m_excludedTypes)
		{
			if (excluded.Equals(type) || (provider != null && provider.DerivesFrom(excluded, type)))
			{
				return true;
			}
		}

		return false;
	}

	private static bool Derives(ITypeProvider provider, IType baseType, IType subType)
	{
		if (baseType == null || subType == null)
		{
			return false;
		}

		if (baseType.Equals(subType))
		{
			return true;
		}

		return provider != null && provider.DerivesFrom(baseType, subType);
	}

	private static bool Contains(List<IType> types, IType type)
	{
		foreach (IType candidate in types)
		{
			if (candidate == null ? type == null : candidate.Equals(type))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The values that are of the type (assignable to it), or with exclude the values that are not.
	/// </summary>
	public IValueSet PossibleValuesOfType(IType type, ITypeProvider provider, bool exclude)
	{
		ObjectValueSet result = this.Clone();
		if (exclude)
		{
			result.ExcludeType(type, provider);
			return result;
		}

		if (m_finiteTypes)
		{
			result.m_types = new List<IType>();
			foreach (IType possible in m_types)
			{
				if (Derives(provider, type, possible))
				{
					result.m_types.Add(possible);
				}
			}

			return result;
		}

		if (Derives(provider, type, m_baseType))
		{
			return result;
		}

		if (Derives(provider, m_baseType, type) && !IsExcluded(type, provider))
		{
			result.m_baseType = type;
			return result;
		}

		// An unrelated class: nothing of that type can be held here.
		result.m_finiteTypes = true;
		result.m_types = new List<IType>();
		result.m_excludedTypes = null;
		return result;
	}

	/// <summary>
	/// Removes the values that are of the type (the type and its subclasses).
	/// </summary>
	public void ExcludeType(IType type, ITypeProvider provider)
	{
		if (type == null)
		{
			return;
		}

		if (m_finiteTypes)
		{
			List<IType> kept = new List<IType>();
			foreach (IType possible in m_types)
			{
				if (!Derives(provider, type, possible))
				{
					kept.Add(possible);
				}
			}

			m_types = kept;
			return;
		}

		if (Derives(provider, type, m_baseType))
		{
			// Every value is of the excluded type.
			m_finiteTypes = true;
			m_types = new List<IType>();
			m_excludedTypes = null;
			return;
		}

		if (Derives(provider, m_baseType, type))
		{
			if (m_excludedTypes == null)
			{
				m_excludedTypes = new List<IType>();
			}

			if (!Contains(m_excludedTypes, type))
			{
				m_excludedTypes.Add(type);
			}
		}
	}

	#endregion

	#region Combining and storing

	/// <summary>
	/// Widens this set to hold the other's values too; true when anything changed.
	/// </summary>
	public bool CombineWith(IValueSet valueSet, ITypeProvider typeProvider)
	{
		ObjectValueSet other = TopOf(valueSet);
		if (other == null || other == this)
		{
			return false;
		}

		bool changed = false;

		if (m_nullability != other.m_nullability && m_nullability != NullabilityState.MightBeNull)
		{
			m_nullability = NullabilityState.MightBeNull;
			changed = true;
		}

		if (m_finiteTypes && other.m_finiteTypes)
		{
			foreach (IType type in other.m_types)
			{
				if (!Contains(m_types, type))
				{
					m_types.Add(type);
					changed = true;
				}
			}

			if (m_types.Count == 1)
			{
				m_baseType = m_types[0];
			}
			else if (m_types.Count > 1 && typeProvider != null)
			{
				m_baseType = typeProvider.CommonSuperTypeForTypes(m_baseType, other.m_baseType);
			}
		}
		else if (m_finiteTypes)
		{
			// Becomes open: the common base of this set's types and the other's base type.
			IType common = other.m_baseType;
			foreach (IType type in m_types)
			{
				common = CommonBase(typeProvider, common, type);
			}

			m_finiteTypes = false;
			m_types = new List<IType>();
			m_baseType = common;
			m_excludedTypes = other.m_excludedTypes == null ? null : new List<IType>(other.m_excludedTypes);
			changed = true;
		}
		else
		{
			IEnumerable<IType> otherTypes = other.m_finiteTypes ? (IEnumerable<IType>)other.m_types : new IType[] { other.m_baseType };
			foreach (IType type in otherTypes)
			{
				if (type == null)
				{
					continue;
				}

				if (!Derives(typeProvider, m_baseType, type))
				{
					m_baseType = CommonBase(typeProvider, m_baseType, type);
					changed = true;
				}

				if (m_excludedTypes != null)
				{
					// A value of an excluded type is possible again.
					for (int i = m_excludedTypes.Count - 1; i >= 0; i--)
					{
						if (Derives(typeProvider, m_excludedTypes[i], type) || Derives(typeProvider, type, m_excludedTypes[i]))
						{
							if (other.m_finiteTypes || other.m_excludedTypes == null || !Contains(other.m_excludedTypes, m_excludedTypes[i]))
							{
								m_excludedTypes.RemoveAt(i);
								changed = true;
							}
						}
					}
				}
			}
		}

		if (m_interfaces != null)
		{
			// Only the interfaces both sets are known to implement are kept.
			List<IType> common = new List<IType>();
			foreach (IType implemented in m_interfaces)
			{
				if (other.m_interfaces != null && Contains(other.m_interfaces, implemented))
				{
					common.Add(implemented);
				}
			}

			if (common.Count != m_interfaces.Count)
			{
				m_interfaces = common.Count == 0 ? null : common;
				changed = true;
			}
		}

		if (m_keys != null)
		{
			List<object> keys = new List<object>(m_keys.Keys);
			foreach (object key in keys)
			{
				Presence otherPresence = other.KeyPresence(key);
				if (otherPresence != m_keys[key] && m_keys[key] != Presence.Possible)
				{
					m_keys[key] = Presence.Possible;
					changed = true;
				}
			}
		}

		if (other.m_keys != null)
		{
			foreach (KeyValuePair<object, Presence> key in other.m_keys)
			{
				if (m_keys == null || !m_keys.ContainsKey(key.Key))
				{
					if (key.Value != Presence.Absent)
					{
						SetKeyPresence(key.Key, Presence.Possible);
						changed = true;
					}
				}
			}
		}

		if (m_references != null || other.m_references != null)
		{
			List<IVariable> references = m_references == null ? new List<IVariable>() : new List<IVariable>(m_references);
			if (other.m_references != null)
			{
				foreach (IVariable reference in other.m_references)
				{
					if (!references.Contains(reference))
					{
						references.Add(reference);
						changed = true;
					}
				}
			}

			m_references = references;
		}

		if (m_source != null && !object.Equals(m_source, other.m_source))
		{
			m_source = null;
		}

		if (m_sourceValueSet != null && m_sourceValueSet != other.m_sourceValueSet)
		{
			m_sourceValueSet = null;
		}

		return changed;
	}

	private static IType CommonBase(ITypeProvider provider, IType left, IType right)
	{
		if (left == null)
		{
			return right;
		}

		if (right == null || left.Equals(right))
		{
			return left;
		}

		if (provider == null)
		{
			return Defaults.GetObjectType();
		}

		return provider.CommonSuperTypeForTypes(left, right);
	}

	/// <summary>
	/// Takes the other set's values (its top value, for a stacked set); this set's own source stays.
	/// </summary>
	public void Store(IValueSet valueSet)
	{
		ObjectValueSet other = TopOf(valueSet);
		if (other == null)
		{
			Empty();
			return;
		}

		m_baseType = other.m_baseType;
		m_finiteTypes = other.m_finiteTypes;
		m_types = new List<IType>(other.m_types);
		m_excludedTypes = other.m_excludedTypes == null ? null : new List<IType>(other.m_excludedTypes);
		m_interfaces = other.m_interfaces == null ? null : new List<IType>(other.m_interfaces);
		m_nullability = other.m_nullability;
		m_keys = other.m_keys == null ? null : new Dictionary<object, Presence>(other.m_keys);
		m_references = other.m_references == null ? null : new List<IVariable>(other.m_references);
		m_sourceValueSet = other.m_sourceValueSet;
	}

	public void Empty()
	{
		m_finiteTypes = true;
		m_types = new List<IType>();
		m_excludedTypes = null;
		m_interfaces = null;
		m_keys = null;
		m_references = null;
		m_nullability = NullabilityState.MightBeNull;
	}

	/// <summary>
	/// Reading a variable leaves it as it was: the value read is a copy.
	/// </summary>
	public IValueSet Load()
	{
		return Clone();
	}

	public IValueSet Peek()
	{
		return this;
	}

	public ObjectValueSet Clone()
	{
		ObjectValueSet clone = new ObjectValueSet(m_variable);
		clone.Store(this);
		clone.m_source = m_source;
		return clone;
	}

	IValueSet ICopyable<IValueSet>.Clone()
	{
		return Clone();
	}

	#endregion

	#region Null and keys

	public NullabilityState Nullability
	{
		get { return m_nullability; }
		set { m_nullability = value; }
	}

	public void SetKeyPresence(object key, Presence isPresent)
	{
		if (m_keys == null)
		{
			m_keys = new Dictionary<object, Presence>();
		}

		m_keys[key] = isPresent;
	}

	public Presence KeyPresence(object key)
	{
		Presence presence;
		if (m_keys != null && m_keys.TryGetValue(key, out presence))
		{
			return presence;
		}

		return Presence.Absent;
	}

	public IDictionary<object, Presence> KeysPresent
	{
		get
		{
			Dictionary<object, Presence> present = new Dictionary<object, Presence>();
			if (m_keys != null)
			{
				foreach (KeyValuePair<object, Presence> key in m_keys)
				{
					if (key.Value != Presence.Absent)
					{
						present[key.Key] = key.Value;
					}
				}
			}

			return present;
		}
	}

	/// <summary>
	/// Drops the keys that are known to be absent.
	/// </summary>
	public void ShrinkKeys()
	{
		if (m_keys == null)
		{
			return;
		}

		m_keys = new Dictionary<object, Presence>(KeysPresent);
		if (m_keys.Count == 0)
		{
			m_keys = null;
		}
	}

	public void ClearKeys()
	{
		m_keys = null;
	}

	#endregion

	#region Where the value came from

	public IVariable Source
	{
		get { return m_source; }
		set { m_source = value; }
	}

	public IValueSet SourceValueSet
	{
		get { return m_sourceValueSet; }
		set { m_sourceValueSet = value; }
	}

	public IEnumerable<IVariable> References
	{
		get { return m_references; }
		set { m_references = value == null ? null : new List<IVariable>(value); }
	}

	#endregion

	#region Equality

	/// <summary>
	/// Equal when both hold the same values: types, exclusions, interfaces, nullability and keys.
	/// </summary>
	public bool ValuesEqualTo(IValueSet compareTo)
	{
		ObjectValueSet other = TopOf(compareTo);
		if (other == null)
		{
			return false;
		}

		if (other == this)
		{
			return true;
		}

		if (m_finiteTypes != other.m_finiteTypes || m_nullability != other.m_nullability)
		{
			return false;
		}

		if (m_finiteTypes)
		{
			if (!SameTypes(m_types, other.m_types))
			{
				return false;
			}
		}
		else if (!object.Equals(m_baseType, other.m_baseType) || !SameTypes(m_excludedTypes, other.m_excludedTypes))
		{
			return false;
		}

		if (!SameTypes(m_interfaces, other.m_interfaces))
		{
			return false;
		}

		IDictionary<object, Presence> mine = KeysPresent;
		IDictionary<object, Presence> theirs = other.KeysPresent;
		if (mine.Count != theirs.Count)
		{
			return false;
		}

		foreach (KeyValuePair<object, Presence> key in mine)
		{
			Presence presence;
			if (!theirs.TryGetValue(key.Key, out presence) || presence != key.Value)
			{
				return false;
			}
		}

		return true;
	}

	private static bool SameTypes(List<IType> left, List<IType> right)
	{
		int leftCount = left == null ? 0 : left.Count;
		int rightCount = right == null ? 0 : right.Count;
		if (leftCount != rightCount)
		{
			return false;
		}

		if (leftCount == 0)
		{
			return true;
		}

		foreach (IType type in left)
		{
			if (!Contains(right, type))
			{
				return false;
			}
		}

		return true;
	}

	public override bool Equals(object obj)
	{
		IValueSet other = obj as IValueSet;
		return other != null && ValuesEqualTo(other);
	}

	/// <summary>
	/// Agrees with ValuesEqualTo: made from the parts it compares, independent of their order.
	/// </summary>
	public override int GetHashCode()
	{
		int hash = m_finiteTypes ? 17 : 31;
		hash = (hash * 29) + (int)m_nullability;
		if (m_finiteTypes)
		{
			foreach (IType type in m_types)
			{
				hash ^= type == null ? 0 : type.GetHashCode();
			}
		}
		else if (m_baseType != null)
		{
			hash ^= m_baseType.GetHashCode();
		}

		return hash;
	}

	#endregion
}
