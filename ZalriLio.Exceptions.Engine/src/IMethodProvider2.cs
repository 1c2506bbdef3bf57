using System.Collections.Generic;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// What is known about one analysed signature: the exceptions it throws, the values it returns
/// (directly and through reference parameters) and the signatures it calls. Exceptions is null
/// until the signature has been analysed.
/// </summary>
internal sealed class ReturnInformation : IReturnInformation
{
	private List<ExceptionValue> m_exceptions;
	private IValueSet m_returnValues;
	private IList<IValueSet> m_valuesByReference;
	private List<IMethodSignature> m_calledMethods;

	public IEnumerable<ExceptionValue> Exceptions
	{
		get { return m_exceptions; }
	}

	public IValueSet ReturnValues
	{
		get { return m_returnValues; }
	}

	public IList<IValueSet> ValuesReturnByReference
	{
		get { return m_valuesByReference; }
	}

	public IList<IMethodSignature> CalledMethods
	{
		get { return m_calledMethods; }
	}

	public void SetExceptions(IEnumerable<ExceptionValue> exceptions)
	{
		m_exceptions = exceptions == null ? null : new List<ExceptionValue>(exceptions);
	}

	public void SetReturnValues(IValueSet returnValues)
	{
		m_returnValues = returnValues;
	}

	public void SetValuesReturnByReference(IList<IValueSet> values)
	{
		m_valuesByReference = values;
	}

	public void SetCalledMethods(IEnumerable<IMethodSignature> calledMethods)
	{
		m_calledMethods = calledMethods == null ? null : new List<IMethodSignature>(calledMethods);
	}
}

/// <summary>
/// The results of the analysis per signature, the method filters, and the answers about methods
/// the analysis needs: which implementations a (virtual) call can reach.
/// </summary>
internal sealed class IMethodProvider2 : IMethodProvider
{
	private readonly ITypeSystem m_typeSystem;
	private readonly Dictionary<IMethodSignature, ReturnInformation> m_results = new Dictionary<IMethodSignature, ReturnInformation>();
	private readonly List<KeyValuePair<IMethodFilter, int>> m_filters = new List<KeyValuePair<IMethodFilter, int>>();

	public IMethodProvider2(ITypeSystem typeSystem)
	{
		m_typeSystem = typeSystem;
	}

	#region Results

	private ReturnInformation Results(IMethodSignature sig, bool create)
	{
		ReturnInformation information;
		if (!m_results.TryGetValue(sig, out information) && create)
		{
			information = m_results[sig] = new ReturnInformation();
		}

		return information;
	}

