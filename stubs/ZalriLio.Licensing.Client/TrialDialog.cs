// Stand-in for the vendor's licensing client: the dialog shown while the licence is not activated.
// It shows the texts the program sets, opens the purchase and product pages, and lets the user
// enter a serial number (which the licence server refuses). Closing it answers Cancel: there is
// no way past it without an activated licence.
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Shared.Utils;

namespace ZalriLio.Licensing.Client
{
	/// <summary>
	/// The setters store the page addresses and fill the header, description, state and caption
	/// texts. Enter Serial does nothing until SetLicence has supplied a licence; it then shows the
	/// licence's own dialog, refreshes the state line, and closes with OK only if the licence is
	/// now activated. F1 raises HelpRequested.
	/// </summary>
	public class TrialDialog : Form
	{
		private Licence m_Licence;
		private string m_BuyNowUrl;
		private string m_ProductUrl;
		private readonly Label m_Header;
		private readonly Label m_Description;
		private readonly Label m_State;
		private readonly LinkLabel m_ProductLink;

		public TrialDialog()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 220);

			m_Header = new Label();
			m_Header.Font = new Font(Font.FontFamily, 12f, FontStyle.Bold);
			m_Header.SetBounds(12, 12, 416, 48);

			m_Description = new Label();
			m_Description.SetBounds(12, 66, 416, 36);

			m_State = new Label();
			m_State.SetBounds(12, 106, 416, 20);

			m_ProductLink = new LinkLabel();
			m_ProductLink.Text = "Product information";
			m_ProductLink.SetBounds(12, 132, 416, 20);
			m_ProductLink.LinkClicked += ProductLink_LinkClicked;

			Button buyNow = new Button();
			buyNow.Text = "Buy Now";
			buyNow.SetBounds(12, 182, 100, 26);
			buyNow.Click += BuyNow_Click;

			Button serial = new Button();
			serial.Text = "Enter Serial...";
			serial.SetBounds(222, 182, 100, 26);
			serial.Click += Serial_Click;

			Button close = new Button();
			close.Text = "Close";
			close.DialogResult = DialogResult.Cancel;
			close.SetBounds(328, 182, 100, 26);

			Controls.AddRange(new Control[] { m_Header, m_Description, m_State, m_ProductLink, buyNow, serial, close });
			CancelButton = close;
		}

		public void SetLicence(Licence licence)
		{
			m_Licence = licence;
			m_State.Text = licence == null ? string.Empty : licence.ProductName + " " + licence.Version + ": " + licence.StateText;
		}

		public void SetBuyNowUrl(string url)
		{
			m_BuyNowUrl = url;
		}

		public void SetProductUrl(string url)
		{
			m_ProductUrl = url;
		}

		public void SetHeaderText(string text)
		{
			m_Header.Text = text;
		}

		public void SetDescriptionText(string text)
		{
			m_Description.Text = text;
		}

		public void SetCaption(string text)
		{
			Text = text;
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.F1)
			{
				OnHelpRequested(new HelpEventArgs(MousePosition));
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void BuyNow_Click(object sender, EventArgs e)
		{
			OpenPage(m_BuyNowUrl);
		}

		private void ProductLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenPage(m_ProductUrl);
		}

		private void Serial_Click(object sender, EventArgs e)
		{
			if (m_Licence == null)
				return;
			m_Licence.DisplayUI();
			SetLicence(m_Licence);
			if (m_Licence.Activated)
				DialogResult = DialogResult.OK;
		}

		private void OpenPage(string url)
		{
			if (string.IsNullOrEmpty(url))
				return;
			try
			{
				WebPage.Open(url);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "The page " + url + " could not be opened: " + ex.Message, Text);
			}
		}
	}
}
