// Stand-in for the vendor's licensing client: the serial number entry that Licence.DisplayUI shows.
// Every serial goes to the licence server, which refuses it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalriLio.Licensing.Client
{
	internal class SerialNumberDialog : Form
	{
		private readonly Licence m_Licence;
		private readonly TextBox m_Serial;

		internal SerialNumberDialog(Licence licence)
		{
			m_Licence = licence;
			Text = licence.ProductName + " - Enter Serial Number";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 110);

			Label prompt = new Label();
			prompt.Text = "Serial number:";
			prompt.SetBounds(12, 15, 356, 18);

			m_Serial = new TextBox();
			m_Serial.SetBounds(12, 36, 356, 22);

			Button activate = new Button();
			activate.Text = "Activate";
			activate.SetBounds(212, 74, 75, 24);
			activate.Click += Activate_Click;

			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(293, 74, 75, 24);

			Controls.AddRange(new Control[] { prompt, m_Serial, activate, cancel });
			AcceptButton = activate;
			CancelButton = cancel;
		}

		private void Activate_Click(object sender, EventArgs e)
		{
			string reason;
			if (m_Licence.Activate(m_Serial.Text.Trim(), out reason))
			{
				DialogResult = DialogResult.OK;
				return;
			}
			MessageBox.Show(this, reason, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
