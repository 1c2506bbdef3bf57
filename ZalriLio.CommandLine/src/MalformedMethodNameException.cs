/*
 * An error type that keeps no data beyond what BaseFaultException stores, forwarding a message, an
 * inner cause or serialized state.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class MalformedMethodNameException : BaseFaultException {
    public MalformedMethodNameException() {
    }
    public MalformedMethodNameException(string message) : base(message) {
    }
    public MalformedMethodNameException(string message, Exception innerException) : base(message, innerException) {
    }
    /// <summary>
    /// Rebuilds the instance from serialized data; it is protected so subclasses can chain to it.
    /// </summary>
    protected MalformedMethodNameException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
