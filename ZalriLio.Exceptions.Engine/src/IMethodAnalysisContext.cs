/*
 * Per-method analysis context that control states report to: following sequence numbers, custom
 * sequences, returns, throws and upcoming calls. It exposes the method and its signature, the type
 * and method providers, and the options. It also holds the current code point and sequence number
 * and the active data and control states, and receives messages.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;

internal interface IMethodAnalysisContext : IMessageReceiver {
    void SetFollowingSequenceNumbers (IControlState controlState, IEnumerable<int> followingSequenceNumbers);
    
    void AddCustomSequence (IControlState controlState, int sequenceNumber, IControlState customControlState, IDataFlowState customDataState);
    
    void CanReturn (IControlState controlState);
    
    void CanThrowException (IControlState controlState);
    
    void WillCallMethods (IControlState controlState, IEnumerable<IMethodSignature> signature);
    
    ITypeSystem TypeProvider { get; }
    
    IMethodProvider MethodProvider { get; }
    
    int CurrentSequenceNumber { get; }
    
    void SetActiveDataState (IDataFlowState state);
    
    IDataFlowState DataStateBefore { get; }
    
    ExceptionFlowState ActiveControlState { get; }
    
    IEnumerable<IVariable> ReferenceParameters { get; }
    
    IMethodReference Method { get; }
    
    IMethodSignature MethodSignature { get; }
    
    IOptions Options { get; }
    
    ICodePoint CurrentCodePoint { get; }
    
    void RecheckSequenceNumber (int sequenceNumber);
}
