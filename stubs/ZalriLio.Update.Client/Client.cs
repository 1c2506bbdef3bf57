// Stand-in for the vendor's update client (not served by any package registry here).
// The address of the version list is a setting: the registry value
// HKEY_CURRENT_USER\Software\ZalriLio\Update\VersionListUrl (under Mono, a file below ~/.mono/registry).
// No address is built in; without the setting no check is made, and the user is told so.
// The version list is plain text, one "product=version" line per product (http://, https:// or file://).
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;
using ZalriLio.Shared.Registry;

namespace ZalriLio.Update
{
	public class Client
	{
		public const string SettingsKey = "Software\\ZalriLio\\Update";
		public const string VersionListUrlValue = "VersionListUrl";

		private const int TimeoutMilliseconds = 15000;

		/// <summary>
		/// Compares the running version with the newest version of <paramref name="productKey"/> in the
		/// version list and tells the user the result, or that no check could be made.
		/// </summary>
		public void CheckForUpdates(string productName, string productKey, int majorVersion, int minorVersion, int buildNumber)
		{
			Version running = new Version(majorVersion, minorVersion, buildNumber);
			string message;
			MessageBoxIcon icon = MessageBoxIcon.Information;
			try
			{
				Version newest = GetNewestVersion(productKey);
				if (newest > running)
					message = string.Format("{0} {1} is available. You are running version {2}.", productName, newest, running);
				else
					message = string.Format("You are running the newest version of {0} ({1}).", productName, running);
			}
			catch (UpdateCheckException ex)
			{
				message = string.Format("Could not check for updates of {0}: {1}", productName, ex.Message);
				icon = MessageBoxIcon.Warning;
			}
			MessageBox.Show(message, productName + " Updates", MessageBoxButtons.OK, icon);
		}

		/// <summary>The newest version the configured version list names for <paramref name="productKey"/>.</summary>
		public Version GetNewestVersion(string productKey)
		{
			string address = GetVersionListUrl();
			if (string.IsNullOrEmpty(address))
				throw new UpdateCheckException("no update address is set (registry value HKEY_CURRENT_USER\\" + SettingsKey + "\\" + VersionListUrlValue + ").");
			string list;
			try
			{
				list = Download(address);
			}
			catch (WebException ex)
			{
				throw new UpdateCheckException(address + " could not be read (" + ex.Message + ").");
			}
			catch (IOException ex)
			{
				throw new UpdateCheckException(address + " could not be read (" + ex.Message + ").");
			}
			catch (UriFormatException ex)
			{
				throw new UpdateCheckException(address + " is not a valid address (" + ex.Message + ").");
			}
			catch (NotSupportedException ex)
			{
				throw new UpdateCheckException(address + " is not a supported address (" + ex.Message + ").");
			}
			Version newest = ParseVersionList(list, productKey);
			if (newest == null)
				throw new UpdateCheckException(address + " names no version of " + productKey + ".");
			return newest;
		}

		/// <summary>The version on the line "<paramref name="productKey"/>=version" (case-insensitive), or null.</summary>
		public static Version ParseVersionList(string list, string productKey)
		{
			using (StringReader reader = new StringReader(list))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int separator = line.IndexOf('=');
					if (separator < 0)
						continue;
					if (!string.Equals(line.Substring(0, separator).Trim(), productKey, StringComparison.OrdinalIgnoreCase))
						continue;
					try
					{
						return new Version(line.Substring(separator + 1).Trim());
					}
					catch (ArgumentException)
					{
					}
					catch (FormatException)
					{
					}
					catch (OverflowException)
					{
					}
				}
			}
			return null;
		}

		private static string GetVersionListUrl()
		{
			using (IRegistryAccess registry = RegistryAccessFactory.GetLocalRegistryAccess(true))
			{
				return registry.GetValue(Registry.CurrentUser, SettingsKey, VersionListUrlValue, null) as string;
			}
		}

		private static string Download(string address)
		{
			WebRequest request = WebRequest.Create(new Uri(address));
			request.Timeout = TimeoutMilliseconds;
			using (WebResponse response = request.GetResponse())
			using (StreamReader reader = new StreamReader(response.GetResponseStream()))
			{
				return reader.ReadToEnd();
			}
		}
	}

	/// <summary>Why no update check could be made.</summary>
	[Serializable]
	public class UpdateCheckException : Exception
	{
		public UpdateCheckException(string message)
			: base(message)
		{
		}
	}
}
