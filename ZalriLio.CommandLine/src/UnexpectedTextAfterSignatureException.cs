/*
 * An error type that adds no state and passes a message, an inner cause or serialized state
 * straight on to BaseFaultException.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class UnexpectedTextAfterSignatureException : BaseFaultException {
    public UnexpectedTextAfterSignatureException() {
    }
    public UnexpectedTextAfterSignatureException(string message) : base(message) {
    }
    public UnexpectedTextAfterSignatureException(string message, Exception innerException) : base(message, innerException) {
    }
    /// <summary>
    /// Rebuilds the exception from serialized data; it is protected so subclasses can chain their
    /// own serialization constructors to it.
    /// </summary>
    protected UnexpectedTextAfterSignatureException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
