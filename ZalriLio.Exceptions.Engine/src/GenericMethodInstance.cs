/*
 * Models a generic method from a Cecil method definition, either as the open definition or as an
 * instance whose method type parameters are bound to types. An instance keeps a map from each type
 * parameter to its argument. The return type, the parameters and the body reader are rewritten
 * through that map wherever their types are bindable. Parameters, locals and the body reader are
 * built on first access and cached. Equality and hashing include the bindings, and
 * InstanceByBindingTypes rebinds an instance's values through an outer map to make a new instance
 * of the same definition.
 */
using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;

class GenericMethodInstance : ImportedMethodModel, IMethodReference, IGenericDefinition<IMethodReference>, IGenericType<IMethodReference>, IDerivedFrom<IMethodReference>, IMethodImplementation {
	/// <summary>
	/// Null only on the open definition, since only the first constructor leaves it unset; every
	/// null check below tells the definition from an instance.
	/// </summary>
	readonly Dictionary<IType, IType> typeBindings;
	ICodeSequence sequence;
	List<IVariable> localVariables;
	List<IVariable> boundParameters;
	readonly GenericMethodInstance genericDefinition;
	readonly bool isGeneric;

	public GenericMethodInstance(MethodDefinition definition, ITypeResolver resolver, CecilClass type)
		: base(definition, resolver, type) {
		this.isGeneric = true;
	}

	// An instance with the method's type parameters given: each parameter, keyed by its position,
	// is bound to the argument at the same place. The instance itself is no longer generic.
	public GenericMethodInstance(GenericMethodInstance definition, IEnumerable<IType> parameters)
		: base(definition.cecilMethod, definition.resolver, definition.declaringType) {
		this.genericDefinition = definition;
		this.typeBindings = new Dictionary<IType, IType>();
		IEnumerator<IType> argument = parameters.GetEnumerator();
		foreach (GenericParameter parameter in definition.cecilMethod.GenericParameters) {
			// With fewer arguments than type parameters, the rest stay unbound, and extra
			// arguments are ignored; e.g. parameters T, U with the single argument int bind only
			// T.
			if (!argument.MoveNext())
				break;
			this.typeBindings[new GenericMethodParameter(parameter.Name, parameter.Position)] = argument.Current;
		}
	}

	// An instance with the bindings already made (InstanceByBindingTypes rebinds an instance's values).
	public GenericMethodInstance(GenericMethodInstance definition, IDictionary<IType, IType> bindings)
		: base(definition.cecilMethod, definition.resolver, definition.declaringType) {
		this.genericDefinition = definition;
		// The bindings are copied, so later changes to the caller's dictionary do not reach this
		// instance.
		this.typeBindings = new Dictionary<IType, IType>(bindings);
	}

	// Instances of one generic method with other type arguments are other methods, e.g.
	// Create<int>() and Create<string>(): the bindings take part in equality.
	public new bool Equals(IMethodReference method) {
		if (!base.Equals(method))
			return false;
		GenericMethodInstance other = method as GenericMethodInstance;
		Dictionary<IType, IType> otherBindings = other == null ? null : other.typeBindings;
		// When either side has no bindings (an open definition, or a method that is not a
		// GenericMethodInstance), the two are equal only if both lack them.
		if (this.typeBindings == null || otherBindings == null)
			return this.typeBindings == otherBindings;
		if (this.typeBindings.Count != otherBindings.Count)
			return false;
		// Each key must be in the other map with an equal value; with equal counts this makes the
		// two maps equal.
		foreach (KeyValuePair<IType, IType> binding in this.typeBindings) {
			IType otherValue;
			if (!otherBindings.TryGetValue(binding.Key, out otherValue) || !binding.Value.Equals(otherValue))
				return false;
		}
		return true;
	}

	public override bool Equals(object obj) {
		return Equals(obj as IMethodReference);
	}

	public override int GetHashCode() {
		// XOR over the bound values ignores their order and which key holds them, so equal
		// bindings hash alike; equal values cancel, e.g. int and int leave the base hash
		// unchanged.
		int code = base.GetHashCode();
		if (this.typeBindings != null) {
			foreach (IType value in this.typeBindings.Values)
				code ^= value.GetHashCode();
		}
		return code;
	}

