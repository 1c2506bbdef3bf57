/*
 * Type that returns a type, or a bound method, for a dictionary mapping IType keys to IType
 * bindings.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Code.Interfaces;

internal interface IBindableType : IType, IDescribedObject {
    IType TypeByBindingParameters (IDictionary<IType, IType> bindings);
    
    IMethodReference MethodByBindingParameters (IMethodReference method, IDictionary<IType, IType> bindings);
}
