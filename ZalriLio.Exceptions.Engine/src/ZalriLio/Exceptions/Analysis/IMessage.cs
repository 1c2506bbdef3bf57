/*
 * Analysis message with a severity, description, information objects, a source object and an
 * optional timestamp.
 */
using System;

namespace ZalriLio.Exceptions.Analysis {
    public interface IMessage {
        Severity Severity { get; }
        
        string Description { get; }
        
        object[] MessageInformation { get; }
        
        object MessageSource { get; }
        
        DateTime? TimeStamp { get; }
    }
}
