using System.Collections.Generic;

/// <summary>
/// The rest of SignatureCache: how a value set is written to the cache file and read back. A value
/// set is kept as the types it may hold (FiniteTypes) or as its base type and interfaces; a null
/// value (no owner, for a static method) is kept as a state with no types at all.
/// </summary>
internal sealed partial class SignatureCache
{
	private partial class IControlFlowState
	{
		public IControlFlowState(IValueSet values, SignatureCache cache)
		{
			if (values == null)
			{
				return;
			}

			finiteTypes = values.FiniteTypes;
			possibleTypes = new List<TypeKey>();
			if (finiteTypes)
			{
				foreach (IType type in values.GetPossibleTypes(null))
				{
					possibleTypes.Add(cache.Intern(new TypeKey((ZalriLio.Exceptions.Engine.IClass)type)));
				}
			}
			else
			{
				possibleTypes.Add(cache.Intern(new TypeKey((ZalriLio.Exceptions.Engine.IClass)values.BaseType)));
				interfaces = new List<TypeKey>();
				foreach (IType implemented in values.Interfaces)
				{
					interfaces.Add(cache.Intern(new TypeKey((ZalriLio.Exceptions.Engine.IClass)implemented)));
				}
			}
		}
	}

	/// <summary>
	/// The value set a stored state describes: any of its types exactly (not null, as thrown or
	/// created), or any value of its base type with its interfaces; null for the state of no value.
	/// </summary>
	private static IValueSet ResolveValueSet(IControlFlowState state, IAssemblyContext context)
	{
		if (state == null || state.possibleTypes == null)
		{
			return null;
		}

		if (!state.finiteTypes)
		{
			ObjectValueSet unknown = ObjectValueSet.UnknownValue(ResolveType(state.possibleTypes[0], context));
			if (state.interfaces != null && state.interfaces.Count > 0)
			{
				List<IType> interfaces = new List<IType>();
				foreach (TypeKey key in state.interfaces)
				{
					interfaces.Add(ResolveType(key, context));
				}
				unknown.Interfaces = interfaces;
			}
			return unknown;
		}

		ObjectValueSet values = null;
		foreach (TypeKey key in state.possibleTypes)
		{
			ObjectValueSet value = ObjectValueSet.NewObject(ResolveType(key, context));
			if (values == null)
			{
				values = value;
			}
			else
			{
				values.CombineWith(value, context.GetTypeProvider());
			}
		}

		if (values == null)
		{
			values = new ObjectValueSet(UnspecifiedVariable.GetInstance());
			values.Empty();
		}
		return values;
	}
}
