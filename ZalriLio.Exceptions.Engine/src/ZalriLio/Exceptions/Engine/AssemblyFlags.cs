namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// Flags that are true or false about the assembly.
	/// </summary>
	[System.Flags]
	public enum AssemblyFlags
	{
		NotLoaded = 0,
		Loaded = 1,
		Framework = 2,
		GAC = 4
	}
}
