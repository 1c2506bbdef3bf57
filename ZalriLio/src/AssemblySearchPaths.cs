/*
 * Keeps an ordered list of folders behind one lock, and lookups ignore case. SearchPathsChanged is
 * raised only after a real change and only after the lock is released, so a handler never runs
 * while the lock is held. Enumeration walks a snapshot taken by ToArray.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalriLio.ExceptionHunter.Logic;

/// <summary>
/// The folders a session searches for assemblies, each listed once (ignoring case). Every change
/// raises SearchPathsChanged, which the session passes on to the engine.
/// </summary>
internal class AssemblySearchPaths : IAssemblySearchPaths {

    private readonly List<string> paths = new List<string>();
    private readonly object syncRoot = new object();

    public event EventHandler<EventArgs> SearchPathsChanged;

    public int Count {
        get {
            lock (syncRoot) {
                return paths.Count;
            }
        }
    }

    public string this[int index] {
        get {
            lock (syncRoot) {
                return paths[index];
            }
        }
        set {
            lock (syncRoot) {
                // Plain == compares case-sensitively, so only an identical string skips the event;
                // changing "C:\Lib" to "c:\lib" still raises it.
                if (paths[index] == value) {
                    return;
                }
                paths[index] = value;
            }
            OnSearchPathsChanged();
        }
    }

    /// <summary>
    /// Callers must already hold syncRoot. "C:\Lib" matches "c:\lib", and an absent path gives -1.
    /// </summary>
    private int IndexOf(string searchPath) {
        return paths.FindIndex(delegate(string path) {
            return String.Equals(path, searchPath, StringComparison.OrdinalIgnoreCase);
        });
    }

    public void Add(string searchPath) {
        lock (syncRoot) {
            // A path already present in any casing is ignored, and no event is raised.
            if (IndexOf(searchPath) >= 0) {
                return;
            }
            paths.Add(searchPath);
        }
        OnSearchPathsChanged();
    }

    public void Remove(string searchPath) {
        lock (syncRoot) {
            int index = IndexOf(searchPath);
            if (index < 0) {
                return;
            }
            paths.RemoveAt(index);
        }
        OnSearchPathsChanged();
    }

    /// <summary>
    /// An index out of range makes List.RemoveAt throw before the event is raised.
    /// </summary>
    public void RemoveAt(int index) {
        lock (syncRoot) {
            paths.RemoveAt(index);
        }
        OnSearchPathsChanged();
    }

    public bool Contains(string searchPath) {
        lock (syncRoot) {
            return IndexOf(searchPath) >= 0;
        }
    }

    public void Clear() {
        lock (syncRoot) {
            // Clearing an empty list changes nothing, so it raises no event.
            if (paths.Count == 0) {
                return;
            }
            paths.Clear();
        }
        OnSearchPathsChanged();
    }

    internal string[] ToArray() {
        lock (syncRoot) {
            return paths.ToArray();
        }
    }

    private void OnSearchPathsChanged() {
        // Copying the handler to a local first means an unsubscribe on another thread cannot null
        // it between the check and the call.
        EventHandler<EventArgs> handler = SearchPathsChanged;
        if (handler != null) {
            handler(this, EventArgs.Empty);
        }
    }

    public IEnumerator<string> GetEnumerator() {
        // Enumerates a copy, so the list can change during a foreach without disturbing or
        // breaking it.
        return ((IEnumerable<string>)ToArray()).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
