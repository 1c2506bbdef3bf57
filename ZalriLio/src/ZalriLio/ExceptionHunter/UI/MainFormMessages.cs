/*
 * Reads the main window's strings from embedded resources through one ResourceManager that is
 * created on first use.
 */
using System.Globalization;
using System.Resources;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// The main window's texts, from MainFormMessages.resx.
	/// </summary>
	internal static class MainFormMessages
	{
		private static ResourceManager s_ResourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (s_ResourceManager == null)
				{
					// The base name must match the embedded resource's namespace-qualified name,
					// or lookups throw MissingManifestResourceException.
					s_ResourceManager = new ResourceManager("ZalriLio.ExceptionHunter.UI.MainFormMessages", typeof(MainFormMessages).Assembly);
				}
				return s_ResourceManager;
			}
		}

		internal static string AddAssembliesDialogTitle
		{
			// Looked up in the current UI culture, falling back to the neutral resources.
			get { return ResourceManager.GetString("AddAssembliesDialogTitle", CultureInfo.CurrentUICulture); }
		}
	}
}
