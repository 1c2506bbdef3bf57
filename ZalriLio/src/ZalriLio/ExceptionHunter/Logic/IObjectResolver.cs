namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Maps the engine's objects to the session's model objects. The engine-specific implementation,
	/// <see cref="DotNetObjectResolver"/>, holds the lookups.
	/// </summary>
	public interface IObjectResolver
	{
	}
}
