using System;

/// <summary>
/// Event data carrying a key and its value.
/// </summary>
internal class KeyValueEventArgs<TKey, TValue> : EventArgs {

    private TKey key;
    private TValue value;

    internal KeyValueEventArgs(TKey key, TValue value) {
        this.key = key;
        this.value = value;
    }

    public TKey Key {
        get {
            return this.key;
        }
    }

    public TValue Value {
        get {
            return this.value;
        }
    }
}
