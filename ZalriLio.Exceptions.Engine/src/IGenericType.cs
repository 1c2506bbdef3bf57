/*
 * Generic with a parameter count that can be instantiated from a list of types.
 */
using System.Collections.Generic;

internal interface IGenericType<T> {
    int NumberOfTypeParameters { get; }
    
    T InstanceWithTypeParameters (IEnumerable<IType> parameters);
}
