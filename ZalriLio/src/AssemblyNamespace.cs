using System;
using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Exceptions.Engine;
using INamespace = ZalriLio.ExceptionHunter.Logic.INamespace;

/// <summary>
/// A namespace of one assembly and the types the assembly defines in it, sorted by name.
/// </summary>
internal class AssemblyNamespace : INamespace {

    private readonly PortableExecutable assembly;
    private readonly string name;
    private readonly List<IType> types = new List<IType>();
    private bool sorted = true;

    internal AssemblyNamespace(PortableExecutable assembly, string name) {
        this.assembly = assembly;
        this.name = name;
    }

    /// <summary>
    /// Adds the session's type for the class, which from now on names this namespace as its own.
    /// </summary>
    internal void Add(IClass clazz) {
        ClassType type = (ClassType)((AnalysisSession)assembly.Session).GetResolver().GetIType(clazz);
        type.SetNamespace(this);
        lock (types) {
            types.Add(type);
            sorted = false;
        }
    }

    public IPortableExecutable Assembly {
        get { return assembly; }
    }

    public string Name {
        get { return name; }
    }

    public int TypeCount {
        get {
            lock (types) {
                return types.Count;
            }
        }
    }

    public IList<IType> Types {
        get {
            lock (types) {
                if (!sorted) {
                    types.Sort(delegate(IType x, IType y) {
                        return StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name);
                    });
                    sorted = true;
                }
                return types.AsReadOnly();
            }
        }
    }

    public IType this[string unqualifiedName] {
        get {
            lock (types) {
                return types.Find(delegate(IType type) { return type.Name == unqualifiedName; });
            }
        }
    }

    public override string ToString() {
        return name;
    }
}
