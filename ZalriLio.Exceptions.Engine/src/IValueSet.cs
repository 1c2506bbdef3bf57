/*
 * Set of possible values for a variable, tracking possible types, interfaces, source, references
 * and key presence. It can be cloned, merged through CombineWith, and narrowed to or away from a
 * type. Store, Load, Peek and Empty let it act as a storage cell.
 */
using System.Collections.Generic;

internal interface IValueSet : ICopyable<IValueSet> {
    bool CombineWith (IValueSet valueSet, ITypeProvider typeProvider);
    
    void Store (IValueSet valueSet);
    
    void Empty ();
    
    IValueSet Load ();
    
    IValueSet Peek ();
    
    IType BaseType { get; set; }
    
    IEnumerable<IType> Interfaces { get; set; }
    
    void AddInterfacesFrom (IType type);
    
    IEnumerable<IType> GetPossibleTypes (ITypeProvider typeProvider);
    
    IValueSet PossibleValuesOfType (IType type, ITypeProvider provider, bool exclude);
    
    void ExcludeType (IType type, ITypeProvider provider);
    
    bool MightBeSubclass { get; }
    
    bool FiniteTypes { get; set; }
    
    IVariable Source { get; set; }
    
    IValueSet SourceValueSet { get; set; }
    
    IEnumerable<IVariable> References { get; set; }
    
    void ShrinkKeys ();
    
    void ClearKeys ();
    
    void SetKeyPresence (object key, Presence isPresent);
    
    bool ValuesEqualTo (IValueSet compareTo);
}
