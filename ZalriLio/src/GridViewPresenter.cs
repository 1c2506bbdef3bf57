/*
 * Binds a list of items to a grid and turns a left click or Enter on the focused row into an
 * activation. SetItems copies the items into a new list, and ShowItems marshals to the grid's
 * thread with Invoke, rebinds, applies the default sort and clears the focus. While these updates
 * run, m_Updating is set and activations are ignored. An activation reads the focused row, checks
 * it is a T and calls the virtual OnItemActivated, which raises ItemSelected unless a subclass
 * overrides it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using ZalriLio.ExceptionHunter.UI;
using ZalriLio.Util;

/// <summary>
/// Shows a list of items of type T in an ItemList and reports the row the user picks (a click on a
/// row, or Enter) as ItemSelected. The items may be set from any thread; the grid is updated on its own.
/// </summary>
internal class GridViewPresenter<T> : Component
{
    private static readonly object EventItemSelected = new object();

    private ItemList m_View;
    private IList<T> m_Items = new List<T>();
    /// <summary>
    /// Set while the presenter itself rebinds or refocuses the grid; ActivateFocusedRow ignores
    /// input during that time.
    /// </summary>
    private bool m_Updating;
    protected readonly EventHandlerSet m_Events = EventHandlerSet.Synchronized(new EventHandlerSet());

    public GridViewPresenter(IContainer container)
    {
        if (container != null)
        {
            container.Add(this);
        }
    }

    public ItemList View
    {
        get { return m_View; }
    }

    public void SetItemList(ItemList view)
    {
        if (m_View != null)
        {
            // Removing a new delegate works because delegates compare equal by target and method.
            m_View.GridControl.MouseClick -= new MouseEventHandler(OnGridMouseClick);
            m_View.GridControl.KeyDown -= new KeyEventHandler(OnGridKeyDown);
        }
        m_View = view;
        if (m_View != null)
        {
            m_View.GridControl.MouseClick += new MouseEventHandler(OnGridMouseClick);
            m_View.GridControl.KeyDown += new KeyEventHandler(OnGridKeyDown);
            // Shows items that were set before any view was attached.
            ShowItems();
        }
    }

    public void AddItemSelected(EventHandler<SelectedItemEventArgs> handler)
    {
        m_Events.AddHandler(EventItemSelected, handler);
    }

    public void RemoveItemSelected(EventHandler<SelectedItemEventArgs> handler)
    {
        m_Events.RemoveHandler(EventItemSelected, handler);
    }

    /// <summary>
    /// Replaces the items shown.
    /// </summary>
    protected void SetItems(IEnumerable<T> items)
    {
        // Copies into a new list, so later changes to the caller's collection do not reach the
        // grid; null becomes an empty list.
        List<T> list = new List<T>();
        if (items != null)
        {
            list.AddRange(items);
        }
        m_Items = list;
        ShowItems();
    }

    private void ShowItems()
    {
        if (m_View == null)
        {
            // Without a view the items stay in m_Items until SetItemList shows them.
            return;
        }
        if (m_View.InvokeRequired)
        {
            // Invoke runs ShowItems again on the grid's thread and waits for it to finish.
            m_View.Invoke(new MethodInvoker(ShowItems));
            return;
        }
        m_Updating = true;
        try
        {
            // m_Items is always a List<T>, so this cast to the non-generic IList succeeds.
            m_View.SetDataSource((System.Collections.IList)m_Items);
            GridSorter<T>.ApplyDefaultSort(this);
        }
        finally
        {
            m_Updating = false;
        }
        // Called after the flag is reset; ClearSelectedRow sets and resets it on its own.
        ClearSelectedRow();
    }

    /// <summary>
    /// Leaves no row focused, so that coming back to the list shows no stale choice.
    /// </summary>
    public void ClearSelectedRow()
    {
        if (m_View == null)
        {
            return;
        }
        if (m_View.InvokeRequired)
        {
            m_View.Invoke(new MethodInvoker(ClearSelectedRow));
            return;
        }
        m_Updating = true;
        try
        {
            m_View.GridView.FocusedRowHandle = GridControl.InvalidRowHandle;
        }
        finally
        {
            m_Updating = false;
        }
    }

    private void OnGridMouseClick(object sender, MouseEventArgs e)
    {
        // Only the left button activates; other buttons are ignored.
        if (e.Button == MouseButtons.Left)
        {
            ActivateFocusedRow();
        }
    }

    private void OnGridKeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            ActivateFocusedRow();
            // Marked handled so the grid does not process Enter any further.
            e.Handled = true;
        }
    }

    private void ActivateFocusedRow()
    {
        if (m_Updating || m_View == null)
        {
            return;
        }
        int rowHandle = m_View.GridView.FocusedRowHandle;
        // Negative handles in the DevExpress grid are not data rows, so nothing is reported for
        // them.
        if (rowHandle < 0)
        {
            return;
        }
        object row = m_View.GridView.GetRow(rowHandle);
        // A null row or a row of another type fails this check and is ignored.
        if (row is T)
        {
            OnItemActivated((T)row);
        }
    }

    /// <summary>
    /// AssemblyDropdown overrides this to raise its own event for some items instead.
    /// </summary>
    protected virtual void OnItemActivated(T item)
    {
        m_Events.Fire(EventItemSelected, this, new SelectedItemEventArgs(item));
    }
}
