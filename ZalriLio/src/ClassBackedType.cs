using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;
using INamespace = ZalriLio.ExceptionHunter.Logic.INamespace;

/// <summary>
/// A stand-in type for a parameter or return type the session has no type for: it carries the engine
/// class's name and kind (or none, for a null class) and lists no methods.
/// </summary>
internal class ClassBackedType : AbstractType {

    private readonly IClass clazz;

    internal ClassBackedType(IClass clazz) {
        this.clazz = clazz;
        this.typeFlags = ClassType.GetTypeFlags(clazz);
        this.accessFlags = AccessFlagsHelper.GetAccessFlags((object)clazz);
    }

    public override INamespace Namespace {
        get { return null; }
    }

    public override string NamespaceName {
        get { return (clazz == null) ? null : SimpleNameHelper.GetNamespace(clazz.FullName); }
    }

    public override string QualifiedName {
        get { return (clazz == null) ? "(unknown type)" : clazz.FullName; }
    }

    public override int MethodCount {
        get { return 0; }
    }

    public override IList<IMethod> Methods {
        get { return new IMethod[0]; }
    }

    public override IList<IMethod> this[string methodName] {
        get { return new IMethod[0]; }
    }

    public override string ToString() {
        return QualifiedName;
    }
}
