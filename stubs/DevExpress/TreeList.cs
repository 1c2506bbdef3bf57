// Stand-in for the DevExpress WinForms library (not served by any package registry here):
// the tree list, over a WinForms TreeView. Each node keeps the values it was appended with and
// shows the first; CustomDrawNodeCell may change a node's text colour; focusing a node raises
// FocusedNodeChanged; the tool tip controller is asked what to show over a node.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>
	/// Nodes and the tree are a WinForms TreeNode and TreeView, so the tree shows no header row and
	/// never draws its Columns, while the library's tree list draws a header and a cell for each
	/// visible column; a node's other values can only be read back through GetValue.
	/// </summary>
	public class TreeListNode : TreeNode
	{
		private readonly object[] m_Values;
		private bool m_HasChildren;

		internal TreeListNode(object[] values)
		{
			m_Values = values ?? new object[0];
			Text = m_Values.Length == 0 || m_Values[0] == null ? string.Empty : m_Values[0].ToString();
		}

		public object GetValue(int columnIndex)
		{
			return columnIndex >= 0 && columnIndex < m_Values.Length ? m_Values[columnIndex] : null;
		}

		public int SelectImageIndex
		{
			get { return SelectedImageIndex; }
			set { SelectedImageIndex = value; }
		}

		/// <summary>Whether the node shows an expand button; true as well once it has child nodes.</summary>
		public bool HasChildren
		{
			get { return m_HasChildren || Nodes.Count > 0; }
			set { m_HasChildren = value; }
		}

		public bool Expanded
		{
			get { return IsExpanded; }
			set
			{
				if (value)
					Expand();
				else
					Collapse();
			}
		}

		public bool Selected
		{
			get { return IsSelected; }
		}
	}
}

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListColumn : Component
	{
		private readonly OptionsColumn m_OptionsColumn = new OptionsColumn();

		public string Name { get; set; }
		public string Caption { get; set; }
		public string FieldName { get; set; }
		public int MinWidth { get; set; }
		public bool Visible { get; set; }
		public int VisibleIndex { get; set; }
		public OptionsColumn OptionsColumn { get { return m_OptionsColumn; } }
	}

	public class TreeListColumnCollection : Collection<TreeListColumn>
	{
		public void AddRange(TreeListColumn[] columns)
		{
			foreach (TreeListColumn column in columns)
				Add(column);
		}
	}
}

namespace DevExpress.XtraTreeList
{
	public class TreeListAppearances
	{
		private readonly AppearanceObject m_FocusedCell = new AppearanceObject(), m_HeaderPanel = new AppearanceObject(), m_SelectedRow = new AppearanceObject();

		public AppearanceObject FocusedCell { get { return m_FocusedCell; } }
		public AppearanceObject HeaderPanel { get { return m_HeaderPanel; } }
		public AppearanceObject SelectedRow { get { return m_SelectedRow; } }
	}

	public class TreeListHitInfo
	{
		private readonly TreeListNode m_Node;

		public TreeListHitInfo(TreeListNode node)
		{
			m_Node = node;
		}

		public TreeListNode Node { get { return m_Node; } }
	}

	public class FocusedNodeChangedEventArgs : EventArgs
	{
		private readonly TreeListNode m_OldNode, m_Node;

		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
		{
			m_OldNode = oldNode;
			m_Node = node;
		}

		public TreeListNode OldNode { get { return m_OldNode; } }
		public TreeListNode Node { get { return m_Node; } }
	}

	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class CustomDrawNodeCellEventArgs : EventArgs
	{
		private readonly TreeListNode m_Node;
		private readonly AppearanceObject m_Appearance;

		public CustomDrawNodeCellEventArgs(TreeListNode node, AppearanceObject appearance)
		{
			m_Node = node;
			m_Appearance = appearance;
		}

		public TreeListNode Node { get { return m_Node; } }
		public AppearanceObject Appearance { get { return m_Appearance; } }
		/// <summary>
		/// This is always the value of column 0, while in the library it is the value of the column
		/// whose cell is being drawn.
		/// </summary>
		public object CellValue { get { return m_Node.GetValue(0); } }
	}

	public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

	public class TreeList : TreeView, ISupportInitialize
	{
		private readonly TreeListColumnCollection m_Columns = new TreeListColumnCollection();
		private readonly TreeListAppearances m_Appearance = new TreeListAppearances();
		private readonly UserLookAndFeel m_LookAndFeel = new UserLookAndFeel();
		private readonly OptionsBehavior m_OptionsBehavior = new OptionsBehavior();
		private readonly OptionsMenu m_OptionsMenu = new OptionsMenu();
		private readonly OptionsSelection m_OptionsSelection = new OptionsSelection();
		private readonly OptionsView m_OptionsView = new OptionsView();
		private object m_SelectImageList;
		private ToolTipController m_ToolTipController;
		private TreeListNode m_FocusedNode;
		private CustomDrawNodeCellEventHandler m_CustomDrawNodeCell;

