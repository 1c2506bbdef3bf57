namespace ZalriLio.ExceptionHunter.Logic
{
	/// <summary>
	/// Interface to allow the factory pattern in object instantiation. Used to allow IPEs to be created without integrating more heavily with the higher level Session class.
	/// </summary>
	public interface IPortableExecutableFactory
	{
		/// <summary>
		/// Returns a PE with the given filename.
		/// </summary>
		/// <param name="fullPathname">Filename, can be name or name + path.</param> 
		IPortableExecutable GetPE(string fullPathname);
	}
}
