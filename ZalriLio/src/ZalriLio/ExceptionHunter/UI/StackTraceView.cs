using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.UI.VSLaunch;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// Shows the stack traces of the selected exception as a tree of stack frames: each frame with
	/// its source file and line and its assembly; the line that throws is shown in bold. Double
	/// click (or Enter) on a frame with a source file opens that line in Visual Studio.
	/// </summary>
	internal class StackTraceView : UserControl
	{
		private IUnhandledExceptionInfo m_Info;
		private readonly TreeView m_Tree = new TreeView();
		private readonly EmptyMessagePanel m_MessagePanel = new EmptyMessagePanel();
		private readonly Label m_Header = new Label();
		private Font m_OriginatingFont;

		public StackTraceView()
		{
			m_Header.Dock = DockStyle.Top;
			m_Header.Height = 20;
			m_Header.TextAlign = ContentAlignment.MiddleLeft;
			m_Header.Text = "Stack Traces";
			m_Header.Font = new Font(Font, FontStyle.Bold);
			m_Header.BackColor = Color.FromArgb(240, 236, 226);
			m_Tree.Dock = DockStyle.Fill;
			m_Tree.BorderStyle = BorderStyle.None;
			m_Tree.HideSelection = false;
			m_Tree.ShowNodeToolTips = true;
			m_Tree.Name = "m_Tree";
			m_Tree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(OnNodeDoubleClick);
			m_Tree.KeyDown += new KeyEventHandler(OnTreeKeyDown);
			m_Tree.BeforeExpand += new TreeViewCancelEventHandler(OnTreeBeforeExpand);
			m_MessagePanel.Dock = DockStyle.Fill;
			m_MessagePanel.BackColor = SystemColors.Window;
			m_MessagePanel.Name = "m_MessagePanel";
			m_MessagePanel.Visible = false;
			Controls.Add(m_Tree);
			Controls.Add(m_MessagePanel);
			Controls.Add(m_Header);
		}

		/// <summary>
		/// The exception whose traces are shown; null shows nothing.
		/// </summary>
		public IUnhandledExceptionInfo Info
		{
			get { return m_Info; }
			set
			{
				m_Info = value;
				BuildTree();
			}
		}

		public void ShowEmptyMessage()
		{
			DisplayMessage("No exceptions are thrown by the selected method.");
		}

		public void DisplayMessage(string message)
		{
			m_Tree.Nodes.Clear();
			m_MessagePanel.Message = message;
			m_MessagePanel.Visible = true;
			m_Tree.Visible = false;
		}

		private void BuildTree()
		{
			m_MessagePanel.Visible = false;
			m_Tree.Visible = true;
			m_Tree.BeginUpdate();
			try
			{
				m_Tree.Nodes.Clear();
				if (m_Info == null)
					return;
				IList<ITraceNode> traces = m_Info.Traces;
				if (traces == null)
					return;
				foreach (ITraceNode trace in traces)
					AddNode(m_Tree.Nodes, trace);
			}
			finally
			{
				m_Tree.EndUpdate();
			}
		}

		private void AddNode(TreeNodeCollection parent, ITraceNode trace)
		{
			TreeNode node = new TreeNode(FrameText(trace));
			node.Tag = trace;
			node.ToolTipText = trace.AssemblyString;
			if (trace.IsOriginatingLine)
			{
				if (m_OriginatingFont == null)
					m_OriginatingFont = new Font(m_Tree.Font, FontStyle.Bold);
				node.NodeFont = m_OriginatingFont;
			}
			if (!trace.HasDebugInfo)
				node.ForeColor = SystemColors.GrayText;
			parent.Add(node);
			if (trace.HasChildren && trace.Children != null)
				node.Nodes.Add(new TreeNode());
		}

		/// <summary>
		/// Builds a frame's children when it is first expanded (in place of the empty node that
		/// stands for them): the whole tree of a call into the framework can be millions of frames.
		/// </summary>
		private void OnTreeBeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null)
				return;
			e.Node.Nodes.Clear();
			foreach (ITraceNode child in ((ITraceNode)e.Node.Tag).Children)
				AddNode(e.Node.Nodes, child);
		}

		private static string FrameText(ITraceNode trace)
		{
			string text = trace.StackFrameString;
			string debugInfo = trace.DebugInfoString;
			if (!string.IsNullOrEmpty(debugInfo))
				text += "   " + debugInfo;
			string assembly = trace.AssemblyString;
			if (!string.IsNullOrEmpty(assembly))
				text += "   [" + assembly + "]";
			return text;
		}

		private void OnNodeDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			OpenSource(e.Node.Tag as ITraceNode);
		}

		private void OnTreeKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter && m_Tree.SelectedNode != null)
			{
				e.Handled = true;
				OpenSource(m_Tree.SelectedNode.Tag as ITraceNode);
			}
		}

		/// <summary>
		/// Opens the frame's source line in the newest Visual Studio found (a running copy of it
		/// if there is one).
		/// </summary>
		internal void OpenSource(ITraceNode trace)
		{
			if (trace == null || !trace.HasDebugInfo || !trace.IsSourceFileValid || !File.Exists(trace.SourceFilename))
				return;

			IList<VisualStudioEntry> installs = VisualStudioInstallLocator.GetInstance().GetInstalledVersions();
			if (installs.Count == 0)
			{
				MessageBox.Show(this, "No installation of Visual Studio was found to open the source file in.", "Exception Hunter", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			try
			{
				installs[installs.Count - 1].Launch(trace.SourceFilename, trace.LineNumber);
			}
			catch (LaunchException ex)
			{
				MessageBox.Show(this, ex.Message, "Exception Hunter", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
