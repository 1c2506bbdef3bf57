using System;

namespace ZalriLio.Exceptions.Engine
{
    /// <summary>
    /// Provides data for a NewAssembly event.
    /// </summary>
    public sealed class NewAssemblyEventArgs : EventArgs
    {
        private readonly string fullName;
        private readonly string filename;

        internal NewAssemblyEventArgs(string fullName, string filename)
        {
            this.fullName = fullName;
            this.filename = filename;
        }

        /// <summary>
        /// Gets the assembly full name (including version).
        /// </summary>
        public string FullName { get { return this.fullName; } }
        /// <summary>
        /// Gets the filename (with path) of the new assembly.
        /// </summary>
        public string Filename { get { return this.filename; } }
    }
}
