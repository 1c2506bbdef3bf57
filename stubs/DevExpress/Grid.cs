// Stand-in for the DevExpress WinForms library (not served by any package registry here):
// the data grid. GridControl is a WinForms DataGridView in virtual mode; its GridView reads the
// rows from the data source (sorted by the sort columns), asks CustomColumnDisplayText for the
// texts and CustomDrawCell for the painting, and raises FocusedRowChanged. A row handle is the
// row's index in the view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
	/// <summary>
	/// Binds a flat list to a grid. The rows are read from the data source in one pass, sorted in
	/// memory, and each row's handle is its position after sorting. There is no grouping, no
	/// filtering and no selection of more than one row, so GetSelectedRows and SelectedRowsCount
	/// only reflect the focused row. In DevExpress, a data row's handle follows the data source,
	/// its visible index follows the sorted order, and several rows can be selected.
	/// </summary>
	public class GridControl : DataGridView
	{
		public const int InvalidRowHandle = int.MinValue;

		private readonly RepositoryItemCollection m_RepositoryItems = new RepositoryItemCollection();
		private readonly ViewCollection m_ViewCollection = new ViewCollection();
		private readonly EmbeddedNavigator m_EmbeddedNavigator = new EmbeddedNavigator();
		private object m_DataSource;
		private BaseView m_MainView;

		public GridControl()
		{
			VirtualMode = true;
			ReadOnly = true;
			AutoGenerateColumns = false;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			MultiSelect = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			RowHeadersVisible = false;
			BackgroundColor = SystemColors.Window;
			BorderStyle = System.Windows.Forms.BorderStyle.None;
		}

		public new object DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				if (m_MainView != null)
					m_MainView.OnDataSourceChanged();
			}
		}

		public BaseView MainView
		{
			get { return m_MainView; }
			set
			{
				m_MainView = value;
				if (value != null && value.GridControl != this)
					value.GridControl = this;
			}
		}

		public RepositoryItemCollection RepositoryItems { get { return m_RepositoryItems; } }
		public ViewCollection ViewCollection { get { return m_ViewCollection; } }
		public EmbeddedNavigator EmbeddedNavigator { get { return m_EmbeddedNavigator; } }

		private GridView View
		{
			get { return m_MainView as GridView; }
		}

		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			if (View != null)
				e.Value = View.GetCellValue(e.RowIndex, e.ColumnIndex);
			base.OnCellValueNeeded(e);
		}

		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			base.OnCellPainting(e);
			if (!e.Handled && View != null && e.RowIndex >= 0 && e.ColumnIndex >= 0)
				View.PaintCell(e);
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			if (View != null)
				View.OnFocusChanged();
		}

		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			base.OnCellClick(e);
			if (View != null && e.RowIndex >= 0 && e.ColumnIndex >= 0)
				View.OnCellClicked(e.RowIndex, e.ColumnIndex);
		}

		/// <summary>Enter is the view's own key (its KeyDown handlers act on the focused row): it does not move the focus.</summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Enter)
			{
				OnKeyDown(new KeyEventArgs(keyData));
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			if (e.KeyData == Keys.Enter)
				return true;
			return base.ProcessDataGridViewKey(e);
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnColumnHeaderMouseClick(e);
			if (View != null && e.Button == MouseButtons.Left && e.ColumnIndex >= 0)
				View.OnHeaderClicked(e.ColumnIndex);
		}
	}

	public class EmbeddedNavigator
	{
		public string Name { get; set; }
	}

	public class ViewCollection : Collection<BaseView>
	{
		public void AddRange(BaseView[] views)
		{
			foreach (BaseView view in views)
				Add(view);
		}
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public enum ShowFilterPanelMode { Default, ShowAlways, Never }

	public abstract class BaseView : Component, ISupportInitialize
	{
		private GridControl m_GridControl;
		private bool m_Initialising;

		public string Name { get; set; }
		public string PaintStyleName { get; set; }
		public BorderStyles BorderStyle { get; set; }

		public GridControl GridControl
		{
			get { return m_GridControl; }
			set
			{
				m_GridControl = value;
				if (value != null && value.MainView != this)
					value.MainView = this;
				OnGridControlChanged();
			}
		}

		protected bool IsInitialising
		{
			get { return m_Initialising; }
		}

		public void BeginInit()
		{
			m_Initialising = true;
		}

		public void EndInit()
		{
			m_Initialising = false;
			Rebuild();
		}

		/// <summary>Shows the view's columns and rows on its grid (not while it is being initialised).</summary>
		internal void Rebuild()
		{
			if (!m_Initialising && m_GridControl != null)
				Build(m_GridControl);
		}

		protected abstract void Build(GridControl grid);

		protected abstract void OnGridControlChanged();

		internal abstract void OnDataSourceChanged();
	}

	public class FocusedRowChangedEventArgs : EventArgs
	{
		private readonly int m_PrevFocusedRowHandle, m_FocusedRowHandle;

		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
		{
			m_PrevFocusedRowHandle = prevFocusedRowHandle;
			m_FocusedRowHandle = focusedRowHandle;
		}

		public int PrevFocusedRowHandle { get { return m_PrevFocusedRowHandle; } }
		public int FocusedRowHandle { get { return m_FocusedRowHandle; } }
	}

	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		private readonly GridColumn m_Column;
		private readonly int m_RowHandle;
		private readonly object m_Value;

		public CustomColumnDisplayTextEventArgs(GridColumn column, int rowHandle, object value, string displayText)
		{
			m_Column = column;
			m_RowHandle = rowHandle;
			m_Value = value;
			DisplayText = displayText;
		}

		public GridColumn Column { get { return m_Column; } }
		public int RowHandle { get { return m_RowHandle; } }
		public object Value { get { return m_Value; } }
		public string DisplayText { get; set; }
	}

	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

	public class RowCellCustomDrawEventArgs : EventArgs
	{
		private readonly Graphics m_Graphics;
		private readonly Rectangle m_Bounds;
		private readonly AppearanceObject m_Appearance;
		private readonly int m_RowHandle;
		private readonly GridColumn m_Column;
		private readonly object m_CellValue;
		private readonly string m_DisplayText;

		public RowCellCustomDrawEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText)
		{
			m_Graphics = graphics;
			m_Bounds = bounds;
			m_Appearance = appearance;
			m_RowHandle = rowHandle;
			m_Column = column;
			m_CellValue = cellValue;
			m_DisplayText = displayText;
		}

		public Graphics Graphics { get { return m_Graphics; } }
		public Rectangle Bounds { get { return m_Bounds; } }
		public AppearanceObject Appearance { get { return m_Appearance; } }
		public int RowHandle { get { return m_RowHandle; } }
		public GridColumn Column { get { return m_Column; } }
		public object CellValue { get { return m_CellValue; } }
		public string DisplayText { get { return m_DisplayText; } }

		/// <summary>True when the handler has drawn the cell itself.</summary>
		public bool Handled { get; set; }
	}

	public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }

	public class GridViewAppearances
	{
		private readonly AppearanceObject m_FocusedCell = new AppearanceObject(), m_FocusedRow = new AppearanceObject(),
			m_HeaderPanel = new AppearanceObject(), m_HideSelectionRow = new AppearanceObject(), m_SelectedRow = new AppearanceObject();

		public AppearanceObject FocusedCell { get { return m_FocusedCell; } }
		public AppearanceObject FocusedRow { get { return m_FocusedRow; } }
		public AppearanceObject HeaderPanel { get { return m_HeaderPanel; } }
		public AppearanceObject HideSelectionRow { get { return m_HideSelectionRow; } }
		public AppearanceObject SelectedRow { get { return m_SelectedRow; } }
	}

	public class GridView : BaseView
	{
		private static readonly Dictionary<string, PropertyInfo> s_Properties = new Dictionary<string, PropertyInfo>();

		private readonly GridColumnCollection m_Columns;
		private readonly GridColumnSortInfoCollection m_SortInfo;
		private readonly GridViewAppearances m_Appearance = new GridViewAppearances();
		private readonly OptionsBehavior m_OptionsBehavior = new OptionsBehavior();
		private readonly OptionsCustomization m_OptionsCustomization = new OptionsCustomization();
		private readonly OptionsMenu m_OptionsMenu = new OptionsMenu();
		private readonly OptionsSelection m_OptionsSelection = new OptionsSelection();
		private readonly OptionsView m_OptionsView = new OptionsView();
		private readonly OptionsDetail m_OptionsDetail = new OptionsDetail();
		private readonly OptionsFilter m_OptionsFilter = new OptionsFilter();
		private readonly OptionsLayout m_OptionsLayout = new OptionsLayout();
		private readonly List<object> m_Rows = new List<object>();
		private readonly List<GridColumn> m_Shown = new List<GridColumn>();
		private IBindingList m_BoundList;
		private int m_FocusedRowHandle = GridControl.InvalidRowHandle;
		private int m_RowHeight = -1;

		public GridView()
		{
			m_Columns = new GridColumnCollection(this);
			m_SortInfo = new GridColumnSortInfoCollection(this);
		}

		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
		public event RowCellCustomDrawEventHandler CustomDrawCell;

		public GridColumnCollection Columns { get { return m_Columns; } }
		public GridColumnSortInfoCollection SortInfo { get { return m_SortInfo; } }
		public GridViewAppearances Appearance { get { return m_Appearance; } }
		public OptionsBehavior OptionsBehavior { get { return m_OptionsBehavior; } }
		public OptionsCustomization OptionsCustomization { get { return m_OptionsCustomization; } }
		public OptionsMenu OptionsMenu { get { return m_OptionsMenu; } }
		public OptionsSelection OptionsSelection { get { return m_OptionsSelection; } }
		public OptionsView OptionsView { get { return m_OptionsView; } }
		public OptionsDetail OptionsDetail { get { return m_OptionsDetail; } }
		public OptionsFilter OptionsFilter { get { return m_OptionsFilter; } }
		public OptionsLayout OptionsLayout { get { return m_OptionsLayout; } }
		public DrawFocusRectStyle FocusRectStyle { get; set; }

		public int RowHeight
		{
			get { return m_RowHeight; }
			set { m_RowHeight = value; Rebuild(); }
		}

		public int RowCount
		{
			get { return m_Rows.Count; }
		}

		public int SelectedRowsCount
		{
			get { return IsValidRowHandle(m_FocusedRowHandle) ? 1 : 0; }
		}

		public int FocusedRowHandle
		{
			get { return m_FocusedRowHandle; }
			set
			{
				int handle = IsValidRowHandle(value) ? value : GridControl.InvalidRowHandle;
				GridControl grid = GridControl;
				if (grid != null && grid.ColumnCount > 0 && grid.RowCount == m_Rows.Count)
				{
					if (handle == GridControl.InvalidRowHandle)
					{
						grid.CurrentCell = null;
						grid.ClearSelection();
					}
					else
					{
						grid.CurrentCell = grid.Rows[handle].Cells[0];
						grid.Rows[handle].Selected = true;
					}
				}
				SetFocusedRow(handle);
			}
		}

		public object GetRow(int rowHandle)
		{
			return IsValidRowHandle(rowHandle) ? m_Rows[rowHandle] : null;
		}

		public int[] GetSelectedRows()
		{
			return IsValidRowHandle(m_FocusedRowHandle) ? new int[] { m_FocusedRowHandle } : new int[0];
		}

		public int GetVisibleIndex(int rowHandle)
		{
			return IsValidRowHandle(rowHandle) ? rowHandle : -1;
		}

		public int GetVisibleRowHandle(int rowVisibleIndex)
		{
			return IsValidRowHandle(rowVisibleIndex) ? rowVisibleIndex : GridControl.InvalidRowHandle;
		}

		/// <summary>Reads the rows from the data source again and shows them; the focused item stays focused.</summary>
		public void RefreshData()
		{
			GridControl grid = GridControl;
			if (grid != null && grid.InvokeRequired)
			{
				grid.BeginInvoke(new MethodInvoker(RefreshData));
				return;
			}
			object focused = GetRow(m_FocusedRowHandle);
			LoadRows();
			if (grid == null || IsInitialising)
				return;
			ShowRows(grid);
			int handle = focused == null ? -1 : m_Rows.IndexOf(focused);
			FocusedRowHandle = handle >= 0 ? handle : (m_Rows.Count > 0 && grid.CurrentCell != null ? grid.CurrentCell.RowIndex : GridControl.InvalidRowHandle);
			grid.Invalidate();
		}

		internal override void OnDataSourceChanged()
		{
			WatchDataSource();
			RefreshData();
		}

		protected override void OnGridControlChanged()
		{
			WatchDataSource();
			Rebuild();
		}

		/// <summary>A data source that tells of its changes (a binding list) has them shown at once.</summary>
		private void WatchDataSource()
		{
			if (m_BoundList != null)
				m_BoundList.ListChanged -= BoundList_ListChanged;
			m_BoundList = GridControl == null ? null : GridControl.DataSource as IBindingList;
			if (m_BoundList != null)
				m_BoundList.ListChanged += BoundList_ListChanged;
		}

		private void BoundList_ListChanged(object sender, ListChangedEventArgs e)
		{
			RefreshData();
		}

		internal void OnColumnsChanged()
		{
			Rebuild();
		}

		/// <summary>
		/// Only the view's own columns are shown. A view with no columns gets no grid columns, so
		/// ShowRows sets the row count to zero. DevExpress instead creates a column for each field
		/// of the data source when a view that has none is bound.
		/// </summary>
		protected override void Build(GridControl grid)
		{
			grid.Columns.Clear();
			m_Shown.Clear();
			List<GridColumn> columns = new List<GridColumn>();
			foreach (GridColumn column in m_Columns)
			{
				if (column.Visible)
					columns.Add(column);
			}
			columns.Sort(delegate(GridColumn a, GridColumn b) { return a.VisibleIndex.CompareTo(b.VisibleIndex); });
			foreach (GridColumn column in columns)
			{
				DataGridViewColumn gridColumn = column.ColumnEdit is RepositoryItemCheckEdit
					? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
				gridColumn.Name = column.Name ?? column.FieldName;
				gridColumn.HeaderText = column.Caption;
				gridColumn.Width = Math.Max(column.Width, 5);
				gridColumn.Resizable = column.OptionsColumn.FixedWidth || !m_OptionsCustomization.AllowColumnResizing ? DataGridViewTriState.False : DataGridViewTriState.True;
				gridColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
				if (column.AppearanceCell.Options.UseTextOptions && column.AppearanceCell.TextOptions.Trimming == Trimming.EllipsisPath)
					gridColumn.DefaultCellStyle.WrapMode = DataGridViewTriState.False;
				grid.Columns.Add(gridColumn);
				m_Shown.Add(column);
			}
			if (m_Shown.Count > 0)
				grid.Columns[m_Shown.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			grid.RowHeadersVisible = false;
			grid.AllowUserToOrderColumns = m_OptionsCustomization.AllowColumnMoving;
			grid.AllowUserToResizeColumns = m_OptionsCustomization.AllowColumnResizing;
			grid.ColumnHeadersVisible = m_OptionsView.ShowColumns;
			if (m_RowHeight > 0)
				grid.RowTemplate.Height = m_RowHeight;
			grid.EnableHeadersVisualStyles = !m_Appearance.HeaderPanel.Options.UseBackColor;
			m_Appearance.HeaderPanel.ApplyTo(grid.ColumnHeadersDefaultCellStyle, false);
			m_Appearance.SelectedRow.ApplyTo(grid.DefaultCellStyle, true);
			if (m_OptionsSelection.EnableAppearanceFocusedRow)
				m_Appearance.FocusedRow.ApplyTo(grid.DefaultCellStyle, true);
			ShowSortGlyphs(grid);
			LoadRows();
			ShowRows(grid);
		}

		private void ShowRows(GridControl grid)
		{
			grid.RowCount = grid.ColumnCount == 0 ? 0 : m_Rows.Count;
			if (grid.ColumnCount == 0 || m_Rows.Count == 0)
				SetFocusedRow(GridControl.InvalidRowHandle);
			else if (grid.CurrentCell != null)
				SetFocusedRow(grid.CurrentCell.RowIndex);
		}

		/// <summary>The rows of the data source, sorted by the sort columns.</summary>
		private void LoadRows()
		{
			m_Rows.Clear();
			object source = GridControl == null ? null : GridControl.DataSource;
			IListSource listSource = source as IListSource;
			if (listSource != null)
				source = listSource.GetList();
			IEnumerable items = source as IEnumerable;
			if (items != null && !(source is string))
			{
				foreach (object item in items)
					m_Rows.Add(item);
			}
			if (m_SortInfo.Count == 0)
				return;
			// a stable sort: rows that compare equal keep the data source's order
			List<KeyValuePair<int, object>> indexed = new List<KeyValuePair<int, object>>();
			for (int i = 0; i < m_Rows.Count; i++)
				indexed.Add(new KeyValuePair<int, object>(i, m_Rows[i]));
			indexed.Sort(delegate(KeyValuePair<int, object> a, KeyValuePair<int, object> b)
			{
				foreach (GridColumnSortInfo info in m_SortInfo)
				{
					int result = Compare(GetValue(a.Value, info.Column.FieldName), GetValue(b.Value, info.Column.FieldName));
					if (result != 0)
						return info.SortOrder == ColumnSortOrder.Descending ? -result : result;
				}
				return a.Key.CompareTo(b.Key);
			});
			m_Rows.Clear();
			foreach (KeyValuePair<int, object> pair in indexed)
				m_Rows.Add(pair.Value);
		}

		private static int Compare(object a, object b)
		{
			if (a == null || b == null)
				return a == null ? (b == null ? 0 : -1) : 1;
			IComparable comparable = a as IComparable;
			if (comparable != null && a.GetType() == b.GetType())
				return comparable.CompareTo(b);
			return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>The value of a row's field: its public property of that name (also one declared by an interface).</summary>
		internal static object GetValue(object row, string fieldName)
		{
			if (row == null || string.IsNullOrEmpty(fieldName))
				return null;
			Type type = row.GetType();
			string key = type.AssemblyQualifiedName + "|" + fieldName;
			PropertyInfo property;
			lock (s_Properties)
			{
				if (!s_Properties.TryGetValue(key, out property))
				{
					property = type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
					if (property == null)
					{
						foreach (Type face in type.GetInterfaces())
						{
							property = face.GetProperty(fieldName);
							if (property != null)
								break;
						}
					}
					s_Properties[key] = property;
				}
			}
			return property == null || property.GetIndexParameters().Length > 0 ? null : property.GetValue(row, null);
		}

		private static void SetValue(object row, string fieldName, object value)
		{
			PropertyInfo property = row.GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
			if (property != null && property.CanWrite)
				property.SetValue(row, value, null);
		}

		/// <summary>What a cell shows: a check box's value, else the display text.</summary>
		internal object GetCellValue(int rowHandle, int columnIndex)
		{
			if (!IsValidRowHandle(rowHandle) || columnIndex >= m_Shown.Count)
				return null;
			GridColumn column = m_Shown[columnIndex];
			object value = GetValue(m_Rows[rowHandle], column.FieldName);
			if (column.ColumnEdit is RepositoryItemCheckEdit)
				return value is bool ? value : false;
			return GetDisplayText(column, rowHandle, value);
		}

		private string GetDisplayText(GridColumn column, int rowHandle, object value)
		{
			string text = value == null ? string.Empty : value.ToString();
			CustomColumnDisplayTextEventHandler handler = CustomColumnDisplayText;
			if (handler == null)
				return text;
			CustomColumnDisplayTextEventArgs args = new CustomColumnDisplayTextEventArgs(column, rowHandle, value, text);
			handler(this, args);
			return args.DisplayText;
		}

		internal void PaintCell(DataGridViewCellPaintingEventArgs e)
		{
			RowCellCustomDrawEventHandler handler = CustomDrawCell;
			if (handler == null || e.ColumnIndex >= m_Shown.Count || !IsValidRowHandle(e.RowIndex))
				return;
			GridColumn column = m_Shown[e.ColumnIndex];
			bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
			// This appearance is built fresh for each cell, so changes a CustomDrawCell handler
			// makes to it are lost. When the handler leaves Handled false, PaintContent draws with
			// the DataGridView cell style. DevExpress instead paints the default content with the
			// appearance as the handler left it.
			AppearanceObject appearance = new AppearanceObject();
			appearance.ForeColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
			appearance.BackColor = selected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;
			appearance.Font = e.CellStyle.Font;
			object value = GetValue(m_Rows[e.RowIndex], column.FieldName);
			string text = column.ColumnEdit is RepositoryItemCheckEdit ? string.Empty : GetDisplayText(column, e.RowIndex, value);
			// Mono's PaintBackground leaves the selection background out: ask for it as a part.
			e.Paint(e.CellBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | (selected ? DataGridViewPaintParts.SelectionBackground : DataGridViewPaintParts.None));
			RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(e.Graphics, e.CellBounds, appearance, e.RowIndex, column, value, text);
			handler(this, args);
			if (!args.Handled)
				e.PaintContent(e.CellBounds);
			e.Handled = true;
		}

		internal void OnFocusChanged()
		{
			GridControl grid = GridControl;
			SetFocusedRow(grid != null && grid.CurrentCell != null ? grid.CurrentCell.RowIndex : GridControl.InvalidRowHandle);
		}

		/// <summary>A click on a check box cell of an editable column turns its value over.</summary>
		internal void OnCellClicked(int rowHandle, int columnIndex)
		{
			if (columnIndex >= m_Shown.Count || !IsValidRowHandle(rowHandle))
				return;
			GridColumn column = m_Shown[columnIndex];
			RepositoryItemCheckEdit checkEdit = column.ColumnEdit as RepositoryItemCheckEdit;
			if (checkEdit == null || !m_OptionsBehavior.Editable || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly)
				return;
			object row = m_Rows[rowHandle];
			object value = GetValue(row, column.FieldName);
			using (CheckEdit editor = new CheckEdit())
			{
				editor.Checked = !(value is bool && (bool)value);
				checkEdit.RaiseCheckedChanged(editor);
				SetValue(row, column.FieldName, editor.Checked);
			}
			GridControl.InvalidateRow(rowHandle);
		}

		internal void OnHeaderClicked(int columnIndex)
		{
			if (columnIndex >= m_Shown.Count || !m_OptionsCustomization.AllowSort)
				return;
			GridColumn column = m_Shown[columnIndex];
			if (!column.OptionsColumn.AllowSort)
				return;
			column.SortOrder = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
		}

		/// <summary>Sorts by the column alone (as a click on its header does).</summary>
		internal void SortBy(GridColumn column, ColumnSortOrder order)
		{
			m_SortInfo.Clear();
			if (order != ColumnSortOrder.None)
				m_SortInfo.Add(column, order);
		}

		internal void OnSortChanged()
		{
			if (GridControl == null || IsInitialising)
				return;
			ShowSortGlyphs(GridControl);
			RefreshData();
		}

		private void ShowSortGlyphs(GridControl grid)
		{
			for (int i = 0; i < m_Shown.Count && i < grid.ColumnCount; i++)
			{
				ColumnSortOrder order = m_Shown[i].SortOrder;
				grid.Columns[i].HeaderCell.SortGlyphDirection = order == ColumnSortOrder.Ascending ? SortOrder.Ascending
					: order == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
			}
		}

		private bool IsValidRowHandle(int rowHandle)
		{
			return rowHandle >= 0 && rowHandle < m_Rows.Count;
		}

		private void SetFocusedRow(int rowHandle)
		{
			if (rowHandle == m_FocusedRowHandle)
				return;
			int previous = m_FocusedRowHandle;
			m_FocusedRowHandle = rowHandle;
			FocusedRowChangedEventHandler handler = FocusedRowChanged;
			if (handler != null)
				handler(this, new FocusedRowChangedEventArgs(previous, rowHandle));
		}
	}
}

namespace DevExpress.XtraGrid.Columns
{
	public class GridColumn : Component
	{
		private readonly OptionsColumn m_OptionsColumn = new OptionsColumn();
		private readonly AppearanceObject m_AppearanceCell = new AppearanceObject();
		private string m_Caption = string.Empty;
		private string m_FieldName = string.Empty;
		private bool m_Visible;
		private int m_VisibleIndex = -1;
		private int m_Width = 75;
		private RepositoryItem m_ColumnEdit;
		internal GridView View;

		public string Name { get; set; }
		public OptionsColumn OptionsColumn { get { return m_OptionsColumn; } }
		public AppearanceObject AppearanceCell { get { return m_AppearanceCell; } }

		public string Caption { get { return m_Caption; } set { m_Caption = value ?? string.Empty; Changed(); } }
		public string FieldName { get { return m_FieldName; } set { m_FieldName = value ?? string.Empty; Changed(); } }
		/// <summary>
		/// Setting Visible leaves VisibleIndex as it is, and a shown column whose VisibleIndex is
		/// still -1 sorts ahead of the others in Build. In DevExpress, making a column visible
		/// gives it the next VisibleIndex, and hiding it sets VisibleIndex to -1.
		/// </summary>
		public bool Visible { get { return m_Visible; } set { m_Visible = value; Changed(); } }
		public int Width { get { return m_Width; } set { m_Width = value; Changed(); } }
		public RepositoryItem ColumnEdit { get { return m_ColumnEdit; } set { m_ColumnEdit = value; Changed(); } }

		/// <summary>The column's place among the shown columns; -1 hides it.</summary>
		public int VisibleIndex
		{
			get { return m_VisibleIndex; }
			set { m_VisibleIndex = value; m_Visible = value >= 0; Changed(); }
		}

		public ColumnSortOrder SortOrder
		{
			get
			{
				if (View != null)
				{
					foreach (GridColumnSortInfo info in View.SortInfo)
					{
						if (info.Column == this)
							return info.SortOrder;
					}
				}
				return ColumnSortOrder.None;
			}
			// Setting a sort order here drops every other sort column, because SortBy clears
			// SortInfo first. In DevExpress, setting SortOrder on several columns sorts the rows
			// by all of them in turn.
			set
			{
				if (View != null)
					View.SortBy(this, value);
			}
		}

		private void Changed()
		{
			if (View != null)
				View.OnColumnsChanged();
		}
	}

	public class GridColumnCollection : Collection<GridColumn>
	{
		private readonly GridView m_View;

		internal GridColumnCollection(GridView view)
		{
			m_View = view;
		}

		/// <summary>The column bound to a field, or null.</summary>
		public GridColumn this[string fieldName]
		{
			get
			{
				foreach (GridColumn column in this)
				{
					if (column.FieldName == fieldName)
						return column;
				}
				return null;
			}
		}

		public void AddRange(GridColumn[] columns)
		{
			foreach (GridColumn column in columns)
				Add(column);
		}

		protected override void InsertItem(int index, GridColumn item)
		{
			base.InsertItem(index, item);
			item.View = m_View;
			m_View.OnColumnsChanged();
		}

		protected override void RemoveItem(int index)
		{
			this[index].View = null;
			base.RemoveItem(index);
			m_View.OnColumnsChanged();
		}
	}

	public class GridColumnSortInfo
	{
		private readonly GridColumn m_Column;
		private readonly ColumnSortOrder m_SortOrder;

		public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
		{
			m_Column = column;
			m_SortOrder = sortOrder;
		}

		public GridColumn Column { get { return m_Column; } }
		public ColumnSortOrder SortOrder { get { return m_SortOrder; } }
	}

	public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
	{
		private readonly GridView m_View;

		internal GridColumnSortInfoCollection(GridView view)
		{
			m_View = view;
		}

		public void Add(GridColumn column, ColumnSortOrder sortOrder)
		{
			Add(new GridColumnSortInfo(column, sortOrder));
		}

		public void AddRange(GridColumnSortInfo[] infos)
		{
			foreach (GridColumnSortInfo info in infos)
				Add(info);
		}

		/// <summary>
		/// Only inserting and clearing entries re-sort the rows. Removing or replacing a single
		/// entry leaves the shown order and header glyphs as they were, while DevExpress re-sorts
		/// after any change to the sort list.
		/// </summary>
		protected override void InsertItem(int index, GridColumnSortInfo item)
		{
			base.InsertItem(index, item);
			m_View.OnSortChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			m_View.OnSortChanged();
		}
	}
}
