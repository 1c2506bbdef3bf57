/*
 * Builds, from the engine's thrown-exception paths, one info per exception class and links these
 * infos into superclass trees. The constructor first gathers the thrown classes and their traces.
 * It then climbs each thrown class's superclass chain, making infos for superclasses that are not
 * thrown themselves. Last, it collects the infos without a parent as roots. Count, the indexer and
 * enumeration cover only the thrown classes, while Roots also reaches the classes added by the
 * climb.
 */
using System.Collections;
using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// A method's unhandled exceptions: one info per thrown class, holding a trace for each of the
/// engine's paths, joined into trees by their superclasses up to System.Exception.
/// </summary>
internal class UnhandledExceptionInfoCollection : IUnhandledExceptionInfoCollection {

    private const string RootExceptionName = "System.Exception";

    private readonly List<IUnhandledExceptionInfo> thrown = new List<IUnhandledExceptionInfo>();
    private readonly List<IUnhandledExceptionInfo> roots = new List<IUnhandledExceptionInfo>();

    internal UnhandledExceptionInfoCollection(AnalysisSession session, IThrownExceptions exceptions) {
        // Holds one info per class across all three loops. Several paths of the same class add
        // their traces to the same info, and a superclass met during the climb reuses a thrown
        // class's info.
        Dictionary<IClass, UnhandledExceptionInfo> infos = new Dictionary<IClass, UnhandledExceptionInfo>();
        foreach (IExceptionPath path in exceptions.Exceptions) {
            UnhandledExceptionInfo info = GetInfo(session, infos, path.ExceptionClass);
            if (!info.IsThrown) {
                thrown.Add(info);
            }
            info.AddTrace(new TraceNode(session, path, null));
        }
        foreach (UnhandledExceptionInfo info in thrown) {
            // Climbs until a class already in a tree, or the root, is reached.
            UnhandledExceptionInfo child = info;
            // Example: for a thrown ArgumentNullException, the climb makes or reuses infos for
            // ArgumentException, SystemException and Exception, each becoming the parent of the
            // one below it.
            while (!child.HasParent && child.QualifiedName != RootExceptionName) {
                IClass superclass = child.ExceptionClass.Superclass;
                if (superclass == null) {
                    break;
                }
                UnhandledExceptionInfo parent = GetInfo(session, infos, superclass);
                parent.AddSubclass(child);
                child = parent;
            }
        }
        // The infos of every class are checked, thrown or not, so a chain that stopped at a class
        // with no superclass also yields a root.
        foreach (UnhandledExceptionInfo info in infos.Values) {
            if (!info.HasParent) {
                info.SortSubclasses();
                roots.Add(info);
            }
        }
        UnhandledExceptionInfo.Sort(roots);
        UnhandledExceptionInfo.Sort(thrown);
    }

    private static UnhandledExceptionInfo GetInfo(AnalysisSession session, Dictionary<IClass, UnhandledExceptionInfo> infos, IClass exceptionClass) {
        UnhandledExceptionInfo info;
        if (!infos.TryGetValue(exceptionClass, out info)) {
            info = new UnhandledExceptionInfo(exceptionClass, session.GetResolver().GetIType(exceptionClass));
            infos.Add(exceptionClass, info);
        }
        return info;
    }

    /// <summary>
    /// The number of thrown classes.
    /// </summary>
    public int Count {
        get { return thrown.Count; }
    }

    public IUnhandledExceptionInfo this[int index] {
        get { return thrown[index]; }
    }

    public IList<IUnhandledExceptionInfo> Roots {
        get { return roots.AsReadOnly(); }
    }

    public IEnumerator<IUnhandledExceptionInfo> GetEnumerator() {
        return thrown.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
