#pragma warning disable 1591

namespace ZalriLio.ExceptionHunter.CommandLine.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class LogStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.ExceptionHunter.CommandLine.Strings.LogStrings", typeof(LogStrings).Assembly);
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
        
        internal static string AddingMethod {
            get {
                return ResourceManager.GetString("AddingMethod", resourceCulture);
            }
        }
        
        internal static string AnalysedInLogFile {
            get {
                return ResourceManager.GetString("AnalysedInLogFile", resourceCulture);
            }
        }
        
        internal static string AnalysisProgress {
            get {
                return ResourceManager.GetString("AnalysisProgress", resourceCulture);
            }
        }
        
        internal static string AssemblyFound {
            get {
                return ResourceManager.GetString("AssemblyFound", resourceCulture);
            }
        }
        
        internal static string CantAddAbstractMethod {
            get {
                return ResourceManager.GetString("CantAddAbstractMethod", resourceCulture);
            }
        }
        
        internal static string CantAddGenericClass {
            get {
                return ResourceManager.GetString("CantAddGenericClass", resourceCulture);
            }
        }
        
        internal static string CantAddGenericMethod {
            get {
                return ResourceManager.GetString("CantAddGenericMethod", resourceCulture);
            }
        }
        
        internal static string CantAddInterface {
            get {
                return ResourceManager.GetString("CantAddInterface", resourceCulture);
            }
        }
        
        internal static string CantFindAssembly {
            get {
                return ResourceManager.GetString("CantFindAssembly", resourceCulture);
            }
        }
        
        internal static string CantFindMethod {
            get {
                return ResourceManager.GetString("CantFindMethod", resourceCulture);
            }
        }
        
        internal static string CommandLineSearchDirectory {
            get {
                return ResourceManager.GetString("CommandLineSearchDirectory", resourceCulture);
            }
        }
        
        internal static string Configuration {
            get {
                return ResourceManager.GetString("Configuration", resourceCulture);
            }
        }
        
        internal static string ConfigurationReport {
            get {
                return ResourceManager.GetString("ConfigurationReport", resourceCulture);
            }
        }
        
        internal static string EnvVarSearchDirectory {
            get {
                return ResourceManager.GetString("EnvVarSearchDirectory", resourceCulture);
            }
        }
        
        internal static string ErrorType {
            get {
                return ResourceManager.GetString("ErrorType", resourceCulture);
            }
        }
        
        internal static string ExceptionFoundInLogFile {
            get {
                return ResourceManager.GetString("ExceptionFoundInLogFile", resourceCulture);
            }
        }
        
        internal static string FindingAssembly {
            get {
                return ResourceManager.GetString("FindingAssembly", resourceCulture);
            }
        }
        
        internal static string FoundAssemblyAt {
            get {
                return ResourceManager.GetString("FoundAssemblyAt", resourceCulture);
            }
        }
        
        internal static string FrameworkVersion {
            get {
                return ResourceManager.GetString("FrameworkVersion", resourceCulture);
            }
        }
        
        internal static string InitialSearchDirectory {
            get {
                return ResourceManager.GetString("InitialSearchDirectory", resourceCulture);
            }
        }
        
        internal static string LoadingAssemblies {
            get {
                return ResourceManager.GetString("LoadingAssemblies", resourceCulture);
            }
        }
        
        internal static string LoadingFramework {
            get {
                return ResourceManager.GetString("LoadingFramework", resourceCulture);
            }
        }
        
        internal static string MissingAssembly {
            get {
                return ResourceManager.GetString("MissingAssembly", resourceCulture);
            }
        }
        
        internal static string NamedFileOutput {
            get {
                return ResourceManager.GetString("NamedFileOutput", resourceCulture);
            }
        }
        
        internal static string NamedXsltOutput {
            get {
                return ResourceManager.GetString("NamedXsltOutput", resourceCulture);
            }
        }
        
        internal static string NoneFramework {
            get {
                return ResourceManager.GetString("NoneFramework", resourceCulture);
            }
        }
        
        internal static string OutputtingResults {
            get {
                return ResourceManager.GetString("OutputtingResults", resourceCulture);
            }
        }
        
        internal static string ParamsIntro {
            get {
                return ResourceManager.GetString("ParamsIntro", resourceCulture);
            }
        }
        
        internal static string PerformingAnalysis {
            get {
                return ResourceManager.GetString("PerformingAnalysis", resourceCulture);
            }
        }
        
        internal static string ResultsView {
            get {
                return ResourceManager.GetString("ResultsView", resourceCulture);
            }
        }
        
        internal static string SearchDirectories {
            get {
                return ResourceManager.GetString("SearchDirectories", resourceCulture);
            }
        }
        
        internal static string SubclassedExceptionFoundInLogFile {
            get {
                return ResourceManager.GetString("SubclassedExceptionFoundInLogFile", resourceCulture);
            }
        }
        
        internal static string TransformingResults {
            get {
                return ResourceManager.GetString("TransformingResults", resourceCulture);
            }
        }
        
        internal static string UnknownFrameworkVersion {
            get {
                return ResourceManager.GetString("UnknownFrameworkVersion", resourceCulture);
            }
        }
        
        internal static string UnnamedFileOutput {
            get {
                return ResourceManager.GetString("UnnamedFileOutput", resourceCulture);
            }
        }
        
        internal static string UnnamedXsltOutput {
            get {
                return ResourceManager.GetString("UnnamedXsltOutput", resourceCulture);
            }
        }
        
        internal static string V1_1 {
            get {
                return ResourceManager.GetString("V1_1", resourceCulture);
            }
        }
        
        internal static string V2_0 {
            get {
                return ResourceManager.GetString("V2_0", resourceCulture);
            }
        }
        
        internal static string V3_0 {
            get {
                return ResourceManager.GetString("V3_0", resourceCulture);
            }
        }
        
        internal static string V3_5 {
            get {
                return ResourceManager.GetString("V3_5", resourceCulture);
            }
        }
    }
}
