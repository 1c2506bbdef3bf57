/// <summary>
/// Maps an assembly full name to another assembly name string.
/// </summary>
internal interface IAssemblyNameMapper {
    string AssemblyForAssembly (string fullName);
}
