namespace ZalriLio.Exceptions.Code.Interfaces
{
	/// <summary>
	/// Describes an item of code, such as a type or method.
	/// </summary>
	public interface IDescribedObject
	{
		string Name { get; }
	}
}
