#pragma warning disable 1591

namespace ZalriLio.ExceptionHunter.CommandLine.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ExceptionStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ExceptionStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.ExceptionHunter.CommandLine.Strings.ExceptionStrings", typeof(ExceptionStrings).Assembly);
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
        
        internal static string BadMethodName {
            get {
                return ResourceManager.GetString("BadMethodName", resourceCulture);
            }
        }
        
        internal static string DataAfterEndOfParameterList {
            get {
                return ResourceManager.GetString("DataAfterEndOfParameterList", resourceCulture);
            }
        }
        
        internal static string ErrorAnalysisFailed {
            get {
                return ResourceManager.GetString("ErrorAnalysisFailed", resourceCulture);
            }
        }
        
        internal static string ErrorInternal {
            get {
                return ResourceManager.GetString("ErrorInternal", resourceCulture);
            }
        }
        
        internal static string MethodStringIsAmbiguous {
            get {
                return ResourceManager.GetString("MethodStringIsAmbiguous", resourceCulture);
            }
        }
        
        internal static string NoClassInMethodName {
            get {
                return ResourceManager.GetString("NoClassInMethodName", resourceCulture);
            }
        }
        
        internal static string NoMethodName {
            get {
                return ResourceManager.GetString("NoMethodName", resourceCulture);
            }
        }
        
        internal static string NotEndOfParameterList {
            get {
                return ResourceManager.GetString("NotEndOfParameterList", resourceCulture);
            }
        }
    }
}
