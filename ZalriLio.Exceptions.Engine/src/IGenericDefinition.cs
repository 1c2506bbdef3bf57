/*
 * Generic type that can also instantiate itself from a type-binding dictionary.
 */
using System.Collections.Generic;

internal interface IGenericDefinition<T> : IGenericType<T> {
    T InstanceByBindingTypes (IDictionary<IType, IType> bindings);
}
