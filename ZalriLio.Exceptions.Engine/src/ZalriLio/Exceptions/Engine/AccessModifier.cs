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
		Public = 6,

		// The C# names the GUI uses for the same modifiers.
		NotSpecified = Unknown,
		Private = NotPublic,
		Internal = Assembly,
		ProtectedAndInternal = FamilyANDAssembly,
		ProtectedOrInternal = FamilyORAssembly,
		Protected = Family
	}
}
