using System.Collections.Generic;
using Mono.Cecil;
using Mono.Cecil.Cil;

class GenericMethodInstance : ImportedMethodModel, IGenericDefinition<IMethodReference>, IGenericType<IMethodReference>, IDerivedFrom<IMethodReference>, IMethodImplementation {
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
			return index != null ? index.TypeByBindingParameters(this.typeBindings) : @return;
		}
	}

	public override IEnumerable<IVariable> Parameters {
		get {
			IEnumerable<IVariable> parameters = base.Parameters;
			if (this.typeBindings == null)
				return parameters;
			if (this.boundParameters == null) {
				try {
					List<IVariable> list = new List<IVariable>();
					int index = 0;
					foreach (IVariable parameter in parameters) {
						if (parameter.BaseType is IBindableType) {
							IType type = ((IBindableType) parameter.BaseType).TypeByBindingParameters(this.typeBindings);
							if (type != null)
								list.Add(parameter.NewVariableByBindingType(type));
						} else
							list.Add(parameter);
						++index;
					}
					this.boundParameters = list;
				} catch {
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
			if (this.typeBindings == null)
				return (ICodeSequence) null;
			MethodBody body = this.ne.Body;
			if (body != null) {
				if (this.localVariables == null) {
					this.localVariables = new List<IVariable>();
					foreach (VariableDefinition variableDefinition in body.Variables)
						this.localVariables.Add((IVariable) new LocalVariable(CecilClass.ResolveType(variableDefinition.VariableType, this.nf)));
				}
				this.sequence = (ICodeSequence) new MethodBodyReader(this, body, this.Parameters, this.localVariables, this.ReturnType, this.nf);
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
			return this.ne.GenericParameters.Count;
		}
	}

	public IMethodReference InstanceWithTypeParameters(IEnumerable<IType> parameters) {
		return (IMethodReference) new GenericMethodInstance(this, parameters);
	}

	public IMethodReference InstanceByBindingTypes(IDictionary<IType, IType> bindings) {
		if (this.typeBindings == null || this.genericDefinition == null)
			return (IMethodReference) this;
		Dictionary<IType, IType> dictionary = new Dictionary<IType, IType>();
		bool flag = false;
		foreach (KeyValuePair<IType, IType> keyValuePair in this.typeBindings) {
			IType n = keyValuePair.Value;
			IBindableType h = n as IBindableType;
			if(h != null) {
				n = h.TypeByBindingParameters(bindings);
				flag = true;
			}
			dictionary[keyValuePair.Key] = n;
		}
		return flag ? (IMethodReference) new GenericMethodInstance(this.genericDefinition, (IDictionary<IType, IType>) dictionary) : (IMethodReference) this;
	}
}
