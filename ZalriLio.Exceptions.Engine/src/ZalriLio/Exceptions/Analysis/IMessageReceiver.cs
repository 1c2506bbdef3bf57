/*
 * Sink for engine warnings and errors, each passed with variable information arguments.
 */
namespace ZalriLio.Exceptions.Analysis {
    public interface IMessageReceiver {
        void AddWarning (EngineWarning warning, params object[] information);
        
        void AddError (EngineError error, params object[] information);
    }
}
