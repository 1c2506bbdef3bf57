/*
 * Lists message severity levels; Unknown, the first member, is the enum's default value.
 */
namespace ZalriLio.Exceptions.Analysis
{
	public enum Severity
	{
		Unknown,
		Information,
		Warning,
		Error,
		UnknownMethod
	};
}
