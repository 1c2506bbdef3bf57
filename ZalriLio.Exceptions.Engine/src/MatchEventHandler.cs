/// <summary>
/// Delegate signature carrying CodeBlockModelControlFlowEventArgs with a sender.
/// </summary>
internal delegate void MatchEventHandler (object o, CodeBlockModelControlFlowEventArgs e);
