namespace ZalriLio.ExceptionHunter.Logic.CecilSPI {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class DotNetAssemblyMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal DotNetAssemblyMessages() {
        }
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.ExceptionHunter.Logic.CecilSPI.DotNetAssemblyMessages", typeof(DotNetAssemblyMessages).Assembly);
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
        internal static string Err_AssemblyLoad {
            get {
                return ResourceManager.GetString("Err_AssemblyLoad", resourceCulture);
            }
        }
        internal static string EmptyPathnameError {
            get {
                return ResourceManager.GetString("Err_EmptyPathname", resourceCulture);
            }
        }
        internal static string NullAssemblyNameRefError {
            get {
                return ResourceManager.GetString("Err_NullAssemblyNameRef", resourceCulture);
            }
        }
        internal static string NullPathnameError {
            get {
                return ResourceManager.GetString("Err_NullPathname", resourceCulture);
            }
        }
    }
}
