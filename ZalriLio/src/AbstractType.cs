using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;

//   Description
//
//    Represents a Common Type System type in a portable executable (e.g. an assembly)
//
//   Note: Currently this information is accurate for assemblies, but has not been tested with any other type of portable
//         executable. I haven't looked into this (in enough depth), but there is good reason to assume that this code
//         could be transferred to all modules, but probably not C/C++ type executables and not resource executables.

/// <summary>
/// Represents a PortableExecutable type.
/// </summary>
internal abstract class AbstractType : IType {

    protected TypeFlags typeFlags;
    protected AccessFlags accessFlags;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the abstract type class.
    /// </summary>
    protected AbstractType() {
    }

    #endregion

    #region IType Members

    /// <summary>
    /// The name of the namespace this type resides in.
    /// </summary>
    public virtual string NamespaceName {
        [DebuggerStepThrough, SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
        get {
            INamespace ns = this.Namespace;
            if (ns != null) {
                return ns.Name;
            }
            return null;
        }
    }

    /// <summary>
    /// Returns the namespace in which this type is defined.
    /// </summary>
    public abstract INamespace Namespace {
        get;
    }

    /// <summary>
    /// The fully qualified name of this class.
    /// </summary>
    public abstract string QualifiedName {
        get;
    }

    /// <summary>
    /// The short name of this class.
    /// </summary>
    public virtual string Name {
        get {
            return SimpleNameHelper.GetLastNamespaceElement(this.QualifiedName);
        }
    }

    /// <summary>
    /// Returns the assumed attributes for this IType.
    /// </summary>
    public virtual TypeFlags Flags {
        get {
            return this.typeFlags;
        }
    }

    /// <summary>
    /// Returns the assumed access attributes for this IType.
    /// </summary>
    public virtual AccessFlags AccessFlags {
        get {
            return this.accessFlags;
        }
    }

    /// <summary>
    /// true if this type is a class, otherwise false.
    /// </summary>
    public virtual bool IsClass {
        get {
            return TypeFlagsHelper.IsClass(this.typeFlags);
        }
    }

    /// <summary>
    /// true if this type is an interface, otherwise false.
    /// </summary>
    public virtual bool IsInterface {
        get {
            return TypeFlagsHelper.IsInterface(this.typeFlags);
        }
    }

    /// <summary>
    ///true if this type is abtract, otherwise false.
    /// </summary>
    public virtual bool IsAbstract {
        get {
            return TypeFlagsHelper.IsAbstract(this.typeFlags);
        }
    }

    /// <summary>
    /// true if this type is an enum, otherwise false.
    /// </summary>
    public virtual bool IsEnum {
        get {
            return TypeFlagsHelper.IsEnum(this.typeFlags);
        }
    }

    /// <summary>
    /// true if this type is a structure, otherwise false.
    /// </summary>
    public virtual bool IsStruct {
        get {
            return TypeFlagsHelper.IsStruct(this.typeFlags);
        }
    }

    /// <summary>
    ///true if this type is a value type, otherwise false (value types include enums)
    /// </summary>
    public virtual bool IsValueType {
        get {
            return TypeFlagsHelper.IsValueType(this.typeFlags);
        }
    }

    /// <summary>
    /// The number of methods on this type.
    /// </summary>
    public abstract int MethodCount {
        get;
    }

    /// <summary>
    /// The wrapped methods of this type.
    /// </summary>
    public abstract IList<IMethod> Methods {
        get;
    }

    /// <summary>
    /// The wrapped methods of this type with the given name.
    /// </summary>
    public abstract IList<IMethod> this[string methodName] {
        get;
    }
    #endregion
}
