/*
 * Shows a list of unhandled-exception info objects as a fully expanded DevExpress tree, with a
 * placeholder panel in its place when there are no nodes. Callers pass the roots to
 * SetRootExceptions, which rebuilds the tree by walking each info's SubclassInfos recursively,
 * picking icons and text colour from IsThrown and IsExactClass, and then showing either the tree
 * or the panel. After every rebuild that has at least one root, the first root is sent to the
 * handlers registered through AddSelectionChanged. Later focus changes in the tree send the same
 * notification. A tooltip handler builds text for the hovered node from its qualified name and
 * trace count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.Util;

namespace ZalriLio.ExceptionHunter.UI
{
	/// <summary>
	/// A specialized TreeView that contains the class hierarchy of unhandled CLR exceptions.
	/// </summary>
	class ExceptionHierarchyView : UserControl
	{
		#region Application information

		/// <summary>
		/// Null until SetRootExceptions is called; BuildExceptionTree replaces null with an empty
		/// list, so GetRootExceptions returns non-null after any rebuild.
		/// </summary>
		IList<IUnhandledExceptionInfo> m_RootExceptions;

		#endregion
		#region Controls

		/// <summary>
		/// Created in the constructor, not in InitializeComponent; it fills the same area as the
		/// tree, and UpdateTreeVisibility shows exactly one of the two.
		/// </summary>
		private EmptyMessagePanel m_EmptyMessagePanel;

		private IContainer components = null;
		private TreeList m_Tree;
		/// <summary>
		/// Given no data source here and 20 pixels tall, so only its header row with the caption
		/// "Unhandled Exceptions" shows above the tree, whose own column header is hidden.
		/// </summary>
		private GridControl m_CheekyGrid;
		private GridView m_CheekyGridView;
		private GridColumn m_Column_ExceptionClassHierarchy;
		private TreeListColumn m_TreeColumn;
		private ImageCollection m_Images;
		private ToolTipController m_ToolTipController;

		#endregion
		#region Constructors

		public ExceptionHierarchyView()
		{
			InitializeComponent();
			// make sure handle is created to use BeginInvoke
			CreateHandle();

		    m_EmptyMessagePanel = new EmptyMessagePanel
		                              {
                                          BackColor = SystemColors.Window,
                                          Dock = DockStyle.Fill,
                                          Location = new Point(0, 20),
                                          Name = "m_EmptyMessagePanel",
                                          Size = new Size(465, 468),
                                          TabIndex = 563
		                              };
		    m_EmptyMessagePanel.Message = "No exceptions are thrown by the selected method.";
            m_EmptyMessagePanel.MessageFont = new Font(m_EmptyMessagePanel.Font, FontStyle.Bold);
            Controls.Add(m_EmptyMessagePanel);
		}

		#endregion
		#region Tree management

		/// <summary>
		/// Determines the image index of the unhandled exception.
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		private int GetImageIndex(IUnhandledExceptionInfo info)
		{
			// Indices into m_Images, checked in this order: 1 when not thrown (whatever
			// IsExactClass is), 2 when thrown but not the exact class, 0 when thrown and exact.
			if (info.IsThrown == false)
				return 1;
			else if (info.IsExactClass == false)
				return 2;
			else
				return 0;
		}

		private void SetupTreeNode(TreeListNode node, IUnhandledExceptionInfo exceptionInfo)
		{
			node.ImageIndex = GetImageIndex(exceptionInfo);
			// The same index is used for the selected state, so a node keeps its icon when
			// selected.
			node.SelectImageIndex = GetImageIndex(exceptionInfo);
		}

		/// <summary>
		/// Recursively add child nodes to the tree control that represent the sub-classes of an exception.
		/// </summary>
		/// <param name="parentInfo"></param>
		/// <param name="parentNode"></param>
		void AddSubclassNodesToTree(IUnhandledExceptionInfo parentInfo, TreeListNode parentNode)
		{
			// Leaf infos stop the recursion here; recursion depth equals the depth of the subclass
			// hierarchy.
			if (parentInfo.ChildCount == 0)
				return;

		    foreach (var subclassInfo in parentInfo.SubclassInfos)
		    {
				// The node's only column value is the info object itself; the focus, tooltip and
				// cell-draw handlers read it back from column 0 or CellValue.
				TreeListNode subclassNode = m_Tree.AppendNode(new object[] { subclassInfo }, parentNode);
				SetupTreeNode(subclassNode, subclassInfo);

		        if (subclassInfo.ChildCount > 0)
		        {
		            // Nodes are appended unbound, so HasChildren is set by hand, and expansion
		            // happens after the children exist so the whole subtree opens.
		            subclassNode.HasChildren = true;
		            AddSubclassNodesToTree(subclassInfo, subclassNode);
		            subclassNode.Expanded = true;
		        }
		        else
		            subclassNode.HasChildren = false;
		    }
		}

        private void ArrangeControls()
        {
            // Docking is reapplied after each visibility switch: tree and panel both fill, and the
            // header grid stays on top.
            m_Tree.Dock = DockStyle.Fill;
            m_EmptyMessagePanel.Dock = DockStyle.Fill;

            m_CheekyGrid.Dock = DockStyle.Top;
        }

		private void UpdateTreeVisibility(bool treeVisible)
		{
			//Multithreading support
			if (InvokeRequired)
			{
				// Off the UI thread the change is queued and this call returns before the
				// visibility has changed.
				MethodInvoker method = delegate { UpdateTreeVisibility(treeVisible); };
				BeginInvoke(method);
				return;
			}

			m_Tree.Visible = treeVisible;
            m_EmptyMessagePanel.Visible = !treeVisible;
            
            ArrangeControls();
		}

		/// <summary>
		/// Rebuilds the tree view from an exception hierarchy.
		/// </summary>
		private void BuildExceptionTree()
		{
		    IUnhandledExceptionInfo firstRootInfo = null;
			// Batches node creation into one update; the finally block ends the batch even if
			// enumerating the infos throws.
			m_Tree.BeginUnboundLoad();
			try
			{
				m_Tree.ClearNodes();

			    // A null list gives a tree with no nodes, so the empty-message panel is shown.
			    if (m_RootExceptions == null)
			        m_RootExceptions = new C5.ArrayList<IUnhandledExceptionInfo>(0);

                foreach (var rootInfo in m_RootExceptions)
			    {
                    var rootNode = m_Tree.AppendNode(new object[] { rootInfo }, null);
                    SetupTreeNode(rootNode, rootInfo);
                    // Unlike subclass nodes, a root is always marked as having children, even when
                    // its ChildCount is 0.
                    rootNode.HasChildren = true;
                    AddSubclassNodesToTree(rootInfo, rootNode);
                    rootNode.Expanded = true;

                    if (firstRootInfo == null)
			            firstRootInfo = rootInfo;
				}

                // One node per root, so zero nodes means the input list was empty.
                if (m_Tree.Nodes.Count == 0)
                {
                    UpdateTreeVisibility(false);
                }
                else
                    UpdateTreeVisibility(true);
			}
			finally
			{
				m_Tree.EndUnboundLoad();

				// Runs after EndUnboundLoad, even after a failure, as long as one root was
				// appended. For roots [A, B], listeners receive A. This does not move the tree's
				// focus.
				if (firstRootInfo != null)
					OnUnhandledExceptionSelected(firstRootInfo);
			}
		}

		public IList<IUnhandledExceptionInfo> GetRootExceptions()
		{
			return m_RootExceptions;
		}

		public void SetRootExceptions(IList<IUnhandledExceptionInfo> value)
		{
			m_RootExceptions = value;
			// Stores the reference and rebuilds at once; later changes to the same list show only
			// after another call.
			BuildExceptionTree();
		}

		private void OnTreeCustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			var info = e.CellValue as IUnhandledExceptionInfo;
			// Non-thrown entries are greyed out, with the window colour used on selected rows so
			// the text stays readable on the selection background.
			if (info == null || info.IsThrown == false)
				e.Appearance.ForeColor = e.Node.Selected ? SystemColors.Window : SystemColors.ControlDark;
            else
                e.Appearance.ForeColor = SystemColors.WindowText;
		}

		#endregion
		#region UnhandledExceptionSelected event

		/// <summary>
		/// Key under which selection handlers are stored in m_events; add, remove and fire all use
		/// this one key.
		/// </summary>
		private static readonly object EventFrameworkWarningOccurred = new object();
		private EventHandlerSet m_events = EventHandlerSet.Synchronized(new EventHandlerSet());

		/// <summary>
		/// Adds an event handler that is notified when an exception is selected in the tree.
		/// </summary>
		/// <param name="handler">Your event handler method.</param>
		public void AddSelectionChanged(EventHandler<ExceptionSelectedEventArgs> handler)
		{
            m_events.AddHandler(EventFrameworkWarningOccurred, handler);
		}

		/// <summary>
		/// Removes an event handler that is notified when an exception is selected in the tree.
		/// </summary>
		public void RemoveSelectionChanged(EventHandler<ExceptionSelectedEventArgs> handler)
		{
            m_events.RemoveHandler(EventFrameworkWarningOccurred, handler);
		}

		/// <summary>
		/// Notifies the listeners that an exception has been selected.
		/// </summary>
		void OnUnhandledExceptionSelected(IUnhandledExceptionInfo info)
		{
		    // A null value comes from a focused node whose column 0 does not hold an info object;
		    // nothing is fired.
		    if (info == null)
		    {
		        return;
		    }
            m_events.Fire(EventFrameworkWarningOccurred, this, new ExceptionSelectedEventArgs(info));
		}

		private void m_Tree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			TreeListNode node = e.Node;
			if (node != null)
			{
				IUnhandledExceptionInfo info = node.GetValue(0) as IUnhandledExceptionInfo;
				OnUnhandledExceptionSelected(info);
			}
		}

		#region Tooltip

		private void m_ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.SelectedControl != m_Tree)
				return;

			// ControlMousePosition is in tree coordinates, and a miss on every node leaves e.Info
			// unset, so no tooltip appears.
			TreeListHitInfo hitInfo = m_Tree.CalcHitInfo(e.ControlMousePosition);
			if (hitInfo == null)
				return;

			TreeListNode node = hitInfo.Node;
			if (node == null)
				return;

			IUnhandledExceptionInfo info = node.GetValue(0) as IUnhandledExceptionInfo;
			if (info == null)
				return;

			SuperToolTip toolTip = new SuperToolTip();

			SuperToolTipSetupArgs toolTipSetupArgs = new SuperToolTipSetupArgs();
			toolTipSetupArgs.Contents.Text = string.Format("{0}\r\n\r\n{1}",
				info.QualifiedName,
				info.IsThrown ?
					string.Format("{0} stack trace(s) have been found for this exception.", info.TraceCount) :
					("This exception is not thrown directly. To view stack trace information, select one of its sub-classes."));

			toolTip.Setup(toolTipSetupArgs);
			ToolTipControlInfo toolTipInfo = new ToolTipControlInfo();
			// The controller compares Object between calls. Including the mouse position and the
			// text makes the key differ per position and per node.
			toolTipInfo.Object = e.ControlMousePosition + toolTipSetupArgs.Contents.Text;
			toolTipInfo.SuperTip = toolTip;

			e.Info = toolTipInfo;
		}

		#endregion

		#endregion
		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			// components owns the image collection and the tooltip controller; the tree and grid
			// are disposed as child controls by the base class.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup: hides the tree's column header, docks the tree to fill and the grid to
		/// the top, and wires the draw, focus and tooltip handlers.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ExceptionHierarchyView));
			m_Tree = new TreeList();
			m_TreeColumn = new TreeListColumn();
			m_Images = new ImageCollection(components);
			m_ToolTipController = new ToolTipController(components);
			m_CheekyGrid = new GridControl();
			m_CheekyGridView = new GridView();
			m_Column_ExceptionClassHierarchy = new GridColumn();
			((ISupportInitialize)m_Tree).BeginInit();
			((ISupportInitialize)m_Images).BeginInit();
			((ISupportInitialize)m_CheekyGrid).BeginInit();
			((ISupportInitialize)m_CheekyGridView).BeginInit();
			SuspendLayout();
			// 
			// m_Tree
			// 
			m_Tree.Appearance.FocusedCell.BackColor = SystemColors.GradientActiveCaption;
			m_Tree.Appearance.FocusedCell.BackColor2 = SystemColors.GradientInactiveCaption;
			m_Tree.Appearance.FocusedCell.ForeColor = SystemColors.HighlightText;
			m_Tree.Appearance.FocusedCell.Options.UseBackColor = true;
			m_Tree.Appearance.FocusedCell.Options.UseForeColor = true;
			m_Tree.Appearance.HeaderPanel.BackColor = Color.FromArgb(250, 248, 245);
			m_Tree.Appearance.HeaderPanel.BackColor2 = Color.FromArgb(233, 227, 210);
			m_Tree.Appearance.HeaderPanel.BorderColor = Color.FromArgb(140, 116, 100);
			m_Tree.Appearance.HeaderPanel.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
			m_Tree.Appearance.HeaderPanel.GradientMode = LinearGradientMode.Vertical;
			m_Tree.Appearance.HeaderPanel.Options.UseBackColor = true;
			m_Tree.Appearance.HeaderPanel.Options.UseBorderColor = true;
			m_Tree.Appearance.HeaderPanel.Options.UseFont = true;
			m_Tree.Appearance.SelectedRow.BackColor = SystemColors.ActiveCaption;
			m_Tree.Appearance.SelectedRow.BackColor2 = SystemColors.GradientActiveCaption;
			m_Tree.Appearance.SelectedRow.Options.UseBackColor = true;
			m_Tree.Columns.AddRange(new TreeListColumn[] { m_TreeColumn });
			m_Tree.Dock = DockStyle.Fill;
			m_Tree.Location = new Point(0, 20);
			m_Tree.LookAndFeel.Style = LookAndFeelStyle.Office2003;
			m_Tree.LookAndFeel.UseDefaultLookAndFeel = false;
			m_Tree.LookAndFeel.UseWindowsXPTheme = true;
			m_Tree.Name = "m_Tree";
			m_Tree.OptionsBehavior.AllowExpandOnDblClick = false;
			m_Tree.OptionsBehavior.AutoPopulateColumns = false;
			m_Tree.OptionsBehavior.Editable = false;
			m_Tree.OptionsMenu.EnableColumnMenu = false;
			m_Tree.OptionsMenu.EnableFooterMenu = false;
			m_Tree.OptionsSelection.EnableAppearanceFocusedRow = false;
			m_Tree.OptionsView.ShowColumns = false;
			m_Tree.OptionsView.ShowHorzLines = false;
			m_Tree.OptionsView.ShowIndentAsRowStyle = true;
			m_Tree.OptionsView.ShowIndicator = false;
			m_Tree.OptionsView.ShowVertLines = false;
			m_Tree.SelectImageList = m_Images;
			m_Tree.Size = new Size(465, 468);
			m_Tree.TabIndex = 0;
			m_Tree.ToolTipController = m_ToolTipController;
			m_Tree.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(OnTreeCustomDrawNodeCell);
			m_Tree.FocusedNodeChanged += new FocusedNodeChangedEventHandler(m_Tree_FocusedNodeChanged);
			// 
			// m_TreeColumn
			// 
			m_TreeColumn.Caption = "Exception Class Hierarchy";
			m_TreeColumn.FieldName = "Exception Class Hierarchy";
			m_TreeColumn.MinWidth = 27;
			m_TreeColumn.Name = "m_TreeColumn";
			m_TreeColumn.OptionsColumn.AllowEdit = false;
			m_TreeColumn.OptionsColumn.AllowMove = false;
			m_TreeColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
			m_TreeColumn.OptionsColumn.AllowSize = false;
			m_TreeColumn.OptionsColumn.AllowSort = false;
			m_TreeColumn.OptionsColumn.ReadOnly = true;
			m_TreeColumn.OptionsColumn.ShowInCustomizationForm = false;
			m_TreeColumn.Visible = true;
			m_TreeColumn.VisibleIndex = 0;
			// 
			// m_Images
			// 
			m_Images.ImageStream = (ImageCollectionStreamer)resources.GetObject("m_Images.ImageStream");
			// 
			// m_ToolTipController
			// 
			m_ToolTipController.AutoPopDelay = 10000;
			m_ToolTipController.ReshowDelay = 800;
			m_ToolTipController.ToolTipType = ToolTipType.SuperTip;
			m_ToolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(m_ToolTipController_GetActiveObjectInfo);
			// 
			// m_CheekyGrid
			// 
			m_CheekyGrid.Dock = DockStyle.Top;
			m_CheekyGrid.EmbeddedNavigator.Name = "";
			m_CheekyGrid.Location = new Point(0, 0);
			m_CheekyGrid.MainView = m_CheekyGridView;
			m_CheekyGrid.Name = "m_CheekyGrid";
			m_CheekyGrid.Size = new Size(465, 20);
			m_CheekyGrid.TabIndex = 1;
			m_CheekyGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { m_CheekyGridView });
			// 
			// m_CheekyGridView
			// 
			m_CheekyGridView.Appearance.HeaderPanel.BackColor = Color.FromArgb(250, 248, 245);
			m_CheekyGridView.Appearance.HeaderPanel.BackColor2 = Color.FromArgb(233, 227, 210);
			m_CheekyGridView.Appearance.HeaderPanel.BorderColor = Color.FromArgb(140, 116, 100);
			m_CheekyGridView.Appearance.HeaderPanel.GradientMode = LinearGradientMode.Vertical;
			m_CheekyGridView.Appearance.HeaderPanel.Options.UseBackColor = true;
			m_CheekyGridView.Appearance.HeaderPanel.Options.UseBorderColor = true;
			m_CheekyGridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			m_CheekyGridView.Columns.AddRange(new GridColumn[] { m_Column_ExceptionClassHierarchy });
			m_CheekyGridView.GridControl = m_CheekyGrid;
			m_CheekyGridView.Name = "m_CheekyGridView";
			m_CheekyGridView.OptionsBehavior.Editable = false;
			m_CheekyGridView.OptionsCustomization.AllowColumnMoving = false;
			m_CheekyGridView.OptionsCustomization.AllowColumnResizing = false;
			m_CheekyGridView.OptionsCustomization.AllowFilter = false;
			m_CheekyGridView.OptionsCustomization.AllowGroup = false;
			m_CheekyGridView.OptionsCustomization.AllowSort = false;
			m_CheekyGridView.OptionsDetail.AllowZoomDetail = false;
			m_CheekyGridView.OptionsDetail.EnableMasterViewMode = false;
			m_CheekyGridView.OptionsDetail.ShowDetailTabs = false;
			m_CheekyGridView.OptionsDetail.SmartDetailExpand = false;
			m_CheekyGridView.OptionsFilter.AllowColumnMRUFilterList = false;
			m_CheekyGridView.OptionsFilter.AllowFilterEditor = false;
			m_CheekyGridView.OptionsFilter.AllowMRUFilterList = false;
			m_CheekyGridView.OptionsLayout.Columns.AddNewColumns = false;
			m_CheekyGridView.OptionsLayout.Columns.RemoveOldColumns = false;
			m_CheekyGridView.OptionsLayout.Columns.StoreLayout = false;
			m_CheekyGridView.OptionsLayout.StoreDataSettings = false;
			m_CheekyGridView.OptionsMenu.EnableColumnMenu = false;
			m_CheekyGridView.OptionsMenu.EnableFooterMenu = false;
			m_CheekyGridView.OptionsMenu.EnableGroupPanelMenu = false;
			m_CheekyGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			m_CheekyGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
			m_CheekyGridView.OptionsView.ShowDetailButtons = false;
			m_CheekyGridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			m_CheekyGridView.OptionsView.ShowGroupPanel = false;
			m_CheekyGridView.OptionsView.ShowIndicator = false;
			m_CheekyGridView.PaintStyleName = "Web";
			m_CheekyGridView.RowHeight = 20;
			// 
			// m_Column_ExceptionClassHierarchy
			// 
			m_Column_ExceptionClassHierarchy.Caption = "Unhandled Exceptions";
			m_Column_ExceptionClassHierarchy.Name = "m_Column_ExceptionClassHierarchy";
			m_Column_ExceptionClassHierarchy.Visible = true;
			m_Column_ExceptionClassHierarchy.VisibleIndex = 0;
			// 
			// ExceptionHierarchyView
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_Tree);
			Controls.Add(m_CheekyGrid);
			Name = "ExceptionHierarchyTreeView";
			Size = new Size(465, 488);
			m_ToolTipController.SetSuperTip(this, null);
			((ISupportInitialize)m_Tree).EndInit();
			((ISupportInitialize)m_Images).EndInit();
			((ISupportInitialize)m_CheekyGrid).EndInit();
			((ISupportInitialize)m_CheekyGridView).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
