namespace ZalriLio.ExceptionHunter.UI.Help
{
	/// <summary>
	/// The topics of the program's help that windows open directly.
	/// </summary>
	internal enum HelpContextID
	{
		Contents = -1,
		Licensing = 100
	}
}
