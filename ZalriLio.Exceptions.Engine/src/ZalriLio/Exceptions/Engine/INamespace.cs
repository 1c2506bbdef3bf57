/*
 * Declares a namespace by name together with the assembly holding it.
 */
namespace ZalriLio.Exceptions.Engine
{
	public interface INamespace
	{
		string NamespaceName { get; }
		IAssembly Assembly { get; }
	}
}
