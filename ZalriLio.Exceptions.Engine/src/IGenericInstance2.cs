/*
 * Generic instance exposing its type parameters, its generic definition and its binding map.
 */
using System.Collections.Generic;

internal interface IGenericInstance2<T> : IDerivedFrom<T> {
    IEnumerable<IType> TypeParameters { get; }
    
    IGenericType<T> Generic { get; }
    
    IDictionary<IType, IType> Bindings { get; }
}
