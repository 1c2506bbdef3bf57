namespace ZalriLio.ExceptionHunter.UI.Locator
{
	/// <summary>
	/// A referenced assembly that could not be found: its name parts, whether the user located it
	/// (and where), and whether the user chose not to be asked about it again.
	/// </summary>
	internal interface IMissingAssembly
	{
		string FullName { get; }

		bool Ignore { get; set; }

		bool Resolved { get; set; }

		string Location { get; set; }

		string Name { get; }

		string Version { get; }

		string Culture { get; }

		string PublicKeyToken { get; }
	}
}
