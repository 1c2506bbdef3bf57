/// <summary>
/// Generic Clone contract; ICodeSequence and IValueSet each use it with their own type.
/// </summary>
internal interface ICopyable<T> {
    T Clone ();
}
