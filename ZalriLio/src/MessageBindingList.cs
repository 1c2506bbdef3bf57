/*
 * The analysis message list. a(true) holds back change notifications while a batch of changes is
 * made; a(false) turns them back on and reports one reset for the whole batch.
 */
using System.ComponentModel;
using ZalriLio.Exceptions.Analysis;

internal sealed class MessageBindingList : BindingList<IMessage>
{
	internal void a(bool suspend)
	{
		if (suspend)
		{
			this.RaiseListChangedEvents = false;
		}
		else
		{
			this.RaiseListChangedEvents = true;
			this.ResetBindings();
		}
	}
}
