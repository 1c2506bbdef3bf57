/*
 * Models a placeholder type parameter of a generic method, matched by position alone. It is bound
 * by looking itself up in an IType-keyed dictionary in TypeByBindingParameters, so Equals and
 * GetHashCode decide which binding applies. Instancing it with one type argument yields that
 * argument. Class-shaped queries return empty or null results, method lookups throw, and the
 * identifier comes from TypeIdRegistry at construction.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;

sealed class GenericMethodParameter : IGenericType<IType>, IBindableType, IType, IClass, IDescribedObject, IModifiers {
    private readonly int position;
    private readonly string name;
    public GenericMethodParameter(string identifier, int position) {
        this.name = identifier;
        this.position = position;
        this.typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
    }

    public object Owner {
        get {
            return null;
        }
    }

    #region IType Members

    public bool Equals(IType type) {
        // The type test keeps a method parameter from ever equalling a class parameter, even at
        // the same position.
        GenericMethodParameter that = type as GenericMethodParameter;
        if (that == null) {
            return false;
        }
        // Both hashes come only from position, so a mismatch here already means different
        // positions.
        if (this.GetHashCode() != that.GetHashCode()) {
            return false;
        }
        if (this.position != that.position) {
            return false;
        }
        return true;
    }

    public TypeFlags Flags {
        get {
            return TypeFlags.Class | TypeFlags.Generic;
        }
    }

    public IType BaseType {
        get {
            return null;
        }
    }

    public IEnumerable<IType> Interfaces {
        get {
            return null;
        }
    }

    public IEnumerable<IMethodReference> Methods {
        get {
            return new IMethodReference[0];
        }
    }

    public string Name {
        get { return name; }
    }

    public IEnumerable<IVariable> Fields {
        get {
            return null;
        }
    }

    public IEnumerable<IMethodOverrideMapping> ImplicitOverrides {
        get {
            return null;
        }
    }

    private readonly uint typeIdentifier;
    public uint TypeIdentifier {
        get {
            return typeIdentifier;
        }
    }

    #endregion

    #region IGenericType Members

    public int NumberOfTypeParameters {
        get {
            return 1;
        }
    }

    public IType InstanceWithTypeParameters(IEnumerable<IType> parameters) {
        // Yields the first argument, e.g. [string] gives string; any extra elements are ignored.
        IEnumerator<IType> parametersEnumerator = parameters.GetEnumerator();
        // Can't fail; there is only one type parameter
        parametersEnumerator.MoveNext();
        return parametersEnumerator.Current;
    }

    #endregion

    #region IClass Members

    public bool IsGeneric {
        get {
            return true;
        }
    }

    public bool IsSealed {
        get { return false; }
    }

    public bool IsInterface {
        get { return false; }
    }

    public bool IsAbstract {
        get { return false; }
    }

    public AccessModifier Access {
        get { return AccessModifier.Public; }
    }

    public string FullName {
        // E.g. U at position 0 gives "U!0"; unlike ToString, no method suffix is added.
        get { return name + "!" + position; }
    }

    public string AssemblyName {
        get { return null; }
    }

    public string PdbFilename {
        get { return null; }
    }

    ICollection<IClassMethod> IClass.Methods {
        get { return new IClassMethod[0]; }
    }

    public IClassMethod this[string methodName] {
        get { throw new MethodNotFoundException(ZalriLio.Exceptions.Strings.ExceptionMessages.ApplyBindingParameters_MethodNotFound()); }
    }

    public IClass Superclass {
        get { return null; }
    }

    IEnumerable<IClass> IClass.Interfaces {
        get { return new IClass[0]; }
    }

    #endregion
    #region IGenericType Members

    public IType TypeByBindingParameters(IDictionary<IType, IType> bindings)
    {
        IType binding;
        // Any key equal by position, such as another method-level placeholder with a different
        // name, returns its binding; when none matches, this placeholder is returned unchanged.
        if (bindings.TryGetValue(this, out binding))
            return binding;

        return this;
    }

    public IMethodReference MethodByBindingParameters(IMethodReference method, IDictionary<IType, IType> bindings) {
        // A placeholder cannot bind a method; any call throws.
        throw new InvalidOperationException();
    }

    #endregion

    public override bool Equals(object obj) {
        return Equals(obj as IType);
    }

    public override int GetHashCode() {
        // XOR with a fixed constant keeps these hashes apart from class-level ones at the same
        // position, e.g. position 2 gives 0x10101012 here but 2 for a class parameter.
        return 0x10101010 ^ position.GetHashCode();
    }

    public override string ToString() {
        // The suffix tells a method placeholder apart from a class placeholder with the same name
        // and position in printed text.
        return Name + "!" + position + " (method)";
    }
}
