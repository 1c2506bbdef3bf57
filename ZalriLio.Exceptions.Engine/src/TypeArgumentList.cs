/*
 * Models a constructed generic class: an open generic class (OpenGenericClass) with its type
 * arguments in order. Bindings map each class type parameter (!0, !1, ... keyed by position) to
 * its argument; the base type, interfaces and fields of the open class are rebound through them
 * and its methods are wrapped as MethodInstantiation members of this type. Two instances are equal
 * when their open classes and arguments are, so the resolver's Intern keeps one of each.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Mono.Cecil;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal sealed class TypeArgumentList : IType, IClass, IBindableType, IGenericInstance2<IType>, IDescribedObject, IModifiers, ISymbolTokenHolder
{
    private readonly OpenGenericClass generic;
    private readonly List<IType> arguments;
    private readonly Dictionary<IType, IType> bindings;
    /// <summary>
    /// The fields from baseType through name are filled on first use; null means not yet computed.
    /// </summary>
    private IType baseType;
    private List<IType> interfaces;
    private List<IVariable> fields;
    private List<IMethodReference> methods;
    private IEnumerable<IMethodOverrideMapping> implicitOverrides;
    /// <summary>
    /// A flag rather than a null test, so a null result from FindImplicitOverrides is kept too and
    /// not worked out again.
    /// </summary>
    private bool implicitOverridesCalculated;
    private string name;
    /// <summary>
    /// uint.MaxValue marks an identifier that TypeIdRegistry has not yet assigned.
    /// </summary>
    private uint typeIdentifier = uint.MaxValue;

    public TypeArgumentList(OpenGenericClass generic, IEnumerable<IType> arguments)
    {
        this.generic = generic;
        // The arguments are copied into a new list, so later changes to the caller's sequence do
        // not reach this type.
        this.arguments = new List<IType>(arguments);
        this.bindings = new Dictionary<IType, IType>();
        for (int i = 0; i < this.arguments.Count; i++)
        {
            // New parameter keys are made for each instance, so lookups rest on
            // GenericTypeParameter's own equality, not on reference. For example, arguments
            // (Int32, String) give !0→Int32 and !1→String.
            this.bindings[new GenericTypeParameter("!" + i, i)] = this.arguments[i];
        }
    }

    /// <summary>
    /// Resolves each Cecil argument in order through CecilClass.ResolveType, giving the list the
    /// constructor takes.
    /// </summary>
    internal static IEnumerable<IType> CreateTypeList(Mono.Collections.Generic.Collection<TypeReference> arguments, ITypeResolver resolver)
    {
        List<IType> types = new List<IType>(arguments.Count);
        foreach (TypeReference argument in arguments)
        {
            types.Add(CecilClass.ResolveType(argument, resolver));
        }
        return types;
    }

    /// <summary>
    /// A type that cannot take bindings, or a binding that yields null, comes back as the same
    /// object. Callers compare references to see whether anything was substituted.
    /// </summary>
    private static IType Bind(IType type, IDictionary<IType, IType> bindings)
    {
        IBindableType bindable = type as IBindableType;
        if (bindable == null)
        {
            return type;
        }
        IType bound = bindable.TypeByBindingParameters(bindings);
        return bound ?? type;
    }

    #region IGenericInstance2

    public IEnumerable<IType> TypeParameters
    {
        get { return arguments; }
    }

    public IGenericType<IType> Generic
    {
        get { return generic; }
    }

    public IDictionary<IType, IType> Bindings
    {
        get { return bindings; }
    }

    public IType DerivesFrom
    {
        get { return generic; }
    }

    #endregion

    #region IType

    public object Owner
    {
        get { return generic.Owner; }
    }

    /// <summary>
    /// Equal only to another TypeArgumentList with an equal open class and pairwise equal
    /// arguments. Two separately built List`1&lt;Int32&gt; are equal, but List`1&lt;Int32&gt; and
    /// List`1&lt;Int64&gt; are not.
    /// </summary>
    public bool Equals(IType type)
    {
        TypeArgumentList other = type as TypeArgumentList;
        if (other == null)
        {
            return false;
        }
        if (object.ReferenceEquals(this, other))
        {
            return true;
        }
        if (!generic.Equals(other.generic) || arguments.Count != other.arguments.Count)
        {
            return false;
        }
        for (int i = 0; i < arguments.Count; i++)
        {
            if (!arguments[i].Equals(other.arguments[i]))
            {
                return false;
            }
        }
        return true;
    }

    public IType BaseType
    {
        get
        {
            // When the open class has no base type, nothing is cached and null is returned on
            // every read.
            if (baseType == null && generic.BaseType != null)
            {
                baseType = Bind(generic.BaseType, bindings);
            }
            return baseType;
        }
    }

    public IEnumerable<IVariable> Fields
    {
        get
        {
            if (fields == null)
            {
                List<IVariable> list = new List<IVariable>();
                foreach (IVariable field in generic.Fields)
                {
                    // A field whose type binds to the same object is reused as it is. Only a field
                    // whose type changes gets a new variable carrying the bound type.
                    IType bound = Bind(field.BaseType, bindings);
                    list.Add(object.ReferenceEquals(bound, field.BaseType) ? field : field.NewVariableByBindingType(bound));
                }
                fields = list;
            }
            return fields;
        }
    }

    public IEnumerable<IType> Interfaces
    {
        get
        {
            if (interfaces == null)
            {
                List<IType> list = new List<IType>();
                foreach (IType implemented in generic.Interfaces)
                {
                    // Unlike fields, each interface is added just as Bind returns it, whether
                    // bound or not.
                    list.Add(Bind(implemented, bindings));
                }
                interfaces = list;
            }
            return interfaces;
        }
    }

    public IEnumerable<IMethodReference> Methods
    {
        get
        {
            if (methods == null)
            {
                List<IMethodReference> list = new List<IMethodReference>();
                foreach (IMethodReference method in generic.Methods)
                {
                    // Every method is wrapped, even one that mentions no type parameter, so this
                    // list holds only MethodInstantiation objects.
                    list.Add(new MethodInstantiation(this, method));
                }
                methods = list;
            }
            return methods;
        }
    }

    public IEnumerable<IMethodOverrideMapping> ImplicitOverrides
    {
        get
        {
            if (!implicitOverridesCalculated)
            {
                // Computed from this instance, not from the open class, and kept whether or not
                // the result is null.
                implicitOverrides = CecilClass.FindImplicitOverrides(this);
                implicitOverridesCalculated = true;
            }
            return implicitOverrides;
        }
    }

    public uint TypeIdentifier
    {
        get
        {
            if (typeIdentifier == uint.MaxValue)
            {
                typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
            }
            return typeIdentifier;
        }
    }

    /// <summary>
    /// Written as Cecil writes a generic instance, e.g. System.Collections.Generic.List`1&lt;System.Int32&gt;.
    /// </summary>
    public string Name
    {
        get
        {
            if (name == null)
            {
                // An argument that is an IClass contributes its FullName, so a constructed
                // argument nests its own brackets; other types give their Name. Dictionary`2 over
                // Int32 and List`1<String> gives
                // Dictionary`2<System.Int32,System.Collections.Generic.List`1<System.String>>.
                StringBuilder builder = new StringBuilder(generic.FullTypeName);
                builder.Append('<');
                for (int i = 0; i < arguments.Count; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(',');
                    }
                    IClass argumentClass = arguments[i] as IClass;
                    builder.Append(argumentClass != null ? argumentClass.FullName : arguments[i].Name);
                }
                builder.Append('>');
                name = builder.ToString();
            }
            return name;
        }
    }

    #endregion

    #region IBindableType

    public IType TypeByBindingParameters(IDictionary<IType, IType> newBindings)
    {
        // Binds each argument against the new bindings. If none changes by reference this same
        // instance is returned; otherwise the open class builds an instance from the bound list.
        // List`1<!0> with !0→Int32 yields List`1<Int32>, while List`1<Int32> returns itself.
        List<IType> bound = new List<IType>(arguments.Count);
        bool changed = false;
        foreach (IType argument in arguments)
        {
            IType newArgument = Bind(argument, newBindings);
            // Binding goes on after the first change, so the new list holds every argument bound.
            changed |= !object.ReferenceEquals(newArgument, argument);
            bound.Add(newArgument);
        }
        return changed ? generic.InstanceWithTypeParameters(bound) : this;
    }

    public IMethodReference MethodByBindingParameters(IMethodReference method, IDictionary<IType, IType> newBindings)
    {
        // The cast gives null when the rebound type is not a TypeArgumentList. Then, as when
        // nothing changed, the method comes back unchanged.
        TypeArgumentList boundType = TypeByBindingParameters(newBindings) as TypeArgumentList;
        if (boundType == null || object.ReferenceEquals(boundType, this))
        {
            return method;
        }
        MethodInstantiation instantiation = method as MethodInstantiation;
        // A method that is already an instantiation is unwrapped first, so the new wrapper sits on
        // the underlying method and not on another wrapper.
        return new MethodInstantiation(boundType, instantiation != null ? instantiation.UnderlyingMethod : method);
    }

    #endregion

    #region IClass

    public string FullName
    {
        get { return Name; }
    }

    public string AssemblyName
    {
        get { return generic.AssemblyName; }
    }

    public string PdbFilename
    {
        get { return generic.PdbFilename; }
    }

    /// <summary>
    /// Null when the bound base type is not an IClass.
    /// </summary>
    public IClass Superclass
    {
        get { return BaseType as IClass; }
    }

    /// <summary>
    /// Interfaces that are not IClass are skipped, so this can yield fewer entries than Interfaces.
    /// </summary>
    IEnumerable<IClass> IClass.Interfaces
    {
        get
        {
            foreach (IType implemented in Interfaces)
            {
                IClass implementedClass = implemented as IClass;
                if (implementedClass != null)
                {
                    yield return implementedClass;
                }
            }
        }
    }

    public bool IsSealed
    {
        get { return generic.IsSealed; }
    }

    public bool IsInterface
    {
        get { return generic.IsInterface; }
    }

    public bool IsAbstract
    {
        get { return generic.IsAbstract; }
    }

    /// <summary>
    /// Generic while an argument still is, e.g. List`1&lt;!0&gt;; List`1&lt;System.Int32&gt; is not.
    /// </summary>
    public bool IsGeneric
    {
        get
        {
            // Only arguments that are IClass are checked. An argument of any other kind never
            // makes this true.
            foreach (IType argument in arguments)
            {
                IClass argumentClass = argument as IClass;
                if (argumentClass != null && argumentClass.IsGeneric)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Builds a new list on each read, keeping only the wrappers that are IClassMethod.
    /// </summary>
    ICollection<IClassMethod> IClass.Methods
    {
        get
        {
            List<IClassMethod> list = new List<IClassMethod>();
            foreach (IMethodReference method in Methods)
            {
                IClassMethod classMethod = method as IClassMethod;
                if (classMethod != null)
                {
                    list.Add(classMethod);
                }
            }
            return list;
        }
    }

    /// <summary>
    /// Matches the exact name, so among overloads the first in Methods order wins. Throws
    /// MethodNotFoundException when none matches, and each lookup rebuilds the method list.
    /// </summary>
    public IClassMethod this[string methodName]
    {
        get
        {
            foreach (IClassMethod method in ((IClass)this).Methods)
            {
                if (method.Name == methodName)
                {
                    return method;
                }
            }
            throw new MethodNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.CannotFindMethodSignature, methodName));
        }
    }

    public AccessModifier Access
    {
        get { return generic.Access; }
    }

    public uint? SymbolToken
    {
        get { return generic.SymbolToken; }
    }

    #endregion

    public override bool Equals(object obj)
    {
        // Goes through the IType overload, so null or any object that is not a TypeArgumentList is
        // unequal.
        return Equals(obj as IType);
    }

    public override int GetHashCode()
    {
        // Folds each argument's hash in order into the open class's hash. Instances that Equals
        // accepts hash alike, and swapping two arguments usually changes the code.
        int code = generic.GetHashCode();
        foreach (IType argument in arguments)
        {
            code = code * 31 + argument.GetHashCode();
        }
        return code;
    }

    public override string ToString()
    {
        return Name;
    }
}
