/// <summary>
/// Exposes the T that an object derives from; IGenericInstance2 extends it.
/// </summary>
internal interface IDerivedFrom<T> {
    T DerivesFrom { get; }
}
