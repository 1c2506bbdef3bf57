/*
 * Keeps the analysis message list and queues every change to it onto the thread that owns the
 * hidden host control. AddMessage and QueuePrune may be called from any thread, but they only post
 * work with BeginInvoke, so the list itself is only changed on that thread. OnListChanged turns
 * each list change into notifications: Changed every time, NonEmpty on each empty-to-non-empty
 * transition, and then MessageAdded or ListReset depending on the change type. Handler
 * registration is synchronized on the instance, so subscribers may attach from other threads.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ZalriLio.Exceptions.Analysis;

internal sealed class AnalysisMessageTarget : Component, IMessageTarget
{
	public AnalysisMessageTarget()
	{
		HostControl host = new HostControl();
		host.a();
		this.m_Host = host;
		// Subscribing here sends every change of the list through OnListChanged, including changes
		// callers make through the list that GetMessages returns.
		this.m_Messages.ListChanged += new ListChangedEventHandler(this.OnListChanged);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.m_Host.Dispose();
			this.m_Messages.ListChanged -= new ListChangedEventHandler(this.OnListChanged);
		}
		base.Dispose(disposing);
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddChangedHandler(EventHandler value)
	{
		this.m_Changed += value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveChangedHandler(EventHandler value)
	{
		this.m_Changed -= value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddMessageAddedHandler(EventHandler<MessageEventArgs> value)
	{
		this.m_MessageAdded += value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveMessageAddedHandler(EventHandler<MessageEventArgs> value)
	{
		this.m_MessageAdded -= value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddListResetHandler(EventHandler value)
	{
		this.m_ListReset += value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveListResetHandler(EventHandler value)
	{
		this.m_ListReset -= value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddNonEmptyHandler(EventHandler value)
	{
		this.m_NonEmpty += value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveNonEmptyHandler(EventHandler value)
	{
		this.m_NonEmpty -= value;
	}

	public IBindingList GetMessages()
	{
		return this.m_Messages;
	}

	public void AddMessage(IMessage message)
	{
		// This only queues the add, so the message is not yet in the list when the method returns,
		// and the events fire later on the host's thread.
		this.m_Host.BeginInvoke(new AddMessageCallback(this.DoAddMessage), new object[] { message });
	}

	void DoAddMessage(IMessage message)
	{
		this.m_Messages.Add(message);
	}

	void OnListChanged(object sender, ListChangedEventArgs e)
	{
		// m_WasEmpty starts true, so the first add raises NonEmpty, and a drop back to zero
		// re-arms it; for example, add, Clear, add raises NonEmpty twice.
		if (this.m_WasEmpty && this.m_Messages.Count > 0)
		{
			EventHandler nonEmpty = this.m_NonEmpty;
			if (nonEmpty != null)
			{
				nonEmpty(this, EventArgs.Empty);
			}
			this.m_WasEmpty = false;
		}
		if (this.m_Messages.Count == 0)
		{
			this.m_WasEmpty = true;
		}
		EventHandler changed = this.m_Changed;
		if (changed != null)
		{
			changed(this, EventArgs.Empty);
		}
		// Any change other than an add, such as Clear or a removal during Prune, is reported only
		// as ListReset; other change types raise no extra event.
		switch (e.ListChangedType)
		{
			case ListChangedType.Reset:
			case ListChangedType.ItemDeleted:
			case ListChangedType.ItemMoved:
			case ListChangedType.ItemChanged:
				EventHandler listReset = this.m_ListReset;
				if (listReset != null)
				{
					listReset(this, EventArgs.Empty);
				}
				break;
			case ListChangedType.ItemAdded:
				EventHandler<MessageEventArgs> messageAdded = this.m_MessageAdded;
				if (messageAdded != null)
				{
					messageAdded(this, new MessageEventArgs(this.m_Messages[e.NewIndex]));
				}
				break;
		}
	}

	public void QueuePrune(int maxMessages, TimeSpan maxAge)
	{
		this.m_Host.BeginInvoke(new PruneCallback(this.Prune), new object[] { maxMessages, maxAge });
	}

	void Prune(int maxMessages, TimeSpan maxAge)
	{
		// The matching call with false sits in finally, so it runs even if a removal throws.
		this.m_Messages.a(true);
		try
		{
			// A negative maxMessages skips count pruning. The loop removes non-errors from the
			// front of the list until the count fits, and it steps back after each removal so the
			// shifted item at that index is checked. Errors are never removed, so the count can
			// stay above the limit. For example, with a limit of 2 and Info, Error, Warning,
			// Error, the Info and Warning messages are removed.
			if (maxMessages >= 0)
			{
				int index = 0;
				while ((this.m_Messages.Count > maxMessages) && (index < this.m_Messages.Count))
				{
					if (this.m_Messages[index].Severity < Severity.Error)
					{
						this.m_Messages.RemoveAt(index);
						index--;
					}
					index++;
				}
			}
			// TimeSpan.MaxValue or MinValue turns off age pruning; messages without a timestamp
			// are never removed by age.
			if ((maxAge != TimeSpan.MaxValue) && (maxAge != TimeSpan.MinValue))
			{
				DateTime now = DateTime.Now;
				int num3 = 0;
				while (num3 < this.m_Messages.Count)
				{
					if (this.m_Messages[num3].Severity < Severity.Error)
					{
						if (this.m_Messages[num3].TimeStamp != null)
						{
							TimeSpan span = now - this.m_Messages[num3].TimeStamp.Value;
							if (span > maxAge)
							{
								this.m_Messages.RemoveAt(num3);
								num3--;
							}
						}
					}
					num3++;
				}
			}
		}
		finally
		{
			this.m_Messages.a(false);
		}
	}

	private delegate void AddMessageCallback(IMessage message);

	private delegate void PruneCallback(int maxMessages, TimeSpan maxAge);

	private readonly Control m_Host;

	private readonly MessageBindingList m_Messages = new MessageBindingList();

	private bool m_WasEmpty = true;

	private EventHandler m_Changed;

	private EventHandler<MessageEventArgs> m_MessageAdded;

	private EventHandler m_NonEmpty;

	private EventHandler m_ListReset;
}
