/*
 * Each constructor only passes its arguments on to ExceptionHunterLogicException, and because they
 * are internal, only code in this assembly can raise this exception.
 */
using System;
using System.Runtime.Serialization;

namespace ZalriLio.ExceptionHunter.Logic
{
    [Serializable]
    public class SessionCreationException : ExceptionHunterLogicException
    {
        internal SessionCreationException()
        {
        }

        internal SessionCreationException(string message)
            : base(message)
        {
        }

        internal SessionCreationException(string message, Exception innerException )
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The runtime calls this when deserializing, rebuilding the exception from the stored
        /// fields.
        /// </summary>
        internal SessionCreationException(SerializationInfo info, StreamingContext context)
            : base( info, context)
        {
        }
    }
}
