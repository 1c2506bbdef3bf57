/*
 * Carries the message that was just added to MessageAdded handlers.
 */
using System;
using ZalriLio.Exceptions.Analysis;

internal sealed class MessageEventArgs : EventArgs
{
	public MessageEventArgs(IMessage newMessage)
	{
		this.m_Message = newMessage;
	}

	public IMessage Message
	{
		get
		{
			return this.m_Message;
		}
	}

	private readonly IMessage m_Message;
}
