/// <summary>
/// A method body's code sequence, plus whether an implementation exists.
/// </summary>
internal interface IMethodImplementation {
    ICodeSequence Sequence { get; }
    
    bool HasImplementation { get; }
}
