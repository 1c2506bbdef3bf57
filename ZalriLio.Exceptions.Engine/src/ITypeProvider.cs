/*
 * Type-hierarchy queries for a common supertype, derivation checks and all subclasses, plus a
 * TypesChanged event.
 */
using System;
using System.Collections.Generic;

internal interface ITypeProvider {
    IType CommonSuperTypeForTypes (IType type1, IType type2);
    bool DerivesFrom (IType baseType, IType subType);
    ICollection<IType> GetAllSubclassesOfType (IType type);
    
    event EventHandler TypesChanged;
}
