/*
 * Pairs a fixed key and value with an integer counter that callers raise and lower; only the
 * counter changes after construction.
 */
using System;

/// <summary>
/// A key/value entry with a usage count.
/// </summary>
[Serializable]
internal class CountedEntry<TKey, TValue> {

    private TKey key;
    private TValue value;
    /// <summary>
    /// Starts at zero because the constructor never sets it, and nothing bounds it, so Decrement
    /// can take it below zero.
    /// </summary>
    private int count;

    internal CountedEntry(TKey key, TValue value) {
        this.key = key;
        this.value = value;
    }

    /// <summary>
    /// Returns the new count, so a fresh entry gives 1, then 2 on the next call.
    /// </summary>
    internal int Increment() {
        return count = count + 1;
    }

    internal int Decrement() {
        return count = count - 1;
    }

    internal int Count {
        get {
            return this.count;
        }
    }

    internal TKey Key {
        get {
            return this.key;
        }
    }

    internal TValue Value {
        get {
            return this.value;
        }
    }
}
