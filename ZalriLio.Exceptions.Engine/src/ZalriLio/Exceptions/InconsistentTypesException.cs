using System;
using System.Runtime.Serialization;

namespace ZalriLio.Exceptions
{
    ///<summary>
    /// This exception may be thrown if the same version of the engine produces different types between
    /// CSC invocations. This should only be observable by running the analysis tool on different platforms.
    /// If it is observed, please send us a bug report.
    ///</summary>
    [Serializable]
    public class InconsistentTypesException : InvalidOperationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InconsistentTypesException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception.
        /// If the innerException parameter is not a null reference, the current exception is raised in a catch
        /// block that handles the inner exception.
        /// </param>
        public InconsistentTypesException(string message, Exception innerException) : base(message, innerException)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="InconsistentTypesException"/> class.
        ///</summary>
        public InconsistentTypesException()
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="InconsistentTypesException"/> class.
        ///</summary>
        ///<param name="message">The error message that explains the reason for the exception.</param>
        public InconsistentTypesException(string message) : base(message)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="InconsistentTypesException"/> class.
        ///</summary>
        ///<param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        ///</param>
        ///<param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        ///</param>
        protected InconsistentTypesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
