/*
 * Type description with a base type, fields, interfaces, methods, implicit override mappings, a
 * numeric identifier and an owner object. It also has an Equals overload typed for IType.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Code.Interfaces;

internal interface IType : IDescribedObject {
    bool Equals (IType type);
    
    IType BaseType { get; }
    
    IEnumerable<IVariable> Fields { get; }
    
    IEnumerable<IType> Interfaces { get; }
    
    IEnumerable<IMethodReference> Methods { get; }

    IEnumerable<IMethodOverrideMapping> ImplicitOverrides { get; }
    
    uint TypeIdentifier { get; }
    
    object Owner { get; }
}
