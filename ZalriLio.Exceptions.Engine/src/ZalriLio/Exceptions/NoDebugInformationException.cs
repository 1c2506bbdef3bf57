using System;
using System.Runtime.Serialization;

namespace ZalriLio.Exceptions
{
	/// <summary>
	/// Describes errors a <see cref="Module"/> has no debug information.
	/// </summary>
	[Serializable]
	public sealed class NoDebugInformationException : DebugException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NoDebugInformationException"/> class.
		/// </summary>
		public NoDebugInformationException(string assemblyName)
		{
			assemblyName_ = assemblyName;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="NoDebugInformationException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public NoDebugInformationException(string assemblyName, string message)
		    : base(message)
		{
			assemblyName_ = assemblyName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NoDebugInformationException"/> class 
		/// with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException"/>
		/// parameter is not a null reference, the current exception is raised in a <see langword="catch"/> block that handles the inner exception.</param>
		public NoDebugInformationException(string assemblyName, string message, Exception innerException)
		    : base(message, innerException)
		{
			assemblyName_ = assemblyName;
		}

		NoDebugInformationException(SerializationInfo info, StreamingContext context)
            :base(info, context)
		{
			assemblyName_ = info.GetValue("AssemblyName", typeof(string)) as string;
		}

		readonly string assemblyName_;
		/// <summary>
		/// Gets the name of assembly which caused this exception.
		/// </summary>
		/// <value>The name of the assembly.</value>
		public string AssemblyName
		{
			get
			{
				return assemblyName_;
			}
		}

        /// <summary>
        /// When overridden in a derived class, sets the <see cref="T:SerializationInfo"></see> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:StreamingContext"/> that contains contextual information about the source or destination.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                return;
            info.AddValue("AssemblyName", assemblyName_);
            base.GetObjectData(info, context);
        }
	}
}
