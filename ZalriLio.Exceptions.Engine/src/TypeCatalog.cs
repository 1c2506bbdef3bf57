/*
 * Models the void result type as one shared instance. The private constructor runs only once,
 * through the static field, and registers that instance with TypeIdRegistry, so every caller of
 * GetInstance gets the same object and identifier. The type reports no interfaces or methods, and
 * equality is by reference.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions.Code.Interfaces;

internal sealed class TypeCatalog : ILoadedType, IType, IDescribedObject {
    private readonly uint typeIdentifier;

    public object Owner {
        get {
            return null;
        }
    }

    public IType BaseType {
        get {
            return Defaults.GetInstance();
        }
    }

    public IEnumerable<IVariable> Fields {
        get {
            return null;
        }
    }

    public IEnumerable<IType> Interfaces {
        get {
            return new IType[0];
        }
    }

    public IEnumerable<IMethodReference> Methods {
        get {
            return new IMethodReference[0];
        }
    }

    public string Name {
        get {
            return "void";
        }
    }

    public IEnumerable<IMethodOverrideMapping> ImplicitOverrides {
        get {
            return null;
        }
    }

    public uint TypeIdentifier {
        get {
            return typeIdentifier;
        }
    }

    /// <summary>
    /// Built during type initialization, so GetInstance never returns null and the registry call in
    /// the constructor happens exactly once.
    /// </summary>
    private static readonly TypeCatalog instance = new TypeCatalog();

    private TypeCatalog() {
        typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static TypeCatalog GetInstance() {
        return instance;
    }

    public string FullTypeName {
        get {
            return "System.Void";
        }
    }

    public string FullAssemblyName {
        get {
            return "";
        }
    }

    #region IType Members


    public bool Equals(IType type) {
        return (object)type == (object)this;
    }

    #endregion

    public override bool Equals(object obj) {
        // An argument that is not a TypeCatalog becomes null through the cast, which fails the
        // reference test and yields false.
        return Equals(obj as TypeCatalog);
    }

    public override int GetHashCode() {
        return 232880819;
    }
}
