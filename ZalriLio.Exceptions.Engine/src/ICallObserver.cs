/// <summary>
/// Receives a method about to be analysed and each caller-to-callee pair.
/// </summary>
internal interface ICallObserver {
    void WillAnalyse (IMethodSignature method);
    
    void Call (IMethodSignature callFrom, IMethodSignature callTo);
}
