/*
 * Declares a source position from debug data: file, language, line and character.
 */
namespace ZalriLio.Exceptions.Engine
{
	public interface IDebugLocation
	{
		string Filename { get; }
		Language Language { get; }
		int LineNumber { get; }
		int CharacterNumber { get; }
		IDebugLocation FinalLocation { get; }
	}
}
