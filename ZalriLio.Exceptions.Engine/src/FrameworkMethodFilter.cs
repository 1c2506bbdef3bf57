/*
 * When switched on, tells the analysis to skip any method whose declaring class is in a fixed set
 * of framework and Visual Basic runtime helper types. When switched off, or given a null method,
 * it returns the default result. The static constructor loads the type names into a lookup table
 * once, and FilterMethod checks each method's class full name against that table.
 */
using System.Collections.Generic;
using ZalriLio.Exceptions.Engine;

sealed class FrameworkMethodFilter : IMethodFilter
{
    private static readonly string[] types = { "System.Resources.ResourceManager", "System.Globalization.CultureInfo", "System.Globalization.TextInfo", "System.Globalization.CompareInfo", "Microsoft.VisualBasic.CompilerServices.Conversions", "Microsoft.VisualBasic.CompilerServices.ProjectData" };
    private static readonly Dictionary<string, string> ignorableTypes;
    private bool updatedLocalizedExceptionMethods = false;

    static FrameworkMethodFilter()
    {
        ignorableTypes = new Dictionary<string, string>();
        foreach (string type in types)
        {
            ignorableTypes[type] = type;
        }
    }

    #region IMethodFilter Members

    public MethodFilterResult FilterMethod(IClassMethod method)
    {
        if (!Enabled || method == null)
        {
            return MethodFilterResult.Default;
        }

        // Matching is an exact, case-sensitive lookup of FullName, and a method with no class is
        // never skipped.
        if (method.Class != null && ignorableTypes.ContainsKey(method.Class.FullName))
        {
            //Return a "skip" value to say that we can avoid processing the method
            return MethodFilterResult.DoNotProcess;
        }

        return MethodFilterResult.Default;
    }

    public bool Enabled
    {
        get
        {
            return this.updatedLocalizedExceptionMethods;
        }
        set
        {
            this.updatedLocalizedExceptionMethods = value;
        }
    }

    #endregion
}
