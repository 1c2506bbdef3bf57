/*
 * A message whose Severity is always Error and which also carries the EngineError code. The
 * shorter constructor lets MessageBase stamp the current local time; the other passes an explicit,
 * possibly null, timestamp.
 */
using ZalriLio.Exceptions.Analysis;
using System;

internal sealed class ErrorMessage : MessageBase, ZalriLio.Exceptions.Analysis.IError, ZalriLio.Exceptions.Analysis.IMessage
{
	private readonly EngineError errorType;

	public override Severity Severity
	{
		get
		{
			return Severity.Error;
		}
	}

	public EngineError ErrorType
	{
		get
		{
			return this.errorType;
		}
	}

	public ErrorMessage(string description, object[] messageInformation, object messageSource, EngineError errorType) : base(description, messageInformation, messageSource)
	{
		this.errorType = errorType;
	}

	public ErrorMessage(string description, object[] messageInformation, object messageSource, System.DateTime? timeStamp, EngineError errorType) : base(description, messageInformation, messageSource, timeStamp)
	{
		this.errorType = errorType;
	}
}
