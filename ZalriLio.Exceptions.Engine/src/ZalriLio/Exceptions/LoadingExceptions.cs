/*
 * The loading and debug-information errors of the engine, in the style of Exceptions.cs: each is a
 * serializable Exception subclass with the usual constructors. DebugException is the base of the
 * debug-information errors; ILOffsetNotFoundException is a CouldNotLocateMethodException, so a
 * caller that survives an unlocatable method also survives an offset with no sequence point.
 */
using System;
using System.Runtime.Serialization;
using ZalriLio.Exceptions.Engine;

namespace ZalriLio.Exceptions
{
    /// <summary>
    /// Raised when the requested .NET Framework version is not installed on this machine.
    /// </summary>
    [Serializable]
    public class FrameworkNotInstalledException : Exception
    {
        public FrameworkNotInstalledException()
        {
        }

        public FrameworkNotInstalledException(string message) : base(message)
        {
        }

        public FrameworkNotInstalledException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected FrameworkNotInstalledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Raised when an assembly asked for is not (or could not be) loaded into the session.
    /// </summary>
    [Serializable]
    public class AssemblyNotLoadedException : Exception
    {
        public AssemblyNotLoadedException()
        {
        }

        public AssemblyNotLoadedException(string message) : base(message)
        {
        }

        public AssemblyNotLoadedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected AssemblyNotLoadedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Raised when the analysis of a method failed or was cancelled; carries the method.
    /// </summary>
    [Serializable]
    public class CouldNotAnalyseMethodException : Exception
    {
        [NonSerialized]
        private readonly IClassMethod method;

        public CouldNotAnalyseMethodException()
        {
        }

        public CouldNotAnalyseMethodException(IClassMethod method, string message) : base(message)
        {
            this.method = method;
        }

        public CouldNotAnalyseMethodException(IClassMethod method, string message, Exception innerException) : base(message, innerException)
        {
            this.method = method;
        }

        protected CouldNotAnalyseMethodException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public IClassMethod Method
        {
            get { return method; }
        }
    }

    /// <summary>
    /// The base of the errors raised while reading debug information.
    /// </summary>
    [Serializable]
    public class DebugException : Exception
    {
        public DebugException()
        {
        }

        public DebugException(string message) : base(message)
        {
        }

        public DebugException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DebugException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Raised when debug information is asked for a method of another assembly.
    /// </summary>
    [Serializable]
    public class MethodNotInAssemblyException : DebugException
    {
        public MethodNotInAssemblyException()
        {
        }

        public MethodNotInAssemblyException(string message) : base(message)
        {
        }

        public MethodNotInAssemblyException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected MethodNotInAssemblyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Raised when the source location of a method cannot be found in its debug information.
    /// </summary>
    [Serializable]
    public class CouldNotLocateMethodException : DebugException
    {
        public CouldNotLocateMethodException()
        {
        }

        public CouldNotLocateMethodException(string message) : base(message)
        {
        }

        public CouldNotLocateMethodException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected CouldNotLocateMethodException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Raised when an IL offset lies before the first sequence point of its method.
    /// </summary>
    [Serializable]
    public class ILOffsetNotFoundException : CouldNotLocateMethodException
    {
        public ILOffsetNotFoundException()
        {
        }

        public ILOffsetNotFoundException(string message) : base(message)
        {
        }

        public ILOffsetNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ILOffsetNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
