// Stand-in for the vendor's licensing client (not served by any package registry here).
// The licence is never activated: the only way to activate it is the licence server, and the
// stand-in server refuses every serial number. No key is made or accepted here.
using System;

namespace ZalriLio.Licensing.Client
{
	public class Licence
	{
		private readonly int m_ProductId;
		private readonly string m_ProductName;
		private readonly Version m_Version;
		private readonly string m_ProductData;
		private bool m_Activated;

		private Licence(int productId, string productName, int majorVersion, int minorVersion, string productData)
		{
			m_ProductId = productId;
			m_ProductName = productName;
			m_Version = new Version(majorVersion, minorVersion);
			m_ProductData = productData;
		}

		/// <summary>The licence of a product version on this machine.</summary>
		public static Licence GetLicence(int productId, string productName, int majorVersion, int minorVersion, string productData)
		{
			if (productName == null)
				throw new ArgumentNullException("productName");
			return new Licence(productId, productName, majorVersion, minorVersion, productData);
		}

		public int ProductId
		{
			get { return m_ProductId; }
		}

		public string ProductName
		{
			get { return m_ProductName; }
		}

		public Version Version
		{
			get { return m_Version; }
		}

		/// <summary>True once the licence server has accepted a serial number for this licence.</summary>
		public bool Activated
		{
			get { return m_Activated; }
		}

		/// <summary>The licence state in words, for the dialogs.</summary>
		public string StateText
		{
			get { return m_Activated ? "Activated" : "Not activated (evaluation)"; }
		}

		/// <summary>Asks the user for a serial number and has the licence server activate it.</summary>
		public void DisplayUI()
		{
			using (SerialNumberDialog dialog = new SerialNumberDialog(this))
			{
				dialog.ShowDialog();
			}
		}

		/// <summary>Sends the serial number to the licence server; false with the server's reason when refused.</summary>
		internal bool Activate(string serialNumber, out string reason)
		{
			m_Activated = LicenceServer.Activate(m_ProductId, m_ProductData, serialNumber, out reason);
			return m_Activated;
		}
	}

	/// <summary>The licence server as this stand-in knows it: it refuses every serial number.</summary>
	internal static class LicenceServer
	{
		internal static bool Activate(int productId, string productData, string serialNumber, out string reason)
		{
			reason = string.Format("The licence server refused the serial number \"{0}\".", serialNumber);
			return false;
		}
	}
}
