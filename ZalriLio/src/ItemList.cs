using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

/// <summary>
/// One level of the explorer (assemblies, namespaces, types or methods): a read-only grid whose
/// rows are the items of that level. ItemListFactory builds the columns of each level.
/// </summary>
internal class ItemList : UserControl
{
    private readonly IContainer components = new Container();
    private readonly GridControl m_Grid;
    private readonly GridView m_GridView;

    public ItemList()
    {
        m_Grid = new GridControl();
        m_GridView = new GridView();
        ((ISupportInitialize)m_Grid).BeginInit();
        ((ISupportInitialize)m_GridView).BeginInit();
        SuspendLayout();
        m_Grid.Dock = DockStyle.Fill;
        m_Grid.MainView = m_GridView;
        m_Grid.Name = "m_Grid";
        m_Grid.ViewCollection.AddRange(new BaseView[] { m_GridView });
        m_GridView.GridControl = m_Grid;
        m_GridView.Name = "m_GridView";
        m_GridView.OptionsBehavior.Editable = false;
        m_GridView.OptionsCustomization.AllowGroup = false;
        m_GridView.OptionsView.ShowGroupPanel = false;
        m_GridView.OptionsView.ShowIndicator = false;
        m_GridView.PaintStyleName = "Web";
        Controls.Add(m_Grid);
        Name = "ItemList";
        ((ISupportInitialize)m_Grid).EndInit();
        ((ISupportInitialize)m_GridView).EndInit();
        ResumeLayout(false);
        // Items are set from the explorer's worker thread; the handle lets that be marshalled here.
        CreateHandle();
    }

    /// <summary>
    /// Holds the presenters of this list, so that they go with it.
    /// </summary>
    public new IContainer Container
    {
        get { return components; }
    }

    public GridControl GridControl
    {
        get { return m_Grid; }
    }

    public GridView GridView
    {
        get { return m_GridView; }
    }

    internal void AddColumn(string fieldName, string caption, int width)
    {
        GridColumn column = new GridColumn();
        column.FieldName = fieldName;
        column.Caption = caption;
        column.Name = fieldName;
        column.OptionsColumn.AllowEdit = false;
        column.Visible = true;
        column.VisibleIndex = m_GridView.Columns.Count;
        column.Width = width;
        m_GridView.Columns.Add(column);
    }

    internal void SetDataSource(IList items)
    {
        m_Grid.DataSource = null;
        m_Grid.DataSource = items;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
