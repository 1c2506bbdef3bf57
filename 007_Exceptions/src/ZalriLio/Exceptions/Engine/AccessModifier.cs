namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// The access modifier, for a property, method, class, assembly etc.
	/// </summary>
	public enum AccessModifier
	{
		Unknown,

		NestedPrivate,
		NotPublic = NestedPrivate,

		NestedAssembly,
		Assembly = NestedAssembly,

		NestedFamANDAssem,
		FamilyANDAssembly = NestedFamANDAssem,

		NestedFamORAssem,
		FamilyORAssembly = NestedFamORAssem,

		NestedFamily,
		Family = NestedFamily,

		NestedPublic = 7,
		Public = 6
	}
}
