/*
 * Carries a failure message plus an optional list of candidate names, which callers read back only
 * through a read-only wrapper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

[Serializable]
internal class AmbiguousMethodException : BaseFaultException {
    private readonly List<string> alternatives;
    protected AmbiguousMethodException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
    public AmbiguousMethodException(string message, Exception innerException) : base(message, innerException) {
    }
    public AmbiguousMethodException(string message, IEnumerable<string> alternatives) : base(message) {
        // Copies the sequence, so later changes to the caller's source do not show here; a null
        // sequence makes the list constructor throw.
        this.alternatives = new List<string>(alternatives);
    }
    public AmbiguousMethodException(string message) : base(message) {
    }
    public AmbiguousMethodException() {
    }
    public IEnumerable<string> GetAlternatives() {
        // Null when any other constructor ran, so an empty collection is returned in its place.
        if (this.alternatives == null) {
            return new ReadOnlyCollection<string>(new List<string>());
        }
        return new ReadOnlyCollection<string>(this.alternatives);
    }
}
