namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// If this method is added to the session, it will be asked about methods
	/// before they are processed.
	/// </summary>
	public interface IMethodFilter
	{
		MethodFilterResult FilterMethod( IClassMethod method );
	}
}
