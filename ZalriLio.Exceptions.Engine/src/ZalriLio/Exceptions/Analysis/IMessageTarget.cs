/*
 * Declares a receiver to which engine messages are handed one at a time.
 */
namespace ZalriLio.Exceptions.Analysis
{
	public interface IMessageTarget
	{
		void AddMessage( IMessage message );
	}
}
