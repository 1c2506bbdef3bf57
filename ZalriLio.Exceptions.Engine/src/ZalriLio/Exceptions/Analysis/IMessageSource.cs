/*
 * Declares a producer, given a message target, that renders engine warning and error codes as
 * text.
 */
namespace ZalriLio.Exceptions.Analysis
{
	public interface IMessageSource
	{
		void SetMessageDelegate( IMessageTarget messageTarget );
		string DescriptionForWarning( EngineWarning warning, params object[] information );
		string DescriptionForError( EngineError warning, params object[] information );
	}
}
