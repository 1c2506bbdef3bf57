/*
 * Resolves types by name, optionally within a named assembly, interns types, finds methods by
 * signature, and maps assemblies to PDB files and to other assembly names. It raises
 * AssemblyLoaded, typed by AssemblyLoadedHandler, and exposes the options and the core assembly
 * name.
 */
using ZalriLio.Exceptions.Engine;

internal interface ITypeResolver {
    IType TypeWithName (string fullName);
    
    IType GenericIListType { get; }
    
    string AssemblyForAssembly (string assembly);
    
    IType TypeWithName (string fullName, string assemblyName);
    
    IType Intern (IType type);
    
    IMethodReference MethodWithSignatureInType (IType type, MethodSignature signature);
    
    bool RequiresAssembly (string assemblyName);
    
    string CoreAssembly { get; }
    string PdbFilenameForAssemblyName (string assemblyName);
    
    IType ValueType (TypeCategory category);
    
    IOptions Options { get; }
    
    event AssemblyLoadedHandler AssemblyLoaded;
}
