/*
 * Gives typed access to localized messages in an embedded resource set. The ResourceManager is
 * created on first use, and each message is looked up under the culture last passed to SetCulture.
 */
namespace ZalriLio.ExceptionHunter.Logic {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Reflection;
    using System.Resources;

    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class AbstractPortableExecutableMessages {

        private static ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal AbstractPortableExecutableMessages() {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                // The manager is created lazily, so no resources are touched until a message is
                // first requested. Concurrent first calls may each build one, but every copy uses
                // the same base name and assembly.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's name in this assembly, or
                    // GetString throws MissingManifestResourceException.
                    ResourceManager resources = new ResourceManager("ZalriLio.ExceptionHunter.Logic.AbstractPortableExecutableMessages", typeof(AbstractPortableExecutableMessages).Assembly);
                    resourceMan = resources;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                // Stays null until SetCulture is called, and a null culture makes GetString use
                // the current UI culture.
                return resourceCulture;
            }
        }

        internal static void SetCulture(System.Globalization.CultureInfo value) {
            resourceCulture = value;
        }

        /// <summary>
        /// Gives null if the key Err_NullSession is absent from the resources.
        /// </summary>
        internal static string Err_NullSession {
            get {
                return ResourceManager.GetString("Err_NullSession", resourceCulture);
            }
        }
    }
}
