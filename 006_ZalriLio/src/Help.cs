using System.Windows.Forms;
using System.Diagnostics;

using ZalriLio.ExceptionHunter.UI.Help;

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


internal static class WebLinks
{
	/// <summary> Launch the forum page  </summary>
	static public void OpenForum()
	{
		Browser.Open("http://www.vendor.example/ExceptionHunter/Forum/v1");
	}

	/// <summary> Launch the purchase page   </summary>
	static public void BuyNow()
	{
		Browser.Open("http://www.vendor.example/ExceptionHunter/BuyNow");
	}
}
