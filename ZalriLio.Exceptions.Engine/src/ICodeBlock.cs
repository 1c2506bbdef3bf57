/*
 * A code region with entry and final sequence numbers that models data flow on entry and exit and
 * control flow on exit. It records the sequence points that leave it, can reset its control
 * states, and links to its owner and its finally, fault and catch blocks.
 */
using System.Collections.Generic;

internal interface ICodeBlock {
    int EntrySequenceNumber { get; }
    int FinalSequenceNumber { get; }
    
    void ModelDataFlowOnEntry (IDataFlowState controlState);
    void ModelDataFlowOnExit (IDataFlowState controlState);
    
    IControlState GetControlStateAfterExit (object key);
    
    void ModelControlFlowOnExit (IControlState controlState, IDataFlowState stateAfterDataFlow);
    
    void AddLeavingSequencePoint (int sequencePoint);
    
    IEnumerable<int> LeavingSequencePoints { get; }
    
    void ResetControlStates ();
    
    ICodeBlock Owner { get; }
    
    ICodeBlock FinallyBlock { get; }
    ICodeBlock FaultBlock { get; }
    
    IEnumerable<IExceptionBlock> CatchBlocks { get; }
}
