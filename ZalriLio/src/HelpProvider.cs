using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ZalriLio.ExceptionHunter.UI.Help;
using ZalriLio.Shared.Utils;

/// <summary>
/// Opens the program's help (HTML pages in the Help folder beside the program) at a topic.
/// </summary>
internal static class HelpProvider
{
	private static readonly Dictionary<long, string> s_Topics = CreateTopics();

	private static Dictionary<long, string> CreateTopics()
	{
		Dictionary<long, string> topics = new Dictionary<long, string>();
		topics[(long)HelpContextID.Contents] = "index.html";
		topics[(long)HelpContextID.Licensing] = "licensing.html";
		return topics;
	}

	/// <summary>
	/// The help page of a topic; -1 (or an unknown topic) is the contents page.
	/// </summary>
	internal static string GetHelpFile(long topic)
	{
		string page;
		if (!s_Topics.TryGetValue(topic, out page))
		{
			page = s_Topics[(long)HelpContextID.Contents];
		}
		return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help"), page);
	}

	/// <summary>
	/// Shows the help at the topic, for the control that asked for it.
	/// </summary>
	public static void SetHelpKeyword(Control control, long topic)
	{
		string file = GetHelpFile(topic);
		if (!File.Exists(file))
		{
			MessageBox.Show(control, string.Format("The help file {0} could not be found.", file), "Exception Hunter", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}
		WebPage.Open(new Uri(file).AbsoluteUri);
	}
}
