/*
 * Builds the four explorer grids, for assemblies, namespaces, types and methods. Each Create
 * method makes a new ItemList, names it, adds columns whose field names are read from the row
 * objects' properties, and hooks one static display-text handler to its GridView. The handlers
 * never change the bound values, only the text shown in a cell. When that text depends on more
 * than the cell value, they fetch the whole row object from the sending view.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using ZalriLio.ExceptionHunter.Logic;

/// <summary>
/// Builds the explorer's lists: each has a "Name" column, which is also the default sort.
/// </summary>
internal static class ItemListFactory
{
    public static ItemList CreateAssemblyList()
    {
        ItemList list = new ItemList();
        list.Name = "m_AssembliesList";
        list.AddColumn("Name", "Assembly", 200);
        list.AddColumn("Version", "Version", 90);
        list.AddColumn("Status", "Status", 90);
        list.AddColumn("Location", "Location", 300);
        // Only the Status column is rewritten; Name, Version and Location show their bound values
        // as they are.
        list.GridView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(OnAssemblyDisplayText);
        return list;
    }

    public static ItemList CreateNamespaceList()
    {
        ItemList list = new ItemList();
        list.Name = "m_NamespacesList";
        list.AddColumn("Name", "Namespace", 300);
        list.AddColumn("TypeCount", "Types", 80);
        list.GridView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(OnNamespaceDisplayText);
        return list;
    }

    public static ItemList CreateTypeList()
    {
        ItemList list = new ItemList();
        list.Name = "m_TypesList";
        list.AddColumn("Name", "Type", 300);
        list.AddColumn("Flags", "Kind", 120);
        list.AddColumn("MethodCount", "Methods", 80);
        list.GridView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(OnTypeDisplayText);
        return list;
    }

    public static ItemList CreateMethodList()
    {
        ItemList list = new ItemList();
        list.Name = "m_MethodsList";
        list.AddColumn("Name", "Method", 400);
        list.AddColumn("MethodFlags", "Kind", 160);
        list.GridView.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(OnMethodDisplayText);
        return list;
    }

    private static void OnAssemblyDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName != "Status")
            return;
        // GetRow gives the object bound to the row; the as-cast leaves the text unchanged for any
        // row that is not an assembly.
        IPortableExecutable pe = ((GridView)sender).GetRow(e.RowHandle) as IPortableExecutable;
        if (pe == null)
            return;
        // Loaded and not-yet-loaded assemblies both show OK, so the column does not tell them
        // apart; any status not listed here shows Unknown.
        switch (pe.Status)
        {
            case PEStatus.OKNotLoaded:
            case PEStatus.OKLoaded:
                e.DisplayText = "OK";
                break;
            case PEStatus.Unresolved:
                e.DisplayText = "Unresolved";
                break;
            case PEStatus.Invalid:
                e.DisplayText = "Not an assembly";
                break;
            default:
                e.DisplayText = "Unknown";
                break;
        }
    }

    private static void OnNamespaceDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        // A null or empty namespace name gets a readable caption instead of a blank cell; the
        // row's Name value itself stays empty.
        if (e.Column.FieldName == "Name" && string.IsNullOrEmpty(e.DisplayText))
            e.DisplayText = "(Default namespace)";
    }

    private static void OnTypeDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        if (e.Column.FieldName != "Flags")
            return;
        IType type = ((GridView)sender).GetRow(e.RowHandle) as IType;
        // The Kind column is bound to Flags but shows the helper's text for them rather than the
        // raw enum value.
        if (type != null)
            e.DisplayText = TypeFlagsHelper.GetDisplayString(type.Flags);
    }

    private static void OnMethodDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        IMethod method = ((GridView)sender).GetRow(e.RowHandle) as IMethod;
        if (method == null)
            return;
        // The Name cell is replaced by a shortened signature with the return type last, so
        // overloads of one name can be told apart; the Kind text is built from the method flags
        // together with IsStatic.
        if (e.Column.FieldName == "Name")
            e.DisplayText = MethodSignatureFactory.Get().GetShortTruncatedSignatureReturnTypeLast(method);
        else if (e.Column.FieldName == "MethodFlags")
            e.DisplayText = MethodFlagsHelper.GetDisplayString(method.MethodFlags, method.IsStatic);
    }
}
