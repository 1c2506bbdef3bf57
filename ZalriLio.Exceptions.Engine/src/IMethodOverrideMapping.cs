/// <summary>
/// Pairs an interface method with the concrete method mapped to it.
/// </summary>
internal interface IMethodOverrideMapping {
    IMethodReference InterfaceMethod { get; }
    IMethodReference ConcreteMethod { get; }
}
