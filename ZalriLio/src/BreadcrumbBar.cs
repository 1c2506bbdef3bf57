using System.Windows.Forms;
using ZalriLio.ExceptionHunter.UI;

/// <summary>
/// The bar above the explorer that holds the trail of breadcrumbs (Assemblies, Assembly, Namespace,
/// Type, Method) on a BreadcrumbCanvas; the last one added is the current place.
/// </summary>
internal class BreadcrumbBar : UserControl
{
    private readonly BreadcrumbCanvas m_Canvas = new BreadcrumbCanvas();

    public BreadcrumbBar()
    {
        m_Canvas.Dock = DockStyle.Fill;
        m_Canvas.SetShowNavigation(false);
        Controls.Add(m_Canvas);
    }

    public int BreadcrumbCount
    {
        get { return m_Canvas.PageCount; }
    }

    public Breadcrumb CurrentBreadcrumb
    {
        get { return m_Canvas.LastPage; }
    }

    public void AddBreadcrumb(Breadcrumb breadcrumb)
    {
        m_Canvas.AddPage(breadcrumb);
        // Bring the new breadcrumb into view when the trail is wider than the bar.
        int overflow = m_Canvas.TotalWidth - m_Canvas.Width;
        m_Canvas.SetFirstPageLocation(new System.Drawing.Point(overflow > 0 ? -overflow : 0, m_Canvas.FirstPageLocation.Y));
        m_Canvas.Invalidate();
    }

    public Breadcrumb RemoveCurrentBreadcrumb()
    {
        Breadcrumb removed = m_Canvas.RemovePage();
        if (m_Canvas.TotalWidth <= m_Canvas.Width)
        {
            m_Canvas.SetFirstPageLocation(new System.Drawing.Point(0, m_Canvas.FirstPageLocation.Y));
        }
        m_Canvas.Invalidate();
        return removed;
    }
}
