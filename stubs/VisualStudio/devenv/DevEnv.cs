/*
 * Stand-in for the IDE's devenv.exe (not the real IDE). Started as
 *   devenv.exe "<file>" /command "Edit.Goto <line>"
 * it shows the file in a read-only editor window with the caret on that line (the line is also in
 * the window's title). Without a line it shows the file from the top.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DevEnv
{
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			string file = null;
			int line = 0;
			for (int i = 0; i < args.Length; i++)
			{
				if (string.Equals(args[i], "/command", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
				{
					line = ParseGoto(args[++i]);
				}
				else if (file == null)
				{
					file = args[i];
				}
			}
			if (file == null || !File.Exists(file))
			{
				Console.Error.WriteLine("devenv: no such file: {0}", file);
				return 1;
			}
			Application.EnableVisualStyles();
			Application.Run(new EditorForm(file, line));
			return 0;
		}

		/// <summary>The line of an "Edit.Goto N" command, or 0.</summary>
		public static int ParseGoto(string command)
		{
			string[] parts = command.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int line;
			if (parts.Length == 2 && string.Equals(parts[0], "Edit.Goto", StringComparison.OrdinalIgnoreCase) && int.TryParse(parts[1], out line))
			{
				return line;
			}
			return 0;
		}
	}

	public class EditorForm : Form
	{
		readonly TextBox m_Editor = new TextBox();

		public EditorForm(string file, int line)
		{
			Text = line > 0 ? string.Format("{0} (line {1}) - Visual Studio", Path.GetFileName(file), line) : Path.GetFileName(file) + " - Visual Studio";
			Size = new Size(800, 600);
			m_Editor.Multiline = true;
			m_Editor.ReadOnly = true;
			m_Editor.ScrollBars = ScrollBars.Both;
			m_Editor.WordWrap = false;
			m_Editor.Font = new Font(FontFamily.GenericMonospace, 9f);
			m_Editor.Dock = DockStyle.Fill;
			m_Editor.Text = File.ReadAllText(file).Replace("\r\n", "\n").Replace("\n", "\r\n");
			Controls.Add(m_Editor);
			if (line > 0)
			{
				int index = m_Editor.GetFirstCharIndexFromLine(Math.Min(line, m_Editor.Lines.Length) - 1);
				if (index >= 0)
				{
					m_Editor.Select(index, 0);
					m_Editor.ScrollToCaret();
				}
			}
		}
	}
}
