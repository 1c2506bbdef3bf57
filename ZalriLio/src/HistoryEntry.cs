using System;
using ZalriLio.ExceptionHunter.Logic;

/// <summary>
/// One place the explorer has shown: the assemblies list (no item), or an assembly, namespace,
/// type or method. Two entries for the same place are equal, so that revisiting a place does not
/// add it to the history twice.
/// </summary>
internal class HistoryEntry : EventArgs
{
    private readonly object m_Item;

    /// <summary>
    /// The entry for the assemblies list.
    /// </summary>
    internal HistoryEntry()
    {
    }

    internal HistoryEntry(object item)
    {
        m_Item = item;
    }

    public object DataGraph
    {
        get { return m_Item; }
    }

    public object Item
    {
        get { return m_Item; }
    }

    public object GetTarget()
    {
        return m_Item;
    }

    /// <summary>
    /// True for the assemblies list, which has no item of its own.
    /// </summary>
    public bool IsAssembly
    {
        get { return m_Item == null; }
    }

    public bool IsEmpty
    {
        get { return m_Item == null; }
    }

    /// <summary>
    /// The assembly the place belongs to, or null for the assemblies list.
    /// </summary>
    public IPortableExecutable PE
    {
        get
        {
            if (m_Item is IPortableExecutable)
                return (IPortableExecutable)m_Item;
            INamespace ns = m_Item as INamespace;
            IType type = m_Item as IType;
            IMethod method = m_Item as IMethod;
            if (method != null)
                type = method.Parent;
            if (type != null)
                ns = type.Namespace;
            return ns == null ? null : ns.Assembly;
        }
    }

    public override bool Equals(object obj)
    {
        HistoryEntry other = obj as HistoryEntry;
        return other != null && Equals(m_Item, other.m_Item);
    }

    public override int GetHashCode()
    {
        return m_Item == null ? 0 : m_Item.GetHashCode();
    }
}
