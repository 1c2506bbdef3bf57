/*
 * Pairs a namespace name with the assembly that contains it. Both are required by the constructor,
 * and ToString gives "Name (AssemblyFullName)".
 */
using System;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// A namespace within an assembly.
/// </summary>
internal sealed class NamespaceInfo : INamespace
{
    private readonly string namespaceName;
    private readonly IAssembly assembly;

    public NamespaceInfo(string namespaceName, IAssembly assembly)
    {
        if (namespaceName == null)
            throw new ArgumentNullException("namespaceName");
        if (assembly == null)
            throw new ArgumentNullException("assembly");

        this.namespaceName = namespaceName;
        this.assembly = assembly;
    }

    public string NamespaceName
    {
        get { return namespaceName; }
    }

    public IAssembly Assembly
    {
        get { return assembly; }
    }

    public override string ToString()
    {
        // Since the constructor rejects a null assembly, assembly.FullName can be read here.
        return string.Format("{0} ({1})", namespaceName, assembly.FullName);
    }
}
