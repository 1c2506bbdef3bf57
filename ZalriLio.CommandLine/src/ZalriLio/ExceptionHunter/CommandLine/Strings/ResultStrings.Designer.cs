#pragma warning disable 1591

namespace ZalriLio.ExceptionHunter.CommandLine.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ResultStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResultStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.ExceptionHunter.CommandLine.Strings.ResultStrings", typeof(ResultStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ExceptionName {
            get {
                return ResourceManager.GetString("ExceptionName", resourceCulture);
            }
        }
        
        internal static string ExceptionsFrom {
            get {
                return ResourceManager.GetString("ExceptionsFrom", resourceCulture);
            }
        }
        
        internal static string InexactExceptionName {
            get {
                return ResourceManager.GetString("InexactExceptionName", resourceCulture);
            }
        }
        
        internal static string ThrownFrom {
            get {
                return ResourceManager.GetString("ThrownFrom", resourceCulture);
            }
        }
        
        internal static string ThrownLocation {
            get {
                return ResourceManager.GetString("ThrownLocation", resourceCulture);
            }
        }
        
        internal static string ThrownMore {
            get {
                return ResourceManager.GetString("ThrownMore", resourceCulture);
            }
        }
    }
}
