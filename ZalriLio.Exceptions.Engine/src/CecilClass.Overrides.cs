using System.Collections.Generic;
using Mono.Cecil;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// The rest of CecilClass: the kind of the type, and the override tables built from the base types
/// and interfaces.
/// </summary>
internal partial class CecilClass
{
    public bool IsSealed
    {
        get { return definition.IsSealed; }
    }

    public bool IsInterface
    {
        get { return definition.IsInterface; }
    }

    public bool IsAbstract
    {
        get { return definition.IsAbstract; }
    }

    public bool IsGeneric
    {
        get { return definition.HasGenericParameters; }
    }

    /// <summary>
    /// True for a value type (struct or enum): such a class gets the ValueType marker, which is the
    /// ArrayInterfaceMarker, among its interfaces.
    /// </summary>
    internal bool IsArray()
    {
        return definition.IsValueType;
    }

    private sealed class OverrideMapping : IMethodOverrideMapping
    {
        private readonly IMethodReference interfaceMethod;
        private readonly IMethodReference concreteMethod;

        public OverrideMapping(IMethodReference interfaceMethod, IMethodReference concreteMethod)
        {
            this.interfaceMethod = interfaceMethod;
            this.concreteMethod = concreteMethod;
        }

        public IMethodReference InterfaceMethod
        {
            get { return interfaceMethod; }
        }

        public IMethodReference ConcreteMethod
        {
            get { return concreteMethod; }
        }
    }

    /// <summary>
    /// Whether a method takes a virtual slot another method may override: virtual methods of
    /// Cecil-read types (an instantiation asks the method it wraps); others are taken as virtual.
    /// </summary>
    private static bool IsVirtual(IMethodReference method)
    {
        MethodInstantiation instantiation = method as MethodInstantiation;
        if (instantiation != null)
        {
            return IsVirtual(instantiation.UnderlyingMethod);
        }
        ImportedMethodModel imported = method as ImportedMethodModel;
        if (imported != null)
        {
            return (imported.Flags & MethodFlags.VIRTUAL) != 0;
        }
        return true;
    }

    private static void AddInterfaces(IType type, List<IType> found)
    {
        IEnumerable<IType> implemented = type.Interfaces;
        if (implemented == null)
        {
            return;
        }
        foreach (IType interfaceType in implemented)
        {
            if (interfaceType != null && !found.Contains(interfaceType))
            {
                found.Add(interfaceType);
                AddInterfaces(interfaceType, found);
            }
        }
    }

    /// <summary>
    /// The interface methods a type implements implicitly: for each method of each interface of the
    /// type (and of its base types), the first method of the same signature found from the type up
    /// its base chain. A method named in an explicit override (a MethodImpl) is left out, as that
    /// method implements it already. Null when there is none.
    /// </summary>
    internal static List<IMethodOverrideMapping> FindImplicitOverrides(IType type)
    {
        IClass typeClass = type as IClass;
        if (typeClass != null && typeClass.IsInterface)
        {
            return null;
        }
        List<IType> interfaceTypes = new List<IType>();
        for (IType current = type; current != null; current = current.BaseType)
        {
            AddInterfaces(current, interfaceTypes);
        }
        if (interfaceTypes.Count == 0)
        {
            return null;
        }

        Dictionary<MethodSignature, IMethodReference> candidates = new Dictionary<MethodSignature, IMethodReference>();
        List<IMethodReference> explicitlyOverridden = new List<IMethodReference>();
        for (IType current = type; current != null; current = current.BaseType)
        {
            if (current.Methods == null)
            {
                continue;
            }
            foreach (IMethodReference method in current.Methods)
            {
                MethodSignature signature = new MethodSignature(method);
                if (!candidates.ContainsKey(signature))
                {
                    candidates[signature] = method;
                }
                CecilClass owner = current as CecilClass;
                ImportedMethodModel imported = method as ImportedMethodModel;
                if (owner != null && imported != null && imported.HasExplicitOverrides)
                {
                    IEnumerable<IMethodReference> overridden = method.Overrides;
                    if (overridden != null)
                    {
                        explicitlyOverridden.AddRange(overridden);
                    }
                }
            }
        }

        List<IMethodOverrideMapping> mappings = new List<IMethodOverrideMapping>();
        foreach (IType interfaceType in interfaceTypes)
        {
            if (interfaceType.Methods == null)
            {
                continue;
            }
            foreach (IMethodReference interfaceMethod in interfaceType.Methods)
            {
                if (explicitlyOverridden.Contains(interfaceMethod))
                {
                    continue;
                }
                IMethodReference concrete;
                if (candidates.TryGetValue(new MethodSignature(interfaceMethod), out concrete) && !concrete.MemberOf.Equals(interfaceType))
                {
                    mappings.Add(new OverrideMapping(interfaceMethod, concrete));
                }
            }
        }
        return mappings.Count == 0 ? null : mappings;
    }

    /// <summary>
    /// The virtual methods a subclass of baseType may override, by signature: the nearest method
    /// up the base chain wins, e.g. B.Foo() before A.Foo() when B derives from A.
    /// </summary>
    internal static Dictionary<MethodSignature, IMethodReference> CreateSignatureToMethodMap(IType baseType)
    {
        Dictionary<MethodSignature, IMethodReference> map = new Dictionary<MethodSignature, IMethodReference>();
        for (IType current = baseType; current != null; current = current.BaseType)
        {
            if (current.Methods == null)
            {
                continue;
            }
            foreach (IMethodReference method in current.Methods)
            {
                if (!IsVirtual(method))
                {
                    continue;
                }
                MethodSignature signature = new MethodSignature(method);
                if (!map.ContainsKey(signature))
                {
                    map[signature] = method;
                }
            }
        }
        return map;
    }
}