	public override bool IsGeneric {
		get {
			return this.isGeneric;
		}
	}

	public override IType ReturnType {
		get {
			IType @return = base.ReturnType;
			if (this.typeBindings == null)
				return @return;
			IBindableType index = @return as IBindableType;
			// A return type that is not bindable is returned as it is.
			return index != null ? index.TypeByBindingParameters(this.typeBindings) : @return;
		}
	}

	public override IEnumerable<IVariable> Parameters {
		get {
			IEnumerable<IVariable> parameters = base.Parameters;
			if (this.typeBindings == null)
				return parameters;
			// Built on first access and cached in boundParameters.
			if (this.boundParameters == null) {
				try {
					List<IVariable> list = new List<IVariable>();
					int index = 0;
					foreach (IVariable parameter in parameters) {
						if (parameter.BaseType is IBindableType) {
							IType type = ((IBindableType) parameter.BaseType).TypeByBindingParameters(this.typeBindings);
							// A bindable parameter whose rebinding gives null is dropped, so the
							// list can be shorter than the method's declared parameters.
							if (type != null)
								list.Add(parameter.NewVariableByBindingType(type));
						} else
							list.Add(parameter);
						++index;
					}
					this.boundParameters = list;
				} catch {
					// Leaves the cache empty on failure, so the next read builds the list again.
					this.boundParameters = (List<IVariable>)null;
					throw;
				}
			}
			return (IEnumerable<IVariable>) this.boundParameters;
		}
	}

	public IMethodReference DerivesFrom {
		get {
			return (IMethodReference) this.genericDefinition;
		}
	}

	public ICodeSequence Sequence {
		get {
			if (this.sequence != null)
				return this.sequence;
			// The open definition has no body reader.
			if (this.typeBindings == null)
				return (ICodeSequence) null;
			MethodBody body = this.cecilMethod.Body;
			// With no body, null is returned and nothing is cached, so each later read checks
			// again.
			if (body != null) {
				if (this.localVariables == null) {
					this.localVariables = new List<IVariable>();
					foreach (VariableDefinition variableDefinition in body.Variables)
						this.localVariables.Add((IVariable) new LocalVariable(CecilClass.ResolveType(variableDefinition.VariableType, this.resolver)));
				}
				this.sequence = (ICodeSequence) new MethodBodyReader(this, body, this.Parameters, this.localVariables, this.ReturnType, this.resolver);
				// The reader also gets the bound parameters and return type, as passed above.
				this.sequence.TypeBindings = this.typeBindings;
			}
			return this.sequence;
		}
	}

	public bool HasImplementation {
		get {
			return true;
		}
	}

	public int NumberOfTypeParameters {
		get {
			return this.cecilMethod.GenericParameters.Count;
		}
	}

	public IMethodReference InstanceWithTypeParameters(IEnumerable<IType> parameters) {
		return (IMethodReference) new GenericMethodInstance(this, parameters);
	}

	public IMethodReference InstanceByBindingTypes(IDictionary<IType, IType> bindings) {
		// The open definition, or an instance with no recorded definition, is returned unchanged.
		if (this.typeBindings == null || this.genericDefinition == null)
			return (IMethodReference) this;
		Dictionary<IType, IType> dictionary = new Dictionary<IType, IType>();
		bool flag = false;
		foreach (KeyValuePair<IType, IType> keyValuePair in this.typeBindings) {
			IType n = keyValuePair.Value;
			IBindableType h = n as IBindableType;
			// Only bindable values are rebound, and flag records whether any were; e.g. T→List<X>
			// with the outer X→int gives T→List<int>, while T→int is kept as is.
			if(h != null) {
				n = h.TypeByBindingParameters(bindings);
				flag = true;
			}
			dictionary[keyValuePair.Key] = n;
		}
		// The new instance hangs off the original definition rather than off this instance; if no
		// value was bindable, the same object is returned.
		return flag ? (IMethodReference) new GenericMethodInstance(this.genericDefinition, (IDictionary<IType, IType>) dictionary) : (IMethodReference) this;
	}
}
