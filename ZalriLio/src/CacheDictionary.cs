/*
 * Each value is wrapped in a CountedEntry that is bumped on every TryGetValue hit. Eviction
 * removes the entry with the lowest hit count, and no locking is done.
 */
using System.Collections.Generic;

/// <summary>
/// A dictionary that holds at most <see cref="MaxCapacity"/> entries: adding to a full one first
/// removes the entry found the fewest times.
/// </summary>
internal class CacheDictionary<TKey, TValue> {

    private readonly Dictionary<TKey, CountedEntry<TKey, TValue>> entries = new Dictionary<TKey, CountedEntry<TKey, TValue>>();
    private int maxCapacity = int.MaxValue;

    internal int MaxCapacity {
        get { return maxCapacity; }
        set {
            maxCapacity = value;
            // Lowering the cap evicts at once: with 5 entries, setting 3 removes two.
            while (entries.Count > maxCapacity) {
                RemoveLeastUsed();
            }
        }
    }

    internal int Count {
        get { return entries.Count; }
    }

    internal bool TryGetValue(TKey key, out TValue value) {
        CountedEntry<TKey, TValue> entry;
        if (entries.TryGetValue(key, out entry)) {
            entry.Increment();
            value = entry.Value;
            return true;
        }
        value = default(TValue);
        return false;
    }

    internal void Add(TKey key, TValue value) {
        // The Count > 0 guard stops the loop from running on an empty dictionary. With a cap of 0
        // or below, the cache still holds one entry, replaced on each Add.
        while (entries.Count > 0 && entries.Count >= maxCapacity) {
            RemoveLeastUsed();
        }
        entries.Add(key, new CountedEntry<TKey, TValue>(key, value));
    }

    private void RemoveLeastUsed() {
        CountedEntry<TKey, TValue> least = null;
        foreach (CountedEntry<TKey, TValue> entry in entries.Values) {
            // The strict < keeps the first of any tied entries in dictionary order.
            if (least == null || entry.Count < least.Count) {
                least = entry;
            }
        }
        entries.Remove(least.Key);
    }
}
