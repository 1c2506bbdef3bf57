using System;
using System.Runtime.Serialization;

namespace ZalriLio.Exceptions
{
    /// <summary>
    /// This exception may be thrown if an EncryptionScheme that was produced through CSC has an Algorithm
    /// value that they do not understand. This indicates an issue with Skynet or your TeamCity setup and
    /// your build operator should be informed.
    /// </summary>
    [Serializable]
    public class AlgorithmNotUnderstoodException : InvalidOperationException
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="AlgorithmNotUnderstoodException"/> class.
        ///</summary>
        public AlgorithmNotUnderstoodException()
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="AlgorithmNotUnderstoodException"/> class.
        ///</summary>
        ///<param name="message">The message that describes the error.</param>
        ///<param name="innerException">
        /// The exception that is the cause of the current exception.
        /// If the innerException parameter is not a null reference, the current exception is raised in a catch
        /// block that handles the inner exception.
        /// </param>
        public AlgorithmNotUnderstoodException(string message, Exception innerException) : base(message, innerException)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="AlgorithmNotUnderstoodException"/> class.
        ///</summary>
        ///<param name="message">The error message that explains the reason for the exception.</param>
        public AlgorithmNotUnderstoodException(string message) : base(message)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="AlgorithmNotUnderstoodException"/> class.
        ///</summary>
        ///<param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        ///</param>
        ///<param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        ///</param>
        protected AlgorithmNotUnderstoodException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
