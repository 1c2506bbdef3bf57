/*
 * Code sequence for a method known only by its signature: its code is a single return step that
 * carries the return type. Setting TypeBindings rebinds a bindable return type and replaces that
 * step. Clone starts a new signature from the bound return type, so the clone has no bindings and
 * no TypeForMethod. ResetCodeBlocks does nothing.
 */
using System.Collections;
using System.Collections.Generic;

class MethodSignature2 : ICodeSequence, IEnumerable<ICodePoint>, IEnumerable, ICopyable<ICodeSequence> {
	IEnumerable<IVariable> parameters;
	IType returnType;
	ITypeResolver resolver;
	List<ICodePoint> codePoints;
	IDictionary<IType, IType> typeBindings;
	IType typeForMethod;
	IType boundReturnType;

	public MethodSignature2(IEnumerable<IVariable> parameters, IType returnType, ITypeResolver resolver) {
		this.parameters = parameters;
		this.boundReturnType = this.returnType = returnType;
		this.resolver = resolver;
		this.codePoints = new List<ICodePoint>(new ICodePoint[1] { (ICodePoint) new ReturnStep(0, this.returnType) });
	}

	public IDictionary<IType, IType> TypeBindings {
		get {
			return this.typeBindings;
		}
		set {
			this.typeBindings = value;
			IBindableType index = this.returnType as IBindableType;
			// With a return type that is not bindable, the bindings are stored, but
			// boundReturnType and the return step stay unchanged.
			if (index == null)
				return;
			this.boundReturnType = index.TypeByBindingParameters(this.typeBindings);
			this.codePoints = new List<ICodePoint>(new ICodePoint[1] { (ICodePoint) new ReturnStep(0, this.boundReturnType) });
		}
	}

	public void ResetCodeBlocks() {
	}

	public IType TypeForMethod {
		get {
			return this.typeForMethod;
		}
		set {
			this.typeForMethod = value;
		}
	}

	IEnumerator<ICodePoint> IEnumerable<ICodePoint>.GetEnumerator() {
		return (IEnumerator<ICodePoint>) this.codePoints.GetEnumerator();
	}

	public IEnumerator GetEnumerator() {
		return (IEnumerator) this.codePoints.GetEnumerator();
	}

	public ICodeSequence Clone() {
		// The bound return type becomes the clone's unbound return type, so binding the clone
		// again works from the already-bound type.
		return new MethodSignature2(this.parameters, this.boundReturnType, this.resolver);
	}
}
