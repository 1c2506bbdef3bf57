using System;
using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// One exception class in the hierarchy of a method's unhandled exceptions: the traces that throw it
/// (none for a superclass that is only there to join the tree), its superclass and subclasses.
/// </summary>
internal class UnhandledExceptionInfo : IUnhandledExceptionInfo {

    private readonly IClass exceptionClass;
    private readonly IType exceptionType;
    private readonly List<ITraceNode> traces = new List<ITraceNode>();
    private readonly List<IUnhandledExceptionInfo> subclassInfos = new List<IUnhandledExceptionInfo>();
    private UnhandledExceptionInfo parent;
    private bool isExactClass = true;

    internal UnhandledExceptionInfo(IClass exceptionClass, IType exceptionType) {
        this.exceptionClass = exceptionClass;
        this.exceptionType = exceptionType;
    }

    internal IClass ExceptionClass {
        get { return exceptionClass; }
    }

    /// <summary>
    /// Adds a trace; one that may throw a subclass as well makes the class inexact.
    /// </summary>
    internal void AddTrace(ITraceNode trace) {
        traces.Add(trace);
        if (!trace.IsExactClass) {
            isExactClass = false;
        }
    }

    internal void AddSubclass(UnhandledExceptionInfo info) {
        info.parent = this;
        subclassInfos.Add(info);
    }

    /// <summary>
    /// Sorts the subclasses, at every level, by name.
    /// </summary>
    internal void SortSubclasses() {
        Sort(subclassInfos);
        foreach (UnhandledExceptionInfo info in subclassInfos) {
            info.SortSubclasses();
        }
    }

    internal static void Sort(List<IUnhandledExceptionInfo> infos) {
        infos.Sort(delegate(IUnhandledExceptionInfo x, IUnhandledExceptionInfo y) {
            return StringComparer.OrdinalIgnoreCase.Compare(x.QualifiedName, y.QualifiedName);
        });
    }

    public string Name {
        get { return SimpleNameHelper.GetLastNamespaceElement(QualifiedName); }
    }

    public string NamespaceName {
        get { return SimpleNameHelper.GetNamespace(QualifiedName); }
    }

    public string QualifiedName {
        get { return exceptionClass.FullName; }
    }

    public IType ExceptionType {
        get { return exceptionType; }
    }

    public int TraceCount {
        get { return traces.Count; }
    }

    public IList<ITraceNode> Traces {
        get { return traces.AsReadOnly(); }
    }

    public bool IsThrown {
        get { return traces.Count > 0; }
    }

    public bool IsExactClass {
        get { return isExactClass; }
    }

    public bool HasParent {
        get { return parent != null; }
    }

    public IUnhandledExceptionInfo Parent {
        get { return parent; }
    }

    public int ChildCount {
        get { return subclassInfos.Count; }
    }

    public IList<IUnhandledExceptionInfo> SubclassInfos {
        get { return subclassInfos.AsReadOnly(); }
    }

    public override string ToString() {
        return Name;
    }
}
