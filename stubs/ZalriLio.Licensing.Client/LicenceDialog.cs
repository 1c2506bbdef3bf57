// Stand-in for the vendor's licensing client: the about box (product, version, licence state).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalriLio.Licensing.Client
{
	public class LicenceDialog : Form
	{
		public LicenceDialog(Licence licence)
		{
			if (licence == null)
				throw new ArgumentNullException("licence");
			Text = "About " + licence.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(340, 150);

			Label product = new Label();
			product.Text = licence.ProductName;
			product.Font = new Font(Font.FontFamily, 12f, FontStyle.Bold);
			product.SetBounds(12, 12, 316, 26);

			Label version = new Label();
			version.Text = "Version " + licence.Version;
			version.SetBounds(12, 44, 316, 20);

			Label state = new Label();
			state.Text = "Licence: " + licence.StateText;
			state.SetBounds(12, 68, 316, 20);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(253, 114, 75, 24);

			Controls.AddRange(new Control[] { product, version, state, ok });
			AcceptButton = ok;
			CancelButton = ok;
		}
	}
}
