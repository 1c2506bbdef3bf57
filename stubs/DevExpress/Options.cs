// Stand-in for the DevExpress WinForms library (not served by any package registry here):
// the option sets of grids, tree lists and their columns. The grid and tree read the ones
// WinForms can show; the rest are kept as set.
namespace DevExpress.Utils
{
	public class OptionsBehavior
	{
		public OptionsBehavior() { Editable = true; AllowExpandOnDblClick = true; AutoPopulateColumns = true; }
		public bool Editable { get; set; }
		public bool FocusLeaveOnTab { get; set; }
		public bool AllowExpandOnDblClick { get; set; }
		public bool AutoPopulateColumns { get; set; }
	}

	public class OptionsCustomization
	{
		public OptionsCustomization() { AllowColumnMoving = AllowFilter = AllowGroup = AllowColumnResizing = AllowSort = true; }
		public bool AllowColumnMoving { get; set; }
		public bool AllowFilter { get; set; }
		public bool AllowGroup { get; set; }
		public bool AllowColumnResizing { get; set; }
		public bool AllowSort { get; set; }
	}

	public class OptionsMenu
	{
		/// <summary>
		/// All three menu flags start false here, while the library enables these menus by default.
		/// </summary>
		public bool EnableColumnMenu { get; set; }
		public bool EnableFooterMenu { get; set; }
		public bool EnableGroupPanelMenu { get; set; }
	}

	public class OptionsSelection
	{
		public OptionsSelection() { EnableAppearanceFocusedCell = EnableAppearanceFocusedRow = true; }
		public bool EnableAppearanceFocusedCell { get; set; }
		public bool EnableAppearanceFocusedRow { get; set; }
	}

	public class OptionsView
	{
		public OptionsView() { ShowGroupPanel = ShowIndicator = ShowDetailButtons = ShowColumns = ShowHorzLines = ShowVertLines = true; }
		public bool ShowGroupPanel { get; set; }
		public bool ShowIndicator { get; set; }
		public bool ShowDetailButtons { get; set; }
		public DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode ShowFilterPanelMode { get; set; }
		public bool ShowColumns { get; set; }
		public bool ShowHorzLines { get; set; }
		public bool ShowIndentAsRowStyle { get; set; }
		public bool ShowVertLines { get; set; }
	}

	public class OptionsDetail
	{
		public bool AllowZoomDetail { get; set; }
		public bool EnableMasterViewMode { get; set; }
		public bool ShowDetailTabs { get; set; }
		public bool SmartDetailExpand { get; set; }
	}

	public class OptionsFilter
	{
		public bool AllowColumnMRUFilterList { get; set; }
		public bool AllowFilterEditor { get; set; }
		public bool AllowMRUFilterList { get; set; }
	}

	public class OptionsLayout
	{
		private readonly OptionsColumnLayout m_Columns = new OptionsColumnLayout();
		public OptionsColumnLayout Columns { get { return m_Columns; } }
		public bool StoreDataSettings { get; set; }
	}

	public class OptionsColumnLayout
	{
		public bool AddNewColumns { get; set; }
		public bool RemoveOldColumns { get; set; }
		public bool StoreLayout { get; set; }
	}

	public class OptionsColumn
	{
		public OptionsColumn() { AllowEdit = AllowFocus = AllowMove = AllowMoveToCustomizationForm = AllowSize = AllowSort = ShowInCustomizationForm = true; }
		public bool AllowEdit { get; set; }
		public bool AllowFocus { get; set; }
		public bool FixedWidth { get; set; }
		public bool AllowMove { get; set; }
		public bool AllowMoveToCustomizationForm { get; set; }
		public bool AllowSize { get; set; }
		public bool AllowSort { get; set; }
		public bool ReadOnly { get; set; }
		public bool ShowInCustomizationForm { get; set; }
	}
}
