/*
 * Delegate signature taking a sender object and the IAssembly, used by
 * ITypeResolver.AssemblyLoaded.
 */
using ZalriLio.Exceptions.Engine;

internal delegate void AssemblyLoadedHandler (object o, IAssembly loadedAssembly);
