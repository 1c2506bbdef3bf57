/// <summary>
/// One code position, identified by a sequence number, that models its own data and control flow.
/// </summary>
internal interface ICodePoint {
    int SequenceNumber { get; }
    
    void ModelControlFlow (IControlState controlState, IDataFlowState stateAfterDataFlow);
    
    void ModelDataFlow (IDataFlowState dataState);
}
