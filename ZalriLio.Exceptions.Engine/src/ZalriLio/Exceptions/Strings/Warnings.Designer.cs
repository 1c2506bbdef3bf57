// Written for this build: the resource accessor and the .resx beside it were missing. Each
// member is named as the engine calls it (as a property or a method); its text in Warnings.resx
// was written from the call's context.
namespace ZalriLio.Exceptions.Strings {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Warnings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Warnings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.Exceptions.Strings.Warnings", typeof(Warnings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Returns the culture used for resource lookups by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static void SetCulture(global::System.Globalization.CultureInfo culture) {
            resourceCulture = culture;
        }
        
        /// <summary>
        ///   Looks up the localized FilterAfterFunctionCall string.
        /// </summary>
        internal static string FilterAfterFunctionCall() {
            return ResourceManager.GetString("FilterAfterFunctionCall", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized NoMethodImplementationLoaded string.
        /// </summary>
        internal static string NoMethodImplementationLoaded() {
            return ResourceManager.GetString("NoMethodImplementationLoaded", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized NoMethodImplementationLoadedGeneric string.
        /// </summary>
        internal static string NoMethodImplementationLoadedGeneric() {
            return ResourceManager.GetString("NoMethodImplementationLoadedGeneric", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnboundReference string.
        /// </summary>
        internal static string UnboundReference() {
            return ResourceManager.GetString("UnboundReference", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnknownTargetForInitObj string.
        /// </summary>
        internal static string UnknownTargetForInitObj() {
            return ResourceManager.GetString("UnknownTargetForInitObj", resourceCulture);
        }
    }
}
