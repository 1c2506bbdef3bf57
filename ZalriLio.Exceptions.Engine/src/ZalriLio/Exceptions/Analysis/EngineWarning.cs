/*
 * Warning codes passed to IMessageReceiver.AddWarning, along with optional information objects.
 */
namespace ZalriLio.Exceptions.Analysis {
    public enum EngineWarning {
        FilterAfterFunctionCall,
        UnboundReference,
        NoMethodImplementationLoaded,
        NoMethodImplementationLoadedGeneric,
        UnknownTargetForInitObj,
    }
}
