/*
 * Base for engine messages that holds a description, detail objects, a source object and an
 * optional timestamp in read-only fields, leaving Severity to subclasses. The three-argument
 * constructor chains to the four-argument one with DateTime.Now.
 */
using ZalriLio.Exceptions.Analysis;
using System;

internal abstract class MessageBase : ZalriLio.Exceptions.Analysis.IMessage
{
	private readonly string description;

	/// <summary>
	/// The array is returned exactly as stored, not copied, so holders of the message share its
	/// contents.
	/// </summary>
	private readonly object[] messageInformation;

	private readonly object messageSource;

	private readonly DateTime? timeStamp;

	public abstract Severity Severity
	{
		get;
	}

	public string Description
	{
		get
		{
			return this.description;
		}
	}

	public object[] MessageInformation
	{
		get
		{
			return this.messageInformation;
		}
	}

	public object MessageSource
	{
		get
		{
			return this.messageSource;
		}
	}

	public System.DateTime? TimeStamp
	{
		get
		{
			return this.timeStamp;
		}
	}

	internal MessageBase(string description, object[] messageInformation, object messageSource) : this(description, messageInformation, messageSource, new System.DateTime?(System.DateTime.Now))
	{
	}

	internal MessageBase(string description, object[] messageInformation, object messageSource, System.DateTime? timeStamp)
	{
		this.description = description;
		this.messageInformation = messageInformation;
		this.messageSource = messageSource;
		this.timeStamp = timeStamp;
	}
}
