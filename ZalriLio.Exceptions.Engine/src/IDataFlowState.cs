/*
 * Maps variables to value sets during data-flow modelling and receives messages. A state can
 * create a following state, reset volatile variables, and merge with another state, and MergeWith
 * returns a bool.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Analysis;

internal interface IDataFlowState : IMessageReceiver {
    void Store (IVariable variable, IValueSet valueSet);
    IValueSet Load (IVariable variable);
    
    void Empty (IVariable variable);
    
    IValueSet ValueForVariable (IVariable @var);
    
    ITypeProvider TypeProvider { get; }
    
    void ResetVolatileVariables ();
    
    IType ReturnType { get; }
    
    IDictionary<string, object> IntermediateState { get; }
    
    IDataFlowState CreateFollowingState ();
    
    bool MergeWith (IDataFlowState state, ITypeProvider typeProvider);
}
