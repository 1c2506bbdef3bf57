using System;
using System.Runtime.Serialization;

namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// The base of the exceptions raised while a command line is read or run.
    /// </summary>
    [Serializable]
    public class CommandLineException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineException"/> class.
        /// </summary>
        /// <param name="message">The message containing details of the error.</param>
        public CommandLineException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineException"/> class.
        /// </summary>
        /// <param name="message">The message containing details of the error.</param>
        /// <param name="cause">The original exception that led to this exception being thrown.</param>
        public CommandLineException(string message, Exception cause)
            : base(message, cause)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="CommandLineException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object data about the exception being thrown.</param>
        /// <param name="context">Contextual information about the source or destination.</param>
        protected CommandLineException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
