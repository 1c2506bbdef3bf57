/// <summary>
/// Delegate signature carrying CodeBlockModelDataFlowEventArgs with a sender.
/// </summary>
internal delegate void NodeEventHandler (object o, CodeBlockModelDataFlowEventArgs e);
