using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Hands out the session's one <see cref="ClassType"/> for each engine class (by the engine's
/// equality of classes), so that types can be compared, and cached, by reference. Null gives null.
/// </summary>
internal class TypeResolver {

    private readonly AnalysisSession session;
    private readonly Dictionary<IClass, ClassType> types = new Dictionary<IClass, ClassType>();

    internal TypeResolver(AnalysisSession session) {
        this.session = session;
    }

    internal IType GetIType(IClass clazz) {
        if (clazz == null) {
            return null;
        }
        lock (types) {
            ClassType type;
            if (!types.TryGetValue(clazz, out type)) {
                type = new ClassType(session, clazz);
                types.Add(clazz, type);
            }
            return type;
        }
    }
}
