namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Describes an item of code, such as a class, or a method.
	/// </summary>
	public interface IModifiers
	{
		AccessModifier Access { get; }
	}
}
