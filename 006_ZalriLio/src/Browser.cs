using System;
using System.Diagnostics;

/// <summary>
/// Opens a web address or file in the user's browser. Process.Start with an address works on Windows
/// only; elsewhere (Mono on Linux) the desktop's opener, xdg-open, is asked to open it.
/// </summary>
internal static class Browser
{
	public static void Open(string address)
	{
		if (Environment.OSVersion.Platform == PlatformID.Win32NT)
		{
			Process.Start(address);
			return;
		}
		ProcessStartInfo start = new ProcessStartInfo("xdg-open", "\"" + address + "\"");
		start.UseShellExecute = false;
		Process.Start(start);
	}
}
