/// <summary>
/// Represents any sort of managed exception handler
/// </summary>
internal interface IExceptionBlock : ICodeBlock {
    /// <summary>
    /// Represents the filter block for this catch block, if there is one
    /// </summary>
    ICodeBlock FilterBlock { get; }
    
    /// <summary>
    /// Represents the type of exception that this catch block will catch.
    /// </summary>
    IType ExceptionType { get; }
}
