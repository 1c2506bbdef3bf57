using System;

/// <summary>
/// Raised by a breadcrumb when its selected item or its position changes.
/// </summary>
internal class ItemChangedArgs : EventArgs
{
    private readonly object m_Source;
    private readonly int m_Index;
    private readonly object m_Item;

    internal ItemChangedArgs(object source, int index, object item)
    {
        m_Source = source;
        m_Index = index;
        m_Item = item;
    }

    public object Source
    {
        get { return m_Source; }
    }

    /// <summary>
    /// The index of the selected item, or -1.
    /// </summary>
    public int Index
    {
        get { return m_Index; }
    }

    public object Item
    {
        get { return m_Item; }
    }
}
