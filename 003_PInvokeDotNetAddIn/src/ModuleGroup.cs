/*
 * Groups function records by their module name so each module can be shown with its own functions.
 * GroupByModule makes one ModuleGroup per distinct Module value and appends each function to its
 * group, keeping input order within a group. The order of the groups in the result comes from the
 * Hashtable, not from the input.
 */
using System.Collections;

internal sealed class ModuleGroup {
    private readonly string moduleName;
    private ArrayList functions;

    public static ModuleGroup[] GroupByModule(PInvokeDotNetAddIn.PInvoke.FunctionInfo[] functions) {
        Hashtable modules = new Hashtable();
        ModuleGroup module;
        foreach (PInvokeDotNetAddIn.PInvoke.FunctionInfo function in functions) {
            // Keys use ordinary string equality, so "Kernel32" and "kernel32" form two groups; a
            // null Module throws, because Hashtable rejects null keys.
            if (!modules.ContainsKey(function.Module)) {
                modules.Add(function.Module, new ModuleGroup(function.Module));
            }
            module = modules[function.Module] as ModuleGroup;
            module.AddFunction(function);
        }
        // Example: A(kernel32), B(user32), C(kernel32) give two groups, with kernel32 holding [A,
        // C]; which group comes first is not fixed.
        return (ModuleGroup[])new ArrayList(modules.Values).ToArray(typeof(ModuleGroup));
    }
    
    public ModuleGroup(string moduleName) {
        this.moduleName = moduleName;
        this.functions = new ArrayList();
    }

    public void AddFunction(PInvokeDotNetAddIn.PInvoke.FunctionInfo function) {
        functions.Add(function);            
    }

    public PInvokeDotNetAddIn.PInvoke.FunctionInfo[] Functions {
        get { return (PInvokeDotNetAddIn.PInvoke.FunctionInfo[])functions.ToArray(typeof(PInvokeDotNetAddIn.PInvoke.FunctionInfo)); }
    }

    public int Count {
        get { return functions.Count; }
    }
    
    public string Name {
        get { return moduleName; }
    }
}
