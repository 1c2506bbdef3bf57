/*
 * Models a placeholder type parameter of a generic class, identified by its position in the
 * parameter list. Binding replaces it through TypeByBindingParameters, which looks the placeholder
 * up in a dictionary keyed by IType, so its Equals and GetHashCode decide which entry matches.
 * Instancing it with a single type argument simply yields that argument. Class-shaped queries get
 * empty or null results, and method lookups throw.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;

sealed class GenericTypeParameter : IGenericType<IType>, IBindableType, IType, IClass, IDescribedObject, IModifiers {
    private readonly object owner;
    private readonly int position;
    private readonly int ownerHash;
    private readonly string name;
    /// <summary>
    /// owner is set to null, so ownerHash is always 0 and the hash reduces to the position's hash;
    /// the name takes no part in equality.
    /// </summary>
    public GenericTypeParameter(string identifier, int position) {
        this.owner = null;
        this. ownerHash = owner != null ? owner. GetHashCode() : 0;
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
        GenericTypeParameter that = type as GenericTypeParameter;
        if (that == null) {
            return false;
        }
        // Cheap early rejection: both hashes come only from position, so unequal hashes already
        // mean unequal positions and the later checks are skipped.
        if (this.GetHashCode() != that.GetHashCode()) {
            return false;
        }
        if (this.owner != that.owner && !this.owner.Equals(that.owner)) {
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
        // The first element is returned as the instance, e.g. parameter T given the sequence [int]
        // yields int; any further elements are ignored.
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
        // Position tells apart parameters that share a name, e.g. T at position 1 gives "T!1";
        // ToString produces the same text.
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
        // The placeholder has no methods, so every name throws.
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
        // Succeeds for any key equal to this placeholder, which by Equals means any class-level
        // parameter at the same position, whatever its name.
        if (bindings.TryGetValue(this, out binding))
            return binding;

        // An unbound placeholder is returned unchanged rather than causing a failure.
        return this;
    }

    public IMethodReference MethodByBindingParameters(IMethodReference method, IDictionary<IType, IType> bindings) {
        // Callers must not ask a placeholder to bind a method; any call throws.
        throw new InvalidOperationException();
    }

    #endregion

    public override bool Equals(object obj) {
        return Equals(obj as IType);
    }

    public override int GetHashCode() {
        return position.GetHashCode() ^ ownerHash;
    }

    public override string ToString() {
        return Name + "!" + position;
    }
}
