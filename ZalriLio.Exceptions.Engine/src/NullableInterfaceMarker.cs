/*
 * Provides one shared marker type named "(nullable)" that reports itself as a value type and has
 * no base type, fields, interfaces or methods. Its only instance is created through the static
 * field at the end, which registers it with TypeIdRegistry. Equality is by reference, so any other
 * IType compares unequal.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Exceptions.Code.Interfaces;

sealed class NullableInterfaceMarker : IType, IDescribedObject {
    readonly uint typeIdentifier;

    private NullableInterfaceMarker() {
        typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public static NullableInterfaceMarker GetInstance() {
        return instance;
    }

    public object Owner {
        get {
            return null;
        }
    }

    #region IType Members

    public bool Equals(IType type) {
        return (object)type == (object)this;
    }

    public TypeFlags Flags {
        get {
            return TypeFlags.ValueType;
        }
    }

    public IType BaseType {
        get {
            return null;
        }
    }

    public IEnumerable<IVariable> Fields {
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
        get { return "(nullable)"; }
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

    #endregion

    public override bool Equals(object obj) {
        return Equals(obj as IType);
    }

    public override int GetHashCode() {
        // Some random value
        return 7434889;
    }

    /// <summary>
    /// Initialized with the other static state before GetInstance can run, so GetInstance always
    /// returns this single registered object.
    /// </summary>
    private static readonly NullableInterfaceMarker instance = new NullableInterfaceMarker();
}
