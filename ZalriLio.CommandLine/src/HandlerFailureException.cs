/*
 * A sealed error type derived directly from Exception rather than BaseFaultException, so a catch
 * of that base type will not catch it.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class HandlerFailureException : Exception {
    /// <summary>
    /// Private because the class is sealed; only the serialization machinery calls it.
    /// </summary>
    private HandlerFailureException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
    public HandlerFailureException(string message, Exception innerException) : base(message, innerException) {
    }
    public HandlerFailureException(string message) : base(message) {
    }
    public HandlerFailureException() {
    }
}
