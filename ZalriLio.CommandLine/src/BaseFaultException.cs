/*
 * The base of the errors met while the names given on the command line are resolved.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
internal class BaseFaultException : Exception {
    public BaseFaultException() {
    }
    public BaseFaultException(string message) : base(message) {
    }
    public BaseFaultException(string message, Exception innerException) : base(message, innerException) {
    }
    protected BaseFaultException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }
}
