/*
 * Groups function records by their Module value. GroupByModule keeps a hashtable from module name
 * to group: it creates a group the first time a module appears and appends every function to its
 * group. The groups come back in hashtable order, not input order, while functions inside a group
 * keep their input order.
 */
using System.Collections;
using PInvokeDotNetAddIn.PInvoke;

internal sealed class ModuleGroup
{
    private readonly string m_moduleName;
    private ArrayList m_functions;

    // Groups the functions by module into a collection of ModuleGroups
    public static ModuleGroup[] GroupByModule(FunctionInfo[] functions)
    {
        // Keys use ordinary string equality, so module names that differ only in case form
        // separate groups; a null Module makes ContainsKey throw ArgumentNullException.
        Hashtable moduleMap = new Hashtable();
			
        foreach(FunctionInfo info in functions)
        {
            if(!moduleMap.ContainsKey(info.Module))
            {
                moduleMap.Add(info.Module, new ModuleGroup(info.Module));
            }
            ModuleGroup holder =
                moduleMap[info.Module] as ModuleGroup;
            holder.AddFunction(info);
        }
        return (ModuleGroup[])(new ArrayList(moduleMap.Values)).ToArray(typeof(ModuleGroup));
    }

    public ModuleGroup(string moduleName)
    {
        m_moduleName = moduleName;
        m_functions = new ArrayList();
    }

    public void AddFunction(FunctionInfo function)
    {
        m_functions.Add(function);
    }
    public FunctionInfo[] Functions
    {
        get
        {
            // Each read copies the list into a new array, so changing the result does not change
            // the group.
            return (FunctionInfo[])m_functions.ToArray(typeof(FunctionInfo));
        }
    }
    public int FunctionCount
    {
        get
        {
            return m_functions.Count;
        }
    }

    public string ModuleName
    {
        get
        {
            return m_moduleName;
        }
    }
}
