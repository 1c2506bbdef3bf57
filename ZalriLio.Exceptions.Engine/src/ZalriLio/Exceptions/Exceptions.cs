/*
 * Defines the engine's error types. Each is a serializable Exception subclass with the usual
 * constructors: none, a message, a message with an inner exception, and the protected constructor
 * used when an instance is rebuilt from serialized data. Most derive directly from Exception. The
 * duplicate-method error sits under InconsistentTypesException, so handlers for that base also
 * catch it. The incompatible-types error adds an internal constructor that builds its message from
 * two engine types.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ZalriLio.Exceptions.Strings;

namespace ZalriLio.Exceptions
{
    /// <summary>
    /// Raised when an analysis grows too complex to complete; it carries only a message and an
    /// optional cause.
    /// </summary>
    [Serializable]
    public class AlgorithmTooComplexException : Exception
    {
        public AlgorithmTooComplexException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public AlgorithmTooComplexException()
        {
        }

        public AlgorithmTooComplexException(string message) : base(message)
        {
        }

        /// <summary>
        /// Needed by [Serializable] exceptions so that the message and inner exception survive
        /// deserialization.
        /// </summary>
        protected AlgorithmTooComplexException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class DuplicateMethodException : InconsistentTypesException
    {
        public DuplicateMethodException()
        {
        }

        public DuplicateMethodException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DuplicateMethodException(string message) : base(message)
        {
        }

        protected DuplicateMethodException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class DuplicateSequenceNumberException : Exception
    {
        public DuplicateSequenceNumberException(string message) : base(message)
        {
        }

        public DuplicateSequenceNumberException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DuplicateSequenceNumberException()
        {
        }

        protected DuplicateSequenceNumberException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Thrown by the name indexers of the array, pointer and by-reference models when no method
    /// matches.
    /// </summary>
    [Serializable]
    public class MethodNotFoundException : Exception
    {
        public MethodNotFoundException(string message) : base(message)
        {
        }

        public MethodNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public MethodNotFoundException()
        {
        }

        protected MethodNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class SequenceNumberNotFoundException : Exception
    {
        public SequenceNumberNotFoundException()
        {
        }

        public SequenceNumberNotFoundException(string message) : base(message)
        {
        }

        public SequenceNumberNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SequenceNumberNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The array model raises this when its element type cannot supply a PDB file name.
    /// </summary>
    [Serializable]
    public class TypeNotFoundException : Exception
    {
        public TypeNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public TypeNotFoundException()
        {
        }

        public TypeNotFoundException(string message) : base(message)
        {
        }

        protected TypeNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class TypesIncompatibleException : Exception
    {
        public TypesIncompatibleException()
        {
        }

        public TypesIncompatibleException(string message) : base(message)
        {
        }

        public TypesIncompatibleException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Both types must be non-null because their Name values are read while the message is
        /// built. The names, for example Int32 and String, are put into the TypesIncompatible
        /// format with the invariant culture.
        /// </summary>
        internal TypesIncompatibleException(IType type1, IType type2)
            : this(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.TypesIncompatible, type1.Name, type2.Name))
        {
        }

        protected TypesIncompatibleException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
