using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;
using INamespace = ZalriLio.ExceptionHunter.Logic.INamespace;

/// <summary>
/// A type of the session, backed by an engine class. There is one per class (see
/// <see cref="TypeResolver"/>); its methods come from the session's <see cref="MethodCache"/>.
/// </summary>
internal class ClassType : AbstractType {

    private readonly AnalysisSession session;
    private readonly IClass clazz;
    private INamespace ns;

    internal ClassType(AnalysisSession session, IClass clazz) {
        this.session = session;
        this.clazz = clazz;
        this.typeFlags = GetTypeFlags(clazz);
        this.accessFlags = AccessFlagsHelper.GetAccessFlags((IModifiers)clazz);
    }

    internal static TypeFlags GetTypeFlags(IClass clazz) {
        if (clazz == null) {
            return TypeFlags.None;
        }
        if (clazz.IsInterface) {
            return TypeFlags.Interface | TypeFlags.Abstract;
        }
        IClass superclass = clazz.Superclass;
        string superclassName = (superclass == null) ? null : superclass.FullName;
        if (superclassName == "System.Enum") {
            return TypeFlags.Enum | TypeFlags.ValueType;
        }
        if (superclassName == "System.ValueType" && clazz.FullName != "System.Enum") {
            return TypeFlags.Struct | TypeFlags.ValueType;
        }
        TypeFlags flags = TypeFlags.Class;
        if (clazz.IsAbstract) {
            flags |= TypeFlags.Abstract;
        }
        return flags;
    }

    /// <summary>
    /// The wrapped engine class.
    /// </summary>
    internal IClass Class {
        get { return clazz; }
    }

    internal void SetNamespace(INamespace ns) {
        this.ns = ns;
    }

    /// <summary>
    /// The namespace of the type's assembly; for a type met first as a parameter or a base class, the
    /// assembly is looked up (and its namespaces built) on the first call.
    /// </summary>
    public override INamespace Namespace {
        get {
            if (ns == null) {
                string namespaceName = SimpleNameHelper.GetNamespaceIfNotSynthesised(clazz);
                IPortableExecutable pe = (namespaceName == null) ? null : session.GetPortableExecutable(clazz.AssemblyName, null);
                if (pe != null) {
                    ns = pe[namespaceName];
                }
            }
            return ns;
        }
    }

    public override string QualifiedName {
        get { return clazz.FullName; }
    }

    public override int MethodCount {
        get { return Methods.Count; }
    }

    public override IList<IMethod> Methods {
        get { return session.GetMethodCache().GetMethods(this); }
    }

    public override IList<IMethod> this[string methodName] {
        get { return session.GetMethodCache().FindMethods(this, methodName); }
    }

    public override string ToString() {
        return QualifiedName;
    }
}
