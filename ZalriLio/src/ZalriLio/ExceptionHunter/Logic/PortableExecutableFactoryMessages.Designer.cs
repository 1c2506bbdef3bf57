namespace ZalriLio.ExceptionHunter.Logic {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class PortableExecutableFactoryMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal PortableExecutableFactoryMessages() {
        }
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.ExceptionHunter.Logic.PortableExecutableFactoryMessages", typeof(PortableExecutableFactoryMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
        }
        internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
            resourceCulture = culture;
        }
        internal static string Err_NullAssemblyNameRef {
            get {
                return ResourceManager.GetString("Err_NullAssemblyNameRef", resourceCulture);
            }
        }
        internal static string NullPathnameError {
            get {
                return ResourceManager.GetString("Err_NullPathname", resourceCulture);
            }
        }
        internal static string NullSessionError {
            get {
                return ResourceManager.GetString("Err_NullSession", resourceCulture);
            }
        }
    }
}
