/*
 * Carries an untyped selected item as event data, fixed at construction and exposed read-only.
 */
using System;

internal class SelectedItemEventArgs : EventArgs
{
    private object m_SelectedItem;

    internal SelectedItemEventArgs(object selectedItem)
    {
        m_SelectedItem = selectedItem;
    }

    public object SelectedItem
    {
        get { return m_SelectedItem; }
    }
}
