using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// The options given on a command line, by name (names match without regard to case).
    /// </summary>
    public class Parameters
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets the value of an option: null when it was not given, a string for a value or a flag
        /// (empty for a flag), an <see cref="IList"/> of strings for an option that may be repeated.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                if (m_values.TryGetValue(name, out value))
                {
                    return value;
                }
                return null;
            }
        }

        /// <summary>
        /// Sets a single value or flag; a later value replaces an earlier one.
        /// </summary>
        public void SetValue(string name, string value)
        {
            m_values[name] = value;
        }

        /// <summary>
        /// Adds a value to an option that may be given more than once.
        /// </summary>
        public void AddValue(string name, string value)
        {
            IList list = this[name] as IList;
            if (list == null)
            {
                list = new List<string>();
                m_values[name] = list;
            }
            list.Add(value);
        }
    }
}
