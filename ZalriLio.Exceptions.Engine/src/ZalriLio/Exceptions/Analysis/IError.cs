/*
 * Message that adds an EngineError code naming the kind of error.
 */
namespace ZalriLio.Exceptions.Analysis {
    public interface IError : IMessage {
        EngineError ErrorType { get; }
    }
}
