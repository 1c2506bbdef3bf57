/*
 * Stand-in for the IDE's main window (VisualStudioHost, not the real IDE). It loads the add-in
 * named on the command line (default PInvokeDotNetAddIn.Connect), shows the main menu bar the
 * add-in built (each command asked QueryStatus when its menu opens and again before Exec), and
 * holds a text box that is the active C# text document; File closes or reopens that document.
 * Closing the window disconnects the add-in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualStudioHost
{
	public class HostForm : Form
	{
		HostDte m_dte = new HostDte();
		HostAddIn m_addIn;
		MenuStrip m_menu = new MenuStrip();
		TextBox m_editor = new TextBox();

		public HostForm(string assemblyName, string progId)
		{
			Text = "VisualStudioHost - Document1.cs";
			ClientSize = new Size(640, 420);
			m_editor.Multiline = true;
			m_editor.ScrollBars = ScrollBars.Both;
			m_editor.Dock = DockStyle.Fill;
			m_editor.Font = new Font(FontFamily.GenericMonospace, 10);
			m_editor.Text = "class Native\r\n{\r\n\t\r\n}\r\n";
			m_editor.Select(m_editor.Text.IndexOf('\t') + 1, 0);
			Controls.Add(m_editor);
			Controls.Add(m_menu);
			MainMenuStrip = m_menu;
			m_dte.OpenDocument(m_editor, "CSharp");

			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			ToolStripMenuItem document = new ToolStripMenuItem("&Close document");
			document.Click += delegate {
				bool open = m_dte.Document == null;
				m_dte.OpenDocument(open ? m_editor : null, "CSharp");
				m_editor.Enabled = open;
				document.Text = open ? "&Close document" : "&Open document";
			};
			file.DropDownItems.Add(document);
			file.DropDownItems.Add("E&xit", null, delegate { Close(); });
			m_menu.Items.Add(file);

			m_addIn = m_dte.LoadAddIn(assemblyName, progId);
			foreach (HostControl popup in m_dte.MenuBar.Items) {
				if (popup.Bar != null) {
					m_menu.Items.Add(MenuFor(popup));
				}
			}
		}

		ToolStripMenuItem MenuFor(HostControl popup)
		{
			ToolStripMenuItem menu = new ToolStripMenuItem(popup.Caption);
			foreach (HostControl c in popup.Bar.Items) {
				if (c.HostCommand == null) {
					continue;
				}
				if (c.BeginGroup && menu.DropDownItems.Count > 0) {
					menu.DropDownItems.Add(new ToolStripSeparator());
				}
				ToolStripMenuItem item = new ToolStripMenuItem(c.Caption);
				item.Tag = c.HostCommand.Name;
				item.Click += delegate(object sender, EventArgs e) {
					m_dte.Execute((string)((ToolStripItem)sender).Tag);
				};
				menu.DropDownItems.Add(item);
			}
			menu.DropDownOpening += delegate {
				foreach (ToolStripItem item in menu.DropDownItems) {
					if (item.Tag != null) {
						item.Enabled = m_dte.QueryStatus((string)item.Tag);
					}
				}
			};
			return menu;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			m_dte.UnloadAddIn(m_addIn);
			base.OnFormClosed(e);
		}

		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new HostForm(args.Length > 0 ? args[0] : "PInvokeDotNetAddIn", args.Length > 1 ? args[1] : "PInvokeDotNetAddIn.Connect"));
		}
	}
}
