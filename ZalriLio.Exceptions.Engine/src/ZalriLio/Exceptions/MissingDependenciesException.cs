using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ZalriLio.Exceptions.Strings;

namespace ZalriLio.Exceptions
{
    ///<summary>
    /// Thrown when the analysis is unable to load a dependency. This is likely to be a missing dependency, or
    /// an extra reference to a UI framework such as Gtk.
    ///</summary>
    [Serializable]
    public class MissingDependenciesException : InvalidOperationException
    {
        private List<string> assemblies;

        ///<summary>
        /// Initializes a new instance of the <see cref="MissingDependenciesException"/> class.
        ///</summary>
        ///<param name="message">The error message that explains the reason for the exception.</param>
        public MissingDependenciesException(string message) : base(message)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="MissingDependenciesException"/> class.
        ///</summary>
        ///<param name="message">The message that describes the error.</param>
        ///<param name="innerException">
        /// The exception that is the cause of the current exception.
        /// If the innerException parameter is not a null reference, the current exception is raised in a catch
        /// block that handles the inner exception.
        /// </param>
        public MissingDependenciesException(string message, Exception innerException) : base(message, innerException)
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="MissingDependenciesException"/> class.
        ///</summary>
        public MissingDependenciesException()
        {
        }

        ///<summary>
        /// Initializes a new instance of the <see cref="MissingDependenciesException"/> class.
        ///</summary>
        ///<param name="assemblies">The assembly dependencies that we found to be missing.</param>
        public MissingDependenciesException(IEnumerable<string> assemblies) : this(GetMessageFor(assemblies))
        {
            this.assemblies = new List<string>(assemblies);
        }

        private static string GetMessageFor(IEnumerable<string> assemblies)
        {
            if (assemblies == null) throw new ArgumentNullException("assemblies", ExceptionMessages.CannotCreateMissingDepExceptionForNull);

            var assembliesList = new List<string>(assemblies);
            if (assembliesList.Count == 1)
            {
                return string.Format(CultureInfo.InvariantCulture, ExceptionMessages.MissingDependencySingular, assembliesList[0]);
            }
            return string.Format(CultureInfo.InvariantCulture, ExceptionMessages.MissingDependencyPlural);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MissingDependenciesException"/> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        /// </param>
        protected MissingDependenciesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            assemblies = info.GetValue("Assemblies", typeof(List<string>)) as List<string>;
        }

        ///<summary>
        /// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with information about the exception.
        ///</summary>
        ///
        ///<param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.
        ///</param>
        ///<param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.
        ///</param>
        ///
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Assemblies", assemblies, typeof(List<string>));
            base.GetObjectData(info, context);
        }

        ///<summary>
        /// Gets the list of assembly dependencies that could not be resolved.
        ///</summary>
        public IEnumerable<string> Assemblies
        {
            get { return assemblies; }
        }
    }
}
