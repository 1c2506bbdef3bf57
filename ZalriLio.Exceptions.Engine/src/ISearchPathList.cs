/// <summary>
/// Mutable list of search paths that can be added to, removed from or cleared.
/// </summary>
internal interface ISearchPathList {
    void AddSearchPath (string path);

    void RemoveSearchPath (string path);

    void Clear ();
}
