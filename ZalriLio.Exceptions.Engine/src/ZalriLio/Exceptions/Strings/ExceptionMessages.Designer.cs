// Written for this build: the resource accessor and the .resx beside it were missing. Each
// member is named as the engine calls it (as a property or a method); its text in ExceptionMessages.resx
// was written from the call's context.
namespace ZalriLio.Exceptions.Strings {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ExceptionMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ExceptionMessages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalriLio.Exceptions.Strings.ExceptionMessages", typeof(ExceptionMessages).Assembly);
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
        ///   Looks up the localized NullCache string.
        /// </summary>
        internal static string NullCache() {
            return ResourceManager.GetString("NullCache", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aG string.
        /// </summary>
        internal static string aG() {
            return ResourceManager.GetString("aG", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ByrefReferenceToMustNotBeNull string.
        /// </summary>
        internal static string ByrefReferenceToMustNotBeNull {
            get {
                return ResourceManager.GetString("ByrefReferenceToMustNotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized ByRefHasNoMethods string.
        /// </summary>
        internal static string ByRefHasNoMethods {
            get {
                return ResourceManager.GetString("ByRefHasNoMethods", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CantFindTypeBindingParameter string.
        /// </summary>
        internal static string CantFindTypeBindingParameter {
            get {
                return ResourceManager.GetString("CantFindTypeBindingParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized bO string.
        /// </summary>
        internal static string bO() {
            return ResourceManager.GetString("bO", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aQ string.
        /// </summary>
        internal static string aQ() {
            return ResourceManager.GetString("aQ", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bE string.
        /// </summary>
        internal static string bE() {
            return ResourceManager.GetString("bE", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aC string.
        /// </summary>
        internal static string aC() {
            return ResourceManager.GetString("aC", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized GenericInstanceOfNonClassType string.
        /// </summary>
        internal static string GenericInstanceOfNonClassType {
            get {
                return ResourceManager.GetString("GenericInstanceOfNonClassType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CannotFindReferencedGeneric string.
        /// </summary>
        internal static string CannotFindReferencedGeneric {
            get {
                return ResourceManager.GetString("CannotFindReferencedGeneric", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized ParameterOwnerIsNeitherTypeNorMethod string.
        /// </summary>
        internal static string ParameterOwnerIsNeitherTypeNorMethod {
            get {
                return ResourceManager.GetString("ParameterOwnerIsNeitherTypeNorMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CannotFindMethodSignature string.
        /// </summary>
        internal static string CannotFindMethodSignature {
            get {
                return ResourceManager.GetString("CannotFindMethodSignature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized GenericReferenceWithoutActualParameters string.
        /// </summary>
        internal static string GenericReferenceWithoutActualParameters {
            get {
                return ResourceManager.GetString("GenericReferenceWithoutActualParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized MethodNotGenericMethod string.
        /// </summary>
        internal static string MethodNotGenericMethod {
            get {
                return ResourceManager.GetString("MethodNotGenericMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized PointerPointerToMustNotBeNull string.
        /// </summary>
        internal static string PointerPointerToMustNotBeNull {
            get {
                return ResourceManager.GetString("PointerPointerToMustNotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized PointerHasNoMethods string.
        /// </summary>
        internal static string PointerHasNoMethods {
            get {
                return ResourceManager.GetString("PointerHasNoMethods", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized aZ string.
        /// </summary>
        internal static string aZ() {
            return ResourceManager.GetString("aZ", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ba string.
        /// </summary>
        internal static string ba() {
            return ResourceManager.GetString("ba", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aM string.
        /// </summary>
        internal static string aM() {
            return ResourceManager.GetString("aM", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized DuplicateSequenceNumber string.
        /// </summary>
        internal static string ac() {
            return ResourceManager.GetString("DuplicateSequenceNumber", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bL string.
        /// </summary>
        internal static string bL() {
            return ResourceManager.GetString("bL", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bR string.
        /// </summary>
        internal static string bR() {
            return ResourceManager.GetString("bR", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized b string.
        /// </summary>
        internal static string b() {
            return ResourceManager.GetString("b", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bi string.
        /// </summary>
        internal static string bi() {
            return ResourceManager.GetString("bi", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized InvalidCacheFileFormat string.
        /// </summary>
        internal static string InvalidCacheFileFormat() {
            return ResourceManager.GetString("InvalidCacheFileFormat", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnableToPlaybackCurrentBlock string.
        /// </summary>
        internal static string UnableToPlaybackCurrentBlock() {
            return ResourceManager.GetString("UnableToPlaybackCurrentBlock", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnableToPlaybackActiveBlocks string.
        /// </summary>
        internal static string UnableToPlaybackActiveBlocks() {
            return ResourceManager.GetString("UnableToPlaybackActiveBlocks", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized CannotRecordInternalOptions string.
        /// </summary>
        internal static string CannotRecordInternalOptions() {
            return ResourceManager.GetString("CannotRecordInternalOptions", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ControlFlowRequiresNextSequencePoints string.
        /// </summary>
        internal static string ControlFlowRequiresNextSequencePoints() {
            return ResourceManager.GetString("ControlFlowRequiresNextSequencePoints", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized LeaveInstructionsChangeMethod string.
        /// </summary>
        internal static string LeaveInstructionsChangeMethod() {
            return ResourceManager.GetString("LeaveInstructionsChangeMethod", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ExceptionStoreSequencePointRequiresLoadFrom string.
        /// </summary>
        internal static string ExceptionStoreSequencePointRequiresLoadFrom() {
            return ResourceManager.GetString("ExceptionStoreSequencePointRequiresLoadFrom", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized LoadExceptionInstructionRequiresSlot string.
        /// </summary>
        internal static string LoadExceptionInstructionRequiresSlot() {
            return ResourceManager.GetString("LoadExceptionInstructionRequiresSlot", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ParentOfBlockMustEnclosingBlock string.
        /// </summary>
        internal static string ParentOfBlockMustEnclosingBlock() {
            return ResourceManager.GetString("ParentOfBlockMustEnclosingBlock", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ParentOfFaultBlockMustBeEnclosingBlock string.
        /// </summary>
        internal static string ParentOfFaultBlockMustBeEnclosingBlock() {
            return ResourceManager.GetString("ParentOfFaultBlockMustBeEnclosingBlock", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized CannotCreateMissingDepExceptionForNull string.
        /// </summary>
        internal static string CannotCreateMissingDepExceptionForNull {
            get {
                return ResourceManager.GetString("CannotCreateMissingDepExceptionForNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized MissingDependencySingular string.
        /// </summary>
        internal static string MissingDependencySingular {
            get {
                return ResourceManager.GetString("MissingDependencySingular", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized MissingDependencyPlural string.
        /// </summary>
        internal static string MissingDependencyPlural {
            get {
                return ResourceManager.GetString("MissingDependencyPlural", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized TypesIncompatible string.
        /// </summary>
        internal static string TypesIncompatible {
            get {
                return ResourceManager.GetString("TypesIncompatible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CouldntCreateCallStackValueSetWithoutKnowingVariable string.
        /// </summary>
        internal static string CouldntCreateCallStackValueSetWithoutKnowingVariable {
            get {
                return ResourceManager.GetString("CouldntCreateCallStackValueSetWithoutKnowingVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CallStackShouldNotBeEmptyDuringOperation string.
        /// </summary>
        internal static string CallStackShouldNotBeEmptyDuringOperation {
            get {
                return ResourceManager.GetString("CallStackShouldNotBeEmptyDuringOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CalculatedCallStacksMuchLargerThanExpected string.
        /// </summary>
        internal static string CalculatedCallStacksMuchLargerThanExpected {
            get {
                return ResourceManager.GetString("CalculatedCallStacksMuchLargerThanExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NeverPushedID string.
        /// </summary>
        internal static string NeverPushedID {
            get {
                return ResourceManager.GetString("NeverPushedID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackToModify string.
        /// </summary>
        internal static string NoCallStackToModify {
            get {
                return ResourceManager.GetString("NoCallStackToModify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenModifyingInterfaces string.
        /// </summary>
        internal static string NoCallStackWhenModifyingInterfaces {
            get {
                return ResourceManager.GetString("NoCallStackWhenModifyingInterfaces", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenFilteringByType string.
        /// </summary>
        internal static string NoCallStackWhenFilteringByType {
            get {
                return ResourceManager.GetString("NoCallStackWhenFilteringByType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized CalculatedCallStackUnexpectedlySmall string.
        /// </summary>
        internal static string CalculatedCallStackUnexpectedlySmall {
            get {
                return ResourceManager.GetString("CalculatedCallStackUnexpectedlySmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenSettingNullability string.
        /// </summary>
        internal static string NoCallStackWhenSettingNullability {
            get {
                return ResourceManager.GetString("NoCallStackWhenSettingNullability", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenSettingKeyPresence string.
        /// </summary>
        internal static string NoCallStackWhenSettingKeyPresence {
            get {
                return ResourceManager.GetString("NoCallStackWhenSettingKeyPresence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenShrinkingKeys string.
        /// </summary>
        internal static string NoCallStackWhenShrinkingKeys {
            get {
                return ResourceManager.GetString("NoCallStackWhenShrinkingKeys", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenAskingAboutKeyPresences string.
        /// </summary>
        internal static string NoCallStackWhenAskingAboutKeyPresences {
            get {
                return ResourceManager.GetString("NoCallStackWhenAskingAboutKeyPresences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenGettingReferences string.
        /// </summary>
        internal static string NoCallStackWhenGettingReferences {
            get {
                return ResourceManager.GetString("NoCallStackWhenGettingReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenSettingReferences string.
        /// </summary>
        internal static string NoCallStackWhenSettingReferences {
            get {
                return ResourceManager.GetString("NoCallStackWhenSettingReferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenAccessingSource string.
        /// </summary>
        internal static string NoCallStackWhenAccessingSource {
            get {
                return ResourceManager.GetString("NoCallStackWhenAccessingSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoCallStackWhenAccessingSourceValueSet string.
        /// </summary>
        internal static string NoCallStackWhenAccessingSourceValueSet {
            get {
                return ResourceManager.GetString("NoCallStackWhenAccessingSourceValueSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized WarnBuilderPopulateMethod1 string.
        /// </summary>
        internal static string WarnBuilderPopulateMethod1 {
            get {
                return ResourceManager.GetString("WarnBuilderPopulateMethod1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized WarnBuilderPopulateMethod2 string.
        /// </summary>
        internal static string WarnBuilderPopulateMethod2 {
            get {
                return ResourceManager.GetString("WarnBuilderPopulateMethod2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized a string.
        /// </summary>
        internal static string a() {
            return ResourceManager.GetString("a", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bk string.
        /// </summary>
        internal static string bk() {
            return ResourceManager.GetString("bk", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized s string.
        /// </summary>
        internal static string s() {
            return ResourceManager.GetString("s", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ApplyBindingParameters_MethodNotFound string.
        /// </summary>
        internal static string ApplyBindingParameters_MethodNotFound() {
            return ResourceManager.GetString("ApplyBindingParameters_MethodNotFound", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnexpectedTokenOperand string.
        /// </summary>
        internal static string UnexpectedTokenOperand() {
            return ResourceManager.GetString("UnexpectedTokenOperand", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnsupportedOpCode string.
        /// </summary>
        internal static string UnsupportedOpCode() {
            return ResourceManager.GetString("UnsupportedOpCode", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ArrayTypeArrayOfMustNotBeNull string.
        /// </summary>
        internal static string ArrayTypeArrayOfMustNotBeNull {
            get {
                return ResourceManager.GetString("ArrayTypeArrayOfMustNotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized ArrayTypeSystemArrayMustNotBeNull string.
        /// </summary>
        internal static string ArrayTypeSystemArrayMustNotBeNull {
            get {
                return ResourceManager.GetString("ArrayTypeSystemArrayMustNotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoPDBForType string.
        /// </summary>
        internal static string NoPDBForType {
            get {
                return ResourceManager.GetString("NoPDBForType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized NoSuchMethod string.
        /// </summary>
        internal static string NoSuchMethod {
            get {
                return ResourceManager.GetString("NoSuchMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized TypeKeyNull string.
        /// </summary>
        internal static string TypeKeyNull() {
            return ResourceManager.GetString("TypeKeyNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized TypeNotFound string.
        /// </summary>
        internal static string TypeNotFound() {
            return ResourceManager.GetString("TypeNotFound", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized MethodNotFound string.
        /// </summary>
        internal static string MethodNotFound() {
            return ResourceManager.GetString("MethodNotFound", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized StepNotExecutable string.
        /// </summary>
        internal static string StepNotExecutable() {
            return ResourceManager.GetString("StepNotExecutable", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized FrameworkNotInstalled string.
        /// </summary>
        internal static string FrameworkNotInstalled() {
            return ResourceManager.GetString("FrameworkNotInstalled", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized MethodNull string.
        /// </summary>
        internal static string MethodNull() {
            return ResourceManager.GetString("MethodNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized MethodNotAnalysable string.
        /// </summary>
        internal static string MethodNotAnalysable() {
            return ResourceManager.GetString("MethodNotAnalysable", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized FilterAssemblyNull string.
        /// </summary>
        internal static string FilterAssemblyNull() {
            return ResourceManager.GetString("FilterAssemblyNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized FilterClassNull string.
        /// </summary>
        internal static string FilterClassNull() {
            return ResourceManager.GetString("FilterClassNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized FilterMethodNull string.
        /// </summary>
        internal static string FilterMethodNull() {
            return ResourceManager.GetString("FilterMethodNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized AssemblyNotLoaded string.
        /// </summary>
        internal static string AssemblyNotLoaded() {
            return ResourceManager.GetString("AssemblyNotLoaded", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized AssemblyNull string.
        /// </summary>
        internal static string AssemblyNull() {
            return ResourceManager.GetString("AssemblyNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized NoDebugInformation string.
        /// </summary>
        internal static string NoDebugInformation() {
            return ResourceManager.GetString("NoDebugInformation", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ClassNull string.
        /// </summary>
        internal static string ClassNull() {
            return ResourceManager.GetString("ClassNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ErrorArgumentsMissing string.
        /// </summary>
        internal static string ErrorArgumentsMissing() {
            return ResourceManager.GetString("ErrorArgumentsMissing", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnknownError string.
        /// </summary>
        internal static string UnknownError() {
            return ResourceManager.GetString("UnknownError", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized WarningArgumentsMissing string.
        /// </summary>
        internal static string WarningArgumentsMissing() {
            return ResourceManager.GetString("WarningArgumentsMissing", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized UnknownWarning string.
        /// </summary>
        internal static string UnknownWarning() {
            return ResourceManager.GetString("UnknownWarning", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized NET35NotInstalled string.
        /// </summary>
        internal static string NET35NotInstalled() {
            return ResourceManager.GetString("NET35NotInstalled", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized NoMinimumVersionForNET10 string.
        /// </summary>
        internal static string NoMinimumVersionForNET10() {
            return ResourceManager.GetString("NoMinimumVersionForNET10", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized DebugAssemblyNull string.
        /// </summary>
        internal static string be() {
            return ResourceManager.GetString("DebugAssemblyNull", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bu string.
        /// </summary>
        internal static string bu() {
            return ResourceManager.GetString("bu", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized U string.
        /// </summary>
        internal static string U() {
            return ResourceManager.GetString("U", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized Z string.
        /// </summary>
        internal static string Z() {
            return ResourceManager.GetString("Z", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aD string.
        /// </summary>
        internal static string aD() {
            return ResourceManager.GetString("aD", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aE string.
        /// </summary>
        internal static string aE() {
            return ResourceManager.GetString("aE", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aP string.
        /// </summary>
        internal static string aP() {
            return ResourceManager.GetString("aP", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized aa string.
        /// </summary>
        internal static string aa() {
            return ResourceManager.GetString("aa", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized bp string.
        /// </summary>
        internal static string bp() {
            return ResourceManager.GetString("bp", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ab string.
        /// </summary>
        internal static string ab() {
            return ResourceManager.GetString("ab", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized MethodDelegateNull string.
        /// </summary>
        internal static string MethodDelegateNull {
            get {
                return ResourceManager.GetString("MethodDelegateNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized ControlStateEmptyLeaveCodeBlock string.
        /// </summary>
        internal static string ControlStateEmptyLeaveCodeBlock {
            get {
                return ResourceManager.GetString("ControlStateEmptyLeaveCodeBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized ControlStateNoCurrentCodeBlock string.
        /// </summary>
        internal static string ControlStateNoCurrentCodeBlock {
            get {
                return ResourceManager.GetString("ControlStateNoCurrentCodeBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up the localized TaskNotInSession string.
        /// </summary>
        internal static string bo() {
            return ResourceManager.GetString("TaskNotInSession", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized af string.
        /// </summary>
        internal static string af() {
            return ResourceManager.GetString("af", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized ao string.
        /// </summary>
        internal static string ao() {
            return ResourceManager.GetString("ao", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized AssemblyCouldNotBeLoaded string.
        /// </summary>
        internal static string ae() {
            return ResourceManager.GetString("AssemblyCouldNotBeLoaded", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized c string.
        /// </summary>
        internal static string c() {
            return ResourceManager.GetString("c", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized MethodCouldNotBeAnalysed string.
        /// </summary>
        internal static string ad() {
            return ResourceManager.GetString("MethodCouldNotBeAnalysed", resourceCulture);
        }
        
        /// <summary>
        ///   Looks up the localized av string.
        /// </summary>
        internal static string av() {
            return ResourceManager.GetString("av", resourceCulture);
        }
    }
}
