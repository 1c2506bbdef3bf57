/*
 * Type that also exposes its full type name and its assembly's full name.
 */
using ZalriLio.Exceptions.Code.Interfaces;

internal interface ILoadedType : IType, IDescribedObject {
    string FullTypeName { get; }
    
    string FullAssemblyName { get; }
}
