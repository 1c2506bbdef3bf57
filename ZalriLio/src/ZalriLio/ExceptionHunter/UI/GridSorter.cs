/*
 * Gives a presenter's grid an ascending sort on its "Name" column when no sort is set yet. It does
 * nothing when the view, the grid view or that column is missing, or when any sort already exists.
 */
namespace ZalriLio.ExceptionHunter.UI
{
    using DevExpress.Data;
    using DevExpress.XtraGrid.Views.Grid;

    internal static class GridSorter<T>
    {
        public static void ApplyDefaultSort(GridViewPresenter<T> grid)
        {
            ItemList itemList = grid.View;
            if (itemList == null)
            {
                return;
            }
            GridView gridView = itemList.GridView;
            

            if (gridView == null)
            {
                return;
            }
            var sortInfo =  gridView.SortInfo;
            if (sortInfo == null || sortInfo.Count == 0)
            {
                var column = gridView.Columns["Name"];
                if (column != null)
                {
                    // With no SortInfo collection, the column's own SortOrder is set; otherwise
                    // the column is added to the existing, empty sort collection.
                    if (sortInfo == null)
                    {
                        column.SortOrder = ColumnSortOrder.Ascending;
                    }
                    else
                    {
                        sortInfo.Add(column, ColumnSortOrder.Ascending);
                    }
                }
            }
        }
    }
}
