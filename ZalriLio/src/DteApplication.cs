/*
 * The parts of a running Visual Studio (its automation object and its windows) that the program
 * drives to open a source line in a copy that is already running. Running copies are found in the
 * Windows running-object table only; elsewhere none is found and a new copy is started instead.
 */
internal interface DteApplication
{
	ZalriLio.ExceptionHunter.UI.Window MainWindow { get; }

	ZalriLio.ExceptionHunter.UI.Window OpenFile(string viewKind, string fileName);

	void ExecuteCommand(string commandName, string commandArgs);
}

namespace ZalriLio.ExceptionHunter.UI
{
	internal interface Window
	{
		string Caption { get; }

		bool Visible { get; set; }

		void Activate();

		int HWnd { get; }
	}
}
