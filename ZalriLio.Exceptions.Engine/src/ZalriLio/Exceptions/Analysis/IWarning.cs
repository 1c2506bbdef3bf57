/*
 * Declares a message that also reports which engine warning it carries.
 */
namespace ZalriLio.Exceptions.Analysis
{
	public interface IWarning : IMessage
	{
		EngineWarning WarningType {get;}
	}
}
