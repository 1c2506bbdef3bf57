using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace ZalriLio.ExceptionHunter.UI.Messages
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[DebuggerNonUserCode]
	internal class MessageStrings
	{
		private static ResourceManager s_ResourceManager;

		private static CultureInfo s_Culture;

		internal MessageStrings()
		{
		}

		internal static ResourceManager GetResourceManager()
		{
			if (object.ReferenceEquals(s_ResourceManager, null))
			{
				ResourceManager manager = new ResourceManager("ZalriLio.ExceptionHunter.UI.Messages.MessageStrings", typeof(MessageStrings).Assembly);
				s_ResourceManager = manager;
			}
			return s_ResourceManager;
		}

		internal static CultureInfo GetCulture()
		{
			return s_Culture;
		}

		internal static void SetCulture(CultureInfo value)
		{
			s_Culture = value;
		}

		internal static string GetError()
		{
			return GetResourceManager().GetString("Error", s_Culture);
		}

		internal static string GetInformation()
		{
			return GetResourceManager().GetString("Information", s_Culture);
		}

		internal static string GetUnknown()
		{
			return GetResourceManager().GetString("Unknown", s_Culture);
		}

		internal static string GetWarning()
		{
			return GetResourceManager().GetString("Warning", s_Culture);
		}
	}
}
