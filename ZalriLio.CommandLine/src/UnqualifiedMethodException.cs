/*
 * An error type with no state of its own; each constructor hands its arguments directly to
 * BaseFaultException.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class UnqualifiedMethodException : BaseFaultException {
    /// <summary>
    /// Public, so code outside the type can call this serialization constructor directly.
    /// </summary>
    public UnqualifiedMethodException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
    public UnqualifiedMethodException(string message, Exception innerException) : base(message, innerException) {
    }
    public UnqualifiedMethodException(string message) : base(message) {
    }
    public UnqualifiedMethodException() {
    }
}
