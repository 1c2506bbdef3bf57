/*
 * Reports an engine warning whose severity is fixed at Warning and which carries an EngineWarning
 * kind. The two constructors differ only in whether a timestamp is passed to MessageBase.
 */
using System;
using ZalriLio.Exceptions.Analysis;

internal sealed class EngineWarningMessage : MessageBase, IWarning
{
    private readonly EngineWarning warningType;

    public EngineWarningMessage(string description, object[] messageInformation, object messageSource, EngineWarning warningType) : base(description, messageInformation, messageSource) {
        this.warningType = warningType;
    }

    public EngineWarningMessage(string description, object[] messageInformation, object messageSource, DateTime? timeStamp, EngineWarning warningType) : base(description, messageInformation, messageSource, timeStamp) {
        this.warningType = warningType;
    }

    public override Severity Severity
    {
        get { return Severity.Warning; }
    }

    public EngineWarning WarningType
    {
        get { return warningType; }
    }
}
