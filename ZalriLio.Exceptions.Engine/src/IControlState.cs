/*
 * Control-flow state for a point in method analysis: which sequence numbers follow, which code
 * blocks are open, how exceptions reach handlers, and how calls and returns are recorded. It also
 * receives warnings and errors.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Analysis;
using ZalriLio.Exceptions.Engine;

internal interface IControlState : IMessageReceiver {
    void AddFollowingSequenceNumbers (IEnumerable<int> followingSequenceNumbers);

    void AddCustomSequence (int sequenceNumber, IControlState customControlState, IDataFlowState customDataState);
    
    void ReturnValue (IValueSet returnValue, IDataFlowState dataState);
    
    IControlState CreateFollowingState ();
    
    void EnterCodeBlock (ICodeBlock block);
    
    ICodeBlock CurrentCodeBlock { get; }
    ICodeBlock[] ActiveCodeBlocks { get; }
    
    /// <summary>
    /// Two forms exist: one leaves the innermost block and returns it, and the other leaves a given
    /// block.
    /// </summary>
    ICodeBlock LeaveCodeBlock (IDataFlowState stateAfterLeaving);
    void LeaveCodeBlock (ICodeBlock block, IDataFlowState stateAfterLeaving);
    
    /// <summary>
    /// Returns handler blocks paired with values; the out parameters report whether exception
    /// values may go unhandled and which ones.
    /// </summary>
    IEnumerable<BlockValuePair> CodeBlocksForException (IValueSet exceptionValue, out bool mightBeUnhandled, out IValueSet unhandledValues);
    
    IControlState BranchToActiveExceptionBlock (ICodeBlock catchBlock, IDataFlowState dataState, IValueSet exception);
    
    void ThrowExceptions (IEnumerable<ExceptionValue> exceptions, bool unhandled);
    void ThrowException (ExceptionValue exception, bool unhandled);
    
    void CallMethod (IMethodReference method, IValueSet instance, IEnumerable<IValueSet> parameters, IDataFlowState dataState, IVariable returnVariable, bool isVirtual);
    
    IOptions Options { get; }
}
