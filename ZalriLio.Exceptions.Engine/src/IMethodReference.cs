/*
 * Method reference with a declaring type, name, return type, parameters and overridden methods,
 * plus an Equals overload typed for method references.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Code.Interfaces;

internal interface IMethodReference : IDescribedObject {
    IType MemberOf { get; }
    
    string MethodName { get; }
    
    IType ReturnType { get; }
    
    IEnumerable<IVariable> Parameters { get; }
    
    bool Equals (IMethodReference method);
    
    IEnumerable<IMethodReference> Overrides { get; }
}
