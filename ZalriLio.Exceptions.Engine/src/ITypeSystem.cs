/*
 * Extends ITypeProvider with subclass and method-implementation queries, each returning a
 * sequence.
 */
using System.Collections.Generic;

internal interface ITypeSystem : ITypeProvider {
    IEnumerable<IType> SubclassesOf (IType type);

    IEnumerable<IMethodReference> ImplementationsOf (IMethodReference method);
}
