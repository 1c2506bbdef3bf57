using System.Windows.Forms;
using System.Diagnostics;

using ZalriLio.ExceptionHunter.UI.Help;
using ZalriLio.Shared.Utils;

internal static class ControlHelp
{
	public static void ShowHelp(Control element, HelpContextID id)
	{
		HelpProvider.SetHelpKeyword(element, (int)id);
	}

	public static void ShowHelp(Control element)
	{
		HelpProvider.SetHelpKeyword(element, -1L);
	}
}


// WebPage.Open in place of Process.Start, which fails for an address under Mono on Linux
internal static class WebLinks
{
	/// <summary> Launch the forum page  </summary>
	static public void OpenForum()
	{
		WebPage.Open("http://www.vendor.example/ExceptionHunter/Forum/v1");
	}

	/// <summary> Launch the purchase page   </summary>
	static public void BuyNow()
	{
		WebPage.Open("http://www.vendor.example/ExceptionHunter/BuyNow");
	}
}
