/*
 * A sealed error type that stores nothing of its own and forwards a message, an inner cause or
 * serialized state unchanged to BaseFaultException.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal sealed class MissingClosingParenthesisException : BaseFaultException {
    public MissingClosingParenthesisException() {
    }
    public MissingClosingParenthesisException(string message) : base(message) {
    }
    public MissingClosingParenthesisException(string message, Exception innerException) : base(message, innerException) {
    }
    /// <summary>
    /// Private because the class is sealed; the serialization machinery calls it by reflection.
    /// </summary>
    private MissingClosingParenthesisException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
