namespace ZalriLio.Exceptions.Engine
{
	/// <summary>
	/// The programming language that was used to create this class.
	/// </summary>
	public enum Language
	{
		Unknown,
		CSharp,
		C,
		VisualBasic,
		CPlusPlus,
		ManagedCPlusPlus,
		Java,
		Cobol,
		Pascal,
		ILAssembly,
		JavaScript
	}
}
