/*
 * Presents the session's assemblies and, further down, one assembly's namespaces, one namespace's
 * types and one type's methods as dropdown grids built on GridViewPresenter. AssemblyDropdown
 * subscribes to the session collection's add, remove and clear events and rebuilds its whole list
 * from a locked snapshot on each of them. The other three are fed from outside: setting a parent
 * object replaces the list with that parent's children, and setting null empties it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZalriLio.ExceptionHunter.Logic;

/// <summary>
/// The assemblies of the session. Picking one that could not be resolved raises AssemblySelected
/// (so that the user can locate it) instead of ItemSelected.
/// </summary>
internal class AssemblyDropdown : GridViewPresenter<IPortableExecutable>
{
    /// <summary>
    /// Key under which AssemblySelected handlers are kept in the shared m_Events set.
    /// </summary>
    private static readonly object EventAssemblySelected = new object();
    private ISessionAssemblies m_Assemblies;
    /// <summary>
    /// Add and remove share this one handler because both lead to a full reload; kept in fields so
    /// SetAssemblies removes the same delegates it added.
    /// </summary>
    private readonly EventHandler<IndexedPortableExecutableEventArgs> m_ChangedHandler;
    private readonly EventHandler<EventArgs> m_ClearedHandler;

    public AssemblyDropdown(IContainer container)
        : base(container)
    {
        m_ChangedHandler = new EventHandler<IndexedPortableExecutableEventArgs>(OnAssembliesChanged);
        m_ClearedHandler = new EventHandler<EventArgs>(OnAssembliesCleared);
    }

    public void SetAssemblies(ISessionAssemblies assemblies)
    {
        // Unhooks the previous collection first, so its later changes no longer reload this list.
        if (m_Assemblies != null)
        {
            m_Assemblies.AssembliesAdded -= m_ChangedHandler;
            m_Assemblies.AssembliesRemoved -= m_ChangedHandler;
            m_Assemblies.AssembliesCleared -= m_ClearedHandler;
        }
        m_Assemblies = assemblies;
        if (m_Assemblies != null)
        {
            m_Assemblies.AssembliesAdded += m_ChangedHandler;
            m_Assemblies.AssembliesRemoved += m_ChangedHandler;
            m_Assemblies.AssembliesCleared += m_ClearedHandler;
        }
        // Reloads even when null is passed, which empties the list.
        Reload();
    }

    public void AddAssemblySelected(EventHandler<AssemblyEventArgs> handler)
    {
        m_Events.AddHandler(EventAssemblySelected, handler);
    }

    public void RemoveAssemblySelected(EventHandler<AssemblyEventArgs> handler)
    {
        m_Events.RemoveHandler(EventAssemblySelected, handler);
    }

    private void OnAssembliesChanged(object sender, IndexedPortableExecutableEventArgs e)
    {
        Reload();
    }

    private void OnAssembliesCleared(object sender, EventArgs e)
    {
        Reload();
    }

    private void Reload()
    {
        // Read once into a local, so a concurrent SetAssemblies cannot swap the collection between
        // the null check and the copy.
        ISessionAssemblies assemblies = m_Assemblies;
        List<IPortableExecutable> items = new List<IPortableExecutable>();
        if (assemblies != null)
        {
            // The copy is made under the collection's SyncRoot so it does not overlap changes made
            // by code holding the same lock; SetItems then runs outside the lock.
            lock (assemblies.SyncRoot)
            {
                items.AddRange(assemblies);
            }
        }
        SetItems(items);
    }

    protected override void OnItemActivated(IPortableExecutable item)
    {
        if (item.Status == PEStatus.Unresolved)
        {
            m_Events.Fire(EventAssemblySelected, this, new AssemblyEventArgs(item));
            return;
        }
        base.OnItemActivated(item);
    }
}

/// <summary>
/// The namespaces of one assembly.
/// </summary>
internal class NamespaceDropdown : GridViewPresenter<INamespace>
{
    private IPortableExecutable m_Assembly;

    public NamespaceDropdown(IContainer container)
        : base(container)
    {
    }

    public IPortableExecutable GetAssembly()
    {
        return m_Assembly;
    }

    public void SetAssembly(IPortableExecutable assembly)
    {
        // Kept even when null, so GetAssembly returns exactly what was last set.
        m_Assembly = assembly;
        SetItems(assembly == null ? null : assembly.Namespaces);
    }
}

/// <summary>
/// The types of one namespace.
/// </summary>
internal class TypeDropdown : GridViewPresenter<IType>
{
    private INamespace m_Namespace;

    public TypeDropdown(IContainer container)
        : base(container)
    {
    }

    public INamespace GetNamespace()
    {
        return m_Namespace;
    }

    public void SetNamespace(INamespace ns)
    {
        // A null namespace clears the list and makes GetNamespace return null.
        m_Namespace = ns;
        SetItems(ns == null ? null : ns.Types);
    }
}

/// <summary>
/// The methods of one type.
/// </summary>
internal class MethodDropdown : GridViewPresenter<IMethod>
{
    private IType m_ParentType;

    public MethodDropdown(IContainer container)
        : base(container)
    {
    }

    public IType GetParentType()
    {
        return m_ParentType;
    }

    public void SetParentType(IType type)
    {
        // A null type clears the list and makes GetParentType return null.
        m_ParentType = type;
        SetItems(type == null ? null : type.Methods);
    }
}