		public TreeList()
		{
			HideSelection = false;
			FullRowSelect = true;
			ShowLines = false;
		}

		public event FocusedNodeChangedEventHandler FocusedNodeChanged;

		/// <summary>Lets the handler set a node's text colour; the tree then draws the node's text itself.</summary>
		public event CustomDrawNodeCellEventHandler CustomDrawNodeCell
		{
			add { m_CustomDrawNodeCell += value; DrawMode = TreeViewDrawMode.OwnerDrawText; }
			remove { m_CustomDrawNodeCell -= value; }
		}

		public TreeListColumnCollection Columns { get { return m_Columns; } }
		public TreeListAppearances Appearance { get { return m_Appearance; } }
		public UserLookAndFeel LookAndFeel { get { return m_LookAndFeel; } }
		public OptionsBehavior OptionsBehavior { get { return m_OptionsBehavior; } }
		public OptionsMenu OptionsMenu { get { return m_OptionsMenu; } }
		public OptionsSelection OptionsSelection { get { return m_OptionsSelection; } }
		public OptionsView OptionsView { get { return m_OptionsView; } }

		/// <summary>The node images (an <see cref="ImageCollection"/> or an <see cref="ImageList"/>).</summary>
		public object SelectImageList
		{
			get { return m_SelectImageList; }
			set { m_SelectImageList = value; UseImages(); }
		}

		public ToolTipController ToolTipController
		{
			get { return m_ToolTipController; }
			set
			{
				if (m_ToolTipController != null)
					m_ToolTipController.Detach(this);
				m_ToolTipController = value;
				if (value != null)
					value.Attach(this);
			}
		}

		public TreeListNode AppendNode(object[] nodeData, TreeListNode parentNode)
		{
			TreeListNode node = new TreeListNode(nodeData);
			if (parentNode == null)
				Nodes.Add(node);
			else
				parentNode.Nodes.Add(node);
			return node;
		}

		public void BeginUnboundLoad()
		{
			UseImages();
			BeginUpdate();
		}

		/// <summary>Ends loading; as in the library, the first node takes the focus when none has it.</summary>
		public void EndUnboundLoad()
		{
			EndUpdate();
			if (m_FocusedNode == null && Nodes.Count > 0)
			{
				TreeListNode first = Nodes[0] as TreeListNode;
				SelectedNode = first;
				SetFocusedNode(first);
			}
		}

		public void ClearNodes()
		{
			Nodes.Clear();
			SetFocusedNode(null);
		}

		/// <summary>
		/// Only the node under the point is found; the hit kind, column and other fields of the
		/// library's hit info are not given here.
		/// </summary>
		public TreeListHitInfo CalcHitInfo(Point point)
		{
			return new TreeListHitInfo(GetNodeAt(point) as TreeListNode);
		}

		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
			UseImages();
		}

		private void UseImages()
		{
			ImageCollection images = m_SelectImageList as ImageCollection;
			ImageList list = images != null ? images.ToImageList() : m_SelectImageList as ImageList;
			if (list != null && list.Images.Count > 0)
				ImageList = list;
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			SetFocusedNode(e.Node as TreeListNode);
		}

		private void SetFocusedNode(TreeListNode node)
		{
			if (node == m_FocusedNode)
				return;
			TreeListNode old = m_FocusedNode;
			m_FocusedNode = node;
			FocusedNodeChangedEventHandler handler = FocusedNodeChanged;
			if (handler != null)
				handler(this, new FocusedNodeChangedEventArgs(old, node));
		}

		protected override void OnDrawNode(DrawTreeNodeEventArgs e)
		{
			base.OnDrawNode(e);
			TreeListNode node = e.Node as TreeListNode;
			if (node == null || m_CustomDrawNodeCell == null || e.Bounds.IsEmpty)
			{
				e.DrawDefault = true;
				return;
			}
			bool selected = (e.State & TreeNodeStates.Selected) != 0;
			// Only the ForeColor and Font a handler leaves on this appearance are used; the
			// background is always the highlight or BackColor, so a BackColor set by the handler
			// is ignored, while the library paints the cell from the whole appearance.
			AppearanceObject appearance = new AppearanceObject();
			appearance.ForeColor = selected ? SystemColors.HighlightText : ForeColor;
			appearance.Font = node.NodeFont ?? Font;
			m_CustomDrawNodeCell(this, new CustomDrawNodeCellEventArgs(node, appearance));
			Rectangle bounds = e.Bounds;
			using (Brush background = new SolidBrush(selected ? SystemColors.Highlight : BackColor))
				e.Graphics.FillRectangle(background, bounds);
			TextRenderer.DrawText(e.Graphics, node.Text, appearance.Font, bounds, appearance.ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.NoPrefix);
		}
	}
}
