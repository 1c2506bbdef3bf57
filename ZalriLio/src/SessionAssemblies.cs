/*
 * Every member reads or changes the list under the one lock that SyncRoot exposes, so a caller
 * that locks SyncRoot can make several calls without the list changing between them. Each change
 * copies the affected assemblies out and passes them to handlers as a read-only list, with the
 * index of the first one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;

/// <summary>
/// The assemblies open in a session. Each assembly is listed once; every change raises its event
/// after the list has changed, outside the lock, and Clear raises AssembliesRemoved for the assemblies
/// it removes before AssembliesCleared.
/// </summary>
internal class SessionAssemblies : ISessionAssemblies {

    private readonly List<IPortableExecutable> items = new List<IPortableExecutable>();
    private readonly object syncRoot = new object();

    public event EventHandler<IndexedPortableExecutableEventArgs> AssembliesAdded;
    public event EventHandler<IndexedPortableExecutableEventArgs> AssembliesRemoved;
    public event EventHandler<EventArgs> AssembliesCleared;

    public int Count {
        get {
            lock (syncRoot) {
                return items.Count;
            }
        }
    }

    public IPortableExecutable this[int index] {
        get {
            lock (syncRoot) {
                return items[index];
            }
        }
    }

    public object SyncRoot {
        get { return syncRoot; }
    }

    public bool Add(IPortableExecutable assembly) {
        // True only when the assembly was not already listed.
        return Add(new IPortableExecutable[] { assembly }) == 1;
    }

    public int Add(IEnumerable<IPortableExecutable> assemblies) {
        List<IPortableExecutable> added = new List<IPortableExecutable>();
        int index;
        lock (syncRoot) {
            // New items are appended, so the count before the loop is the index of the first one
            // added. Listed items and repeats within the input are skipped: with two listed,
            // adding [A, B, A] where A and B are new gives index 2 and returns 2.
            index = items.Count;
            foreach (IPortableExecutable assembly in assemblies) {
                if (!items.Contains(assembly)) {
                    items.Add(assembly);
                    added.Add(assembly);
                }
            }
        }
        // Nothing added means no event.
        if (added.Count > 0) {
            OnChanged(AssembliesAdded, index, added);
        }
        return added.Count;
    }

    public IPortableExecutable RemoveAt(int index) {
        IPortableExecutable assembly;
        lock (syncRoot) {
            // An index out of range throws here, before any change or event.
            assembly = items[index];
            items.RemoveAt(index);
        }
        OnChanged(AssembliesRemoved, index, new List<IPortableExecutable>(new IPortableExecutable[] { assembly }));
        return assembly;
    }

    public void Remove(IPortableExecutable pe) {
        int index;
        lock (syncRoot) {
            index = items.IndexOf(pe);
            // An assembly that is not in the list is ignored, and no event is raised.
            if (index < 0) {
                return;
            }
            items.RemoveAt(index);
        }
        OnChanged(AssembliesRemoved, index, new List<IPortableExecutable>(new IPortableExecutable[] { pe }));
    }

    public void Clear() {
        List<IPortableExecutable> removed;
        lock (syncRoot) {
            removed = new List<IPortableExecutable>(items);
            items.Clear();
        }
        if (removed.Count > 0) {
            // AssembliesRemoved is raised only when something was removed. AssembliesCleared is
            // raised every time, even for an empty list.
            OnChanged(AssembliesRemoved, 0, removed);
        }
        // The handler is copied to a local first, so an unsubscribe from another thread cannot
        // leave it null between the check and the call.
        EventHandler<EventArgs> handler = AssembliesCleared;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    public bool Contains(IPortableExecutable assembly) {
        lock (syncRoot) {
            return items.Contains(assembly);
        }
    }

    /// <summary>
    /// The event's handler arrives as a parameter, so it is read once at the call site and cannot
    /// turn null before it is invoked.
    /// </summary>
    private void OnChanged(EventHandler<IndexedPortableExecutableEventArgs> handler, int index, List<IPortableExecutable> assemblies) {
        if (handler != null) {
            handler(this, new IndexedPortableExecutableEventArgs(index, assemblies.AsReadOnly()));
        }
    }

    public IEnumerator<IPortableExecutable> GetEnumerator() {
        // A copy, so that the list may change while a caller walks it.
        lock (syncRoot) {
            return new List<IPortableExecutable>(items).GetEnumerator();
        }
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
