/*
 * Method reference that also exposes a ProxyType.
 */
using ZalriLio.Exceptions.Code.Interfaces;

internal interface IProxyMethod : IMethodReference, IDescribedObject {
    IType ProxyType { get; }
}
