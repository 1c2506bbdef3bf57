// Stand-in for ZalriLio.Shared (not served by any package registry here): the Utils namespace.
using System;
using System.Diagnostics;

namespace ZalriLio.Shared.Utils
{
	/// <summary>Opens a web address in the user's browser.</summary>
	public static class WebPage
	{
		public static void Open(string address)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				Process.Start(address);
				return;
			}
			// Process.Start with an address fails under Mono on Linux: the desktop's opener is asked instead
			ProcessStartInfo start = new ProcessStartInfo("xdg-open", "\"" + address + "\"");
			start.UseShellExecute = false;
			Process.Start(start);
		}
	}
}
