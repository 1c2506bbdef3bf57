/*
 * Error codes carried by IError and passed to IMessageReceiver.AddError.
 */
namespace ZalriLio.Exceptions.Analysis {
    public enum EngineError {
        UnexpectedException,
        CouldNotAnalyseMethod,
    }
}