	private IMethodSignature Signature(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
	{
		return IMethodSignature.Create(method, instance, parameters == null ? null : new List<IValueSet>(parameters), m_typeSystem);
	}

	/// <summary>
	/// Always an object; its Exceptions is null for a signature not analysed yet.
	/// </summary>
	public IReturnInformation GetReturnInformationForMethod(IMethodSignature sig)
	{
		ReturnInformation information = Results(sig, false);
		return information ?? new ReturnInformation();
	}

	public IReturnInformation GetReturnInformationForMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
	{
		return GetReturnInformationForMethod(Signature(method, instance, parameters));
	}

	public IList<IMethodSignature> GetMethodsCalledByMethod(IMethodSignature signature)
	{
		ReturnInformation information = Results(signature, false);
		if (information == null || information.CalledMethods == null)
		{
			return new IMethodSignature[0];
		}

		return information.CalledMethods;
	}

	public IList<IMethodSignature> GetMethodsCalledByMethod(IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
	{
		return GetMethodsCalledByMethod(Signature(method, instance, parameters));
	}

	/// <summary>
	/// The signatures analysed so far (with known exceptions).
	/// </summary>
	public ICollection<IMethodSignature> GetAnalyzedSignatures()
	{
		List<IMethodSignature> analysed = new List<IMethodSignature>();
		foreach (KeyValuePair<IMethodSignature, ReturnInformation> result in m_results)
		{
			if (result.Value.Exceptions != null)
			{
				analysed.Add(result.Key);
			}
		}

		return analysed;
	}

	/// <summary>
	/// Drops what is known about the signature, so that its return values and exceptions are worked
	/// out again the next time they are asked for (its analysis, or one it depends on, did not end).
	/// </summary>
	public void EnsureReturnValues(IMethodSignature sig)
	{
		m_results.Remove(sig);
	}

	public void SetReturnValues(IValueSet returnValues, IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
	{
		SetReturnValues(Signature(method, instance, parameters), returnValues);
	}

	public void SetValuesReturnedByReference(IList<IValueSet> values, IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
	{
		SetValuesReturnedByReference(Signature(method, instance, parameters), values);
	}

	public void SetExceptions(IEnumerable<ExceptionValue> exceptions, IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters)
	{
		SetExceptions(Signature(method, instance, parameters), exceptions);
	}

	internal void SetReturnValues(IMethodSignature sig, IValueSet returnValues)
	{
		Results(sig, true).SetReturnValues(returnValues);
	}

	internal void SetValuesReturnedByReference(IMethodSignature sig, IList<IValueSet> values)
	{
		Results(sig, true).SetValuesReturnByReference(values);
	}

	internal void SetCalledMethods(IMethodSignature sig, IEnumerable<IMethodSignature> calledMethods)
	{
		Results(sig, true).SetCalledMethods(calledMethods);
	}

	/// <summary>
	/// A method found to throw nothing is also noted in the exception cache.
	/// </summary>
	internal void SetExceptions(IMethodSignature sig, IEnumerable<ExceptionValue> exceptions)
	{
		ReturnInformation information = Results(sig, true);
		information.SetExceptions(exceptions);
		if (exceptions != null && !exceptions.GetEnumerator().MoveNext())
		{
			ExceptionCache.GetInstance().RecordHit(sig.MethodBase);
		}
	}

	#endregion

	#region Filters

	/// <summary>
	/// Filters are asked highest priority first; the first with an opinion decides.
	/// </summary>
	public void AddCustomFilter(IMethodFilter filter, int priority)
	{
		if (filter == null)
		{
			return;
		}

		int index = 0;
		while (index < m_filters.Count && m_filters[index].Value >= priority)
		{
			index++;
		}

		m_filters.Insert(index, new KeyValuePair<IMethodFilter, int>(filter, priority));
	}

	public MethodFilterResult FilterMethod(IMethodReference method)
	{
		IClassMethod classMethod = method as IClassMethod;
		if (classMethod == null)
		{
			IDerivedFrom<IMethodReference> derived = method as IDerivedFrom<IMethodReference>;
			if (derived != null)
			{
				classMethod = derived.DerivesFrom as IClassMethod;
			}
		}

		if (classMethod == null)
		{
			return MethodFilterResult.Default;
		}

		foreach (KeyValuePair<IMethodFilter, int> filter in m_filters)
		{
			MethodFilterResult result = filter.Key.FilterMethod(classMethod);
			if (result != MethodFilterResult.Unknown && result != MethodFilterResult.Default)
			{
				return result;
			}
		}

		return MethodFilterResult.Default;
	}

	#endregion

	#region Methods and implementations

	public IType GetTypeForMethod(IMethodReference method)
	{
		return method == null ? null : method.MemberOf;
	}

	private static bool Overrides(IMethodReference candidate, IMethodReference method, int depth)
	{
		if (candidate.Equals(method))
		{
			return true;
		}

		IEnumerable<IMethodReference> overridden = candidate.Overrides;
		if (overridden == null || depth > 64)
		{
			return false;
		}

		foreach (IMethodReference baseMethod in overridden)
		{
			if (baseMethod != null && Overrides(baseMethod, method, depth + 1))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The method a call of baseMethod reaches on an object of exactly the type: the nearest
	/// override in the type or its base types, else baseMethod itself when the type derives from
	/// its declaring type; null when neither is found.
	/// </summary>
	public IMethodReference GetOverrideForMethod(IMethodReference baseMethod, IType type)
	{
		int depth = 0;
		for (IType current = type; current != null && depth < 256; current = current.BaseType, depth++)
		{
			if (current.Equals(baseMethod.MemberOf))
			{
				return baseMethod;
			}

			if (current.Methods != null)
			{
				foreach (IMethodReference candidate in current.Methods)
				{
					if (candidate.MethodName == baseMethod.MethodName && Overrides(candidate, baseMethod, 0))
					{
						return candidate;
					}
				}
			}

			if (current.ImplicitOverrides != null)
			{
				foreach (IMethodOverrideMapping mapping in current.ImplicitOverrides)
				{
					if (mapping.InterfaceMethod != null && mapping.InterfaceMethod.Equals(baseMethod))
					{
						return mapping.ConcreteMethod;
					}
				}
			}
		}

		if (m_typeSystem != null && type != null && m_typeSystem.DerivesFrom(baseMethod.MemberOf, type))
		{
			return baseMethod;
		}

		return null;
	}

	private static bool HasImplementation(IMethodReference method)
	{
		IMethodImplementation implementation = method as IMethodImplementation;
		return implementation == null || implementation.HasImplementation;
	}

	public ICollection<IMethodReference> GetConcreteImplementationsForMethod(IMethodReference method)
	{
		List<IMethodReference> implementations = new List<IMethodReference>();
		if (HasImplementation(method))
		{
			implementations.Add(method);
		}

		if (m_typeSystem != null)
		{
			foreach (IMethodReference implementation in m_typeSystem.ImplementationsOf(method))
			{
				if (HasImplementation(implementation) && !implementations.Contains(implementation))
				{
					implementations.Add(implementation);
				}
			}
		}

		return implementations;
	}

	/// <summary>
	/// The implementations a virtual call can reach on the target values: for objects of known
	/// types, the override each type uses; for any subclass of a type, the one that type uses and
	/// those of its loaded subclasses. With maxOverrides at zero or more, at most that many
	/// implementations besides the first are followed.
	/// </summary>
	public ICollection<IMethodReference> GetConcreteImplementationsForInvokation(IMethodReference method, IValueSet targets, int maxOverrides)
	{
		List<IMethodReference> implementations = new List<IMethodReference>();
		ObjectValueSet values = ObjectValueSet.TopOf(targets);
		if (values == null)
		{
			foreach (IMethodReference implementation in GetConcreteImplementationsForMethod(method))
			{
				implementations.Add(implementation);
			}
		}
		else if (values.FiniteTypes)
		{
			foreach (IType type in values.GetPossibleTypes(m_typeSystem))
			{
				AddImplementation(implementations, GetOverrideForMethod(method, type));
			}
		}
		else
		{
			IType baseType = values.BaseType;
			AddImplementation(implementations, baseType == null ? method : GetOverrideForMethod(method, baseType) ?? method);
			if (m_typeSystem != null)
			{
				foreach (IMethodReference implementation in m_typeSystem.ImplementationsOf(method))
				{
					if (baseType == null || m_typeSystem.DerivesFrom(baseType, implementation.MemberOf))
					{
						AddImplementation(implementations, implementation);
					}
				}
			}
		}

		if (maxOverrides >= 0 && implementations.Count > maxOverrides + 1)
		{
			implementations.RemoveRange(maxOverrides + 1, implementations.Count - maxOverrides - 1);
		}

		return implementations;
	}

	private static void AddImplementation(List<IMethodReference> implementations, IMethodReference implementation)
	{
		if (implementation != null && HasImplementation(implementation) && !implementations.Contains(implementation))
		{
			implementations.Add(implementation);
		}
	}

	#endregion
}
