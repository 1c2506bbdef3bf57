/// <summary>
/// Typed storage slot that creates value sets, supplies a default value and can be rebound to
/// another type.
/// </summary>
internal interface IVariable {
    IType BaseType { get; }
    
    IVariable NewVariableByBindingType (IType bindTo);
    
    IValueSet CreateValue ();
    
    bool StoreInClone { get; }
    
    IValueSet LoadDefaultValue (ITypeProvider typeProvider);
    
    bool IsVolatile { get; }
}
