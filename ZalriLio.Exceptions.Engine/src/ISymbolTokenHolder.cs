/// <summary>
/// Exposes a nullable uint symbol token.
/// </summary>
internal interface ISymbolTokenHolder {
    uint? SymbolToken { get; }
}
