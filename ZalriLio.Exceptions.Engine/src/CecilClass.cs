/*
 * Wraps a Mono.Cecil TypeDefinition as the program's type model and turns Cecil type and method
 * references into model objects. Base type, interfaces, fields and methods are read from the
 * definition on first access and cached in fields. The static ResolveType maps each kind of Cecil
 * TypeReference to a model type, and ResolveMethodInType binds the declaring type's generic
 * parameters before looking up a method signature in the type and then up its base chain. Two
 * instances are equal when their assembly name, full type name and resolver match, and GetHashCode
 * hashes the first two.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mono.Cecil;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal partial class CecilClass : ILoadedType, IType, IClass, IDescribedObject, IModifiers, ISymbolTokenHolder
{
    /// <summary>
    /// The Cecil definition every member reads from; its FullName, with assemblyName and
    /// typeResolver, makes the identity used by both Equals overloads.
    /// </summary>
    private readonly TypeDefinition definition;
    private readonly ITypeResolver typeResolver;
    /// <summary>
    /// Lazy caches for BaseType, Interfaces, Methods and Fields; null means the list or type has
    /// not been built yet.
    /// </summary>
    private IType baseType;
    private List<IType> interfaces;
    private List<IMethodReference> methods;
    private List<IVariable> fields;

    /// <summary>
    /// Interned full assembly name, so the == comparisons in Equals compare equal strings.
    /// </summary>
    private readonly string assemblyName;

    /// <summary>
    /// Holds the result of FindImplicitOverrides, which may be null when there are none.
    /// </summary>
    private List<IMethodOverrideMapping> implicitOverrides;

    /// <summary>
    /// Signature-to-method map of the base chain, built by Overrides().
    /// </summary>
    private Dictionary<MethodSignature, IMethodReference> overrides;

    /// <summary>
    /// Needed because implicitOverrides may legitimately be null, so null cannot mean "not
    /// computed".
    /// </summary>
    private bool implicitOverridesCalculated = false;

    /// <summary>
    /// -1 means not yet computed; GetHashCode maps a real result of -1 to 0 so the sentinel stays
    /// unique.
    /// </summary>
    private int hashCode = -1;

    /// <summary>
    /// uint.MaxValue means no identifier has been fetched from TypeIdRegistry yet.
    /// </summary>
    private uint typeIdentifier = uint.MaxValue;

    /// <summary>
    /// Handed to each MethodCollectionWrapper built by IClass.Methods.
    /// </summary>
    private readonly object methodsLock = new object();

    /// <summary>
    /// Takes the assembly name as given; ResolveType uses this for placeholder types whose
    /// definition has no module.
    /// </summary>
    internal CecilClass(TypeDefinition definition, ITypeResolver typeResolver, string assemblyName)
    {
        this.definition = definition;
        this.typeResolver = typeResolver;
        this.assemblyName = assemblyName;
    }

    /// <summary>
    /// Derives the assembly name from the definition's module and interns it.
    /// </summary>
    internal CecilClass(TypeDefinition definition, ITypeResolver typeResolver)
        : this(definition, typeResolver, string.Intern(definition.Module.Assembly.Name.FullName))
    {
    }

    /// <summary>
    /// Tests the reference against each Cecil reference kind in turn and builds the matching model
    /// type, recursing on element types; a plain named type is looked up through the resolver, and
    /// when that fails a placeholder class is made.
    /// </summary>
    internal static IType ResolveType(TypeReference reference, ITypeResolver routeFinder)
    {
        // Cecil 0.11 gives void as a reference to System.Void where older versions gave null.
        if (reference == null || reference.MetadataType == MetadataType.Void)
        {
            // A null or void reference maps to the TypeCatalog instance; ResolveMethodInType later
            // turns that into a null return type.
            return TypeCatalog.GetInstance();
        }

        IMetadataScope scope;

        try
        {
            scope = reference.Scope;
        }
            // When a reference is to a ModuleDefinition, not an AssemblyDefinition, Mono's Cecil
            // returns a reference to the (non-existant) assembly corresponding to this module
            // which can cause it to throw a NullReferenceException
        catch (NullReferenceException)
        {
            scope = null;
        }

        // Only an AssemblyNameReference scope names another assembly; otherwise the type lives in
        // the reference's own module, which is used for the assembly name at the end.
        var assemblyNameReference = scope as AssemblyNameReference;

        ModuleDefinition module = (assemblyNameReference == null)
            ? reference.Module
            : null;

        // For a reference such as List<int>, the open List`1 is resolved first and must be an
        // IGenericType; it is then instantiated with the resolved arguments. A non-generic result
        // throws InvalidOperationException, and a null one throws TypeNotFoundException.
        var genericInstanceType = reference as GenericInstanceType;
        if (genericInstanceType != null)
        {
            IType t = ResolveType(genericInstanceType.ElementType, routeFinder);
            var genericType = t as IGenericType<IType>;
            if (genericType != null)
            {
                return genericType.InstanceWithTypeParameters(TypeArgumentList.CreateTypeList(genericInstanceType.GenericArguments, routeFinder));
            }
            if (t != null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.GenericInstanceOfNonClassType, t.Name));
            }

            throw new TypeNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.CannotFindReferencedGeneric, reference.FullName));
        }

        // An array model gets the resolved element type, System.Array from the core assembly, its
        // rank from the dimension count, the Int32 value type and the generic IList type.
        var arrayType = reference as ArrayType;
        if (arrayType != null)
        {
            var genericIListType = routeFinder.GenericIListType as IGenericType<IType>;
            return new ArrayElementType(ResolveType(arrayType.ElementType, routeFinder), routeFinder.TypeWithName("System.Array", routeFinder.CoreAssembly), arrayType.Dimensions.Count, routeFinder.ValueType(TypeCategory.Int32), genericIListType, routeFinder);
        }

        var byReferenceType = reference as ByReferenceType;
        if (byReferenceType != null)
        {
            // A by-reference type without an element type becomes a reference to the TypeCatalog
            // instance.
            if (byReferenceType.ElementType == null)
            {
                return new ReferenceTypeModel(TypeCatalog.GetInstance());
            }
            return new ReferenceTypeModel(ResolveType(byReferenceType.ElementType, routeFinder));
        }

        var pointerType = reference as PointerType;
        if (pointerType != null)
        {
            return new PointerTypeModel(ResolveType(pointerType.ElementType, routeFinder));
        }

        // Generic parameters keep only their name and position; which class is built depends on
        // whether a type or a method owns the parameter.
        var parameter = reference as GenericParameter;
        if (parameter != null)
        {
            if (parameter.Owner is TypeReference)
            {
                return new GenericTypeParameter(parameter.FullName, parameter.Position);
            }
            if (parameter.Owner is MethodReference)
            {
                return new GenericMethodParameter(((TypeReference) parameter).FullName, parameter.Position);
            }
            throw new InvalidOperationException(ExceptionMessages.ParameterOwnerIsNeitherTypeNorMethod);
        }
        // Pinned and modifier types resolve to their element type, so the modifier is dropped.
        var pinnedType = reference as PinnedType;
        if (pinnedType != null)
        {
            return ResolveType(pinnedType.ElementType, routeFinder);
        }
        var requiredModifierType = reference as IModifierType;
        if (requiredModifierType != null)
        {
            return ResolveType(requiredModifierType.ElementType, routeFinder);
        }
        // Every function pointer becomes a pointer to the TypeCatalog instance, whatever its
        // signature.
        var functionPointerType = reference as FunctionPointerType;
        if (functionPointerType != null)
        {
            return new PointerTypeModel(TypeCatalog.GetInstance());
        }
        // The assembly name comes from the assembly reference, else from the module's assembly,
        // else it is empty.
        string assemblyName = string.Intern((assemblyNameReference != null) ? assemblyNameReference.FullName : (module != null) ? module.Assembly.Name.FullName : "");
        IType type = routeFinder.TypeWithName(reference.FullName, assemblyName);
        if (type != null)
        {
            return type;
        }
        // A type of an assembly that isn't loaded comes back as a class that names itself and holds nothing.
        var named = new TypeDefinition(string.Empty, reference.FullName, TypeAttributes.Class);
        foreach (GenericParameter genericParameter in reference.GenericParameters)
        {
            named.GenericParameters.Add(new GenericParameter(genericParameter.Name, named));
        }
        return named.HasGenericParameters ? new OpenGenericClass(named, routeFinder, assemblyName) : new CecilClass(named, routeFinder, assemblyName);
    }

    /// <summary>
    /// Resolves the declaring type first, then finds the method within it.
    /// </summary>
    internal static IMethodReference ResolveMethod(MethodReference reference, ITypeResolver routeFinder)
    {
        IType objectType = ResolveType(reference.DeclaringType, routeFinder);
        return ResolveMethodInType(reference, objectType, routeFinder);
    }

    // Create an IMethodReference given a MethodReference object, a relevant IType and an ITypeResolver
    internal static IMethodReference ResolveMethodInType(MethodReference reference, IType objectType, ITypeResolver typeResolver)
    {
        // Method-level generic arguments (the string in Array.Empty<string>) are resolved now but
        // applied only after the method is found.
        IGenericInstance referenceGeneric = reference as IGenericInstance;

        bool referenceIsGeneric = false;
        IType[] typeParameters = null;

        if (referenceGeneric != null)
        {
            referenceIsGeneric = true;
            typeParameters = new IType[referenceGeneric.GenericArguments.Count];
            int counter = 0;
            foreach (TypeReference type in referenceGeneric.GenericArguments)
            {
                typeParameters[counter++] = ResolveType(type, typeResolver);
            }
        }

        // If the declaring type is Calligula.MultiStructPrimitive<long, bool, int>,
        // and the method is instance M(T1, T2, R), then the M method will be represented as R M(!0,!1,!2)
        // This is because the MemberReference.ContainsGenericParameters will be true (the parameters are of type
        // GenericParameter, referring to the 0th, 1st and 2nd generic parameters).

        // However, you cannot resolve the return type, or any of the parameters, by just the method definition.
        // The return type is R, and it means nothing without knowing that it is method parameter index 2 of
        // bool M<long, bool, int>(long, bool, int). We need to resolve this in context, so first of all we need
        // to track that any of the parameters, or the return type contains unresolvable information.
        bool unresolvedTypes = false;

        List<IType> parameters = new List<IType>();

        foreach (ParameterDefinition parameter in reference.Parameters)
        {
            TypeReference parameterType = parameter.ParameterType;

            // On the (!0, !1, !2) example, we would get parameterType as !0 as a generic parameter
            IType parameterReference = ResolveType(parameterType, typeResolver);
            parameters.Add(parameterReference);
            // An IBindableType is a generic parameter such as !0 that cannot be resolved without
            // the declaring type's arguments.
            if (parameterReference is IBindableType)
            {
                unresolvedTypes = true;
            }
        }


        TypeReference returnType = reference.ReturnType;
        IType genericReturnType = ResolveType(returnType, typeResolver);
        // Taken before the void check, so a bindable return type is still bound later.
        var returnReference = genericReturnType as IBindableType;
        // Void is kept as a null return type in the signature.
        if (genericReturnType is TypeCatalog)
        {
            genericReturnType = null;
        }

        if (returnReference != null)
        {
            unresolvedTypes = true;
        }


        // We have a number of unresolved types either in the parameters or the return type (or both)
        if (unresolvedTypes)
        {
            Dictionary<IType, IType> type_bindings = null;

            // Bindings come from objectType when it is an instantiated generic, otherwise from the
            // reference's declaring type; if neither is generic, no bindings are made and bindable
            // types stay unbound.
            IGenericInstance referenceType = reference.DeclaringType as IGenericInstance;
            IGenericInstance2<IType> resolvedType = objectType as IGenericInstance2<IType>;

            if (resolvedType != null)
            {
                type_bindings = new Dictionary<IType, IType>();
                int counter = 0;
                foreach (IType type in resolvedType.TypeParameters)
                {
                    // Keys are built as "!" plus the position, so the first argument binds to !0,
                    // the second to !1, and so on.
                    type_bindings[new GenericTypeParameter("!" + counter, counter)] = type;
                    counter++;
                }
            }
            else if (referenceType != null)
            {
                type_bindings = new Dictionary<IType, IType>();
                int counter = 0;
                foreach (TypeReference type in referenceType.GenericArguments)
                {
                    type_bindings[new GenericTypeParameter("!" + counter, counter)] = ResolveType(type, typeResolver);
                    counter++;
                }
            }


            // so instead of having R M(!0, !1, !2), where !0, !1 and !2 are meaningless outside the scope of the definition
            // we create a binding of type parameters, being everything relevant from the object type, or else the type reference
            // so { !0 -> long, !1 -> bool, !2 -> int }, that we can use on types like R

            // Note that the bindings are separate from the actual values in the type parameters (the map is type parameter index
            // to type, so in this case we have the pairs ( 0, long), ( 1, bool ), ( 2, int ).

            if (type_bindings != null)
            {
                // Each bindable parameter is replaced in place by its bound type; other parameters
                // keep their resolved type.
                for (int counter = 0; counter < parameters.Count; counter++)
                {
                    IBindableType param = parameters[counter] as IBindableType;
                    if (param != null)
                    {
                        parameters[counter] = param.TypeByBindingParameters(type_bindings);
                    }
                }

                if (returnReference != null)
                {
                    genericReturnType = returnReference.TypeByBindingParameters(type_bindings);
                }
            }
        }

        // Create the method signature (name, parameters and return type)
        MethodSignature signature = new MethodSignature(reference.Name, genericReturnType, parameters);
        // The signature lookup is done in objectType first.
        IMethodReference method = typeResolver.MethodWithSignatureInType(objectType, signature);

        if (method == null)
        {
            // If we still haven't found it, our last hope is the base classes
            var baseClass = objectType;
            // The base chain search starts at the base type, because objectType itself has already
            // been searched, and stops at the first match.
            baseClass = baseClass == null ? null : baseClass.BaseType;
            for (; baseClass != null && method == null; baseClass = baseClass.BaseType)
            {
                method = typeResolver.MethodWithSignatureInType(baseClass, signature);
            }

            if (method == null)
            {
                // With missing dependencies allowed, an UnresolvedMethodModel stands in for the
                // method, its parameters named by index; the flag value passed depends on
                // reference.HasThis.
                if (typeResolver.Options.AllowMissingDependencies)
                {
                    var parameterInfo = new List<IVariable>();
                    for (int i = 0; i < parameters.Count; ++i)
                    {
                        parameterInfo.Add(new ArrayIndexParameter(i, parameters[i]));
                    }
                    return new UnresolvedMethodModel(reference.Name,
                                                     objectType,
                                                     parameterInfo,
                                                     genericReturnType,
                                                     reference.HasThis ? 0x0 : 0x2,
                                                     typeResolver);
                }
                // Otherwise a method that no type in the chain declares throws
                // MethodNotFoundException.
                throw new MethodNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.CannotFindMethodSignature, reference));
            }
        }

        // if the reference is generic, i.e. System.Array.Empty<string>, this is where we resolve
        // the full M<string> parts
        if (referenceIsGeneric)
        {
            // typeParameters is set whenever referenceIsGeneric is, since both are assigned in the
            // same branch above.
            if (typeParameters == null)
            {
                throw new InvalidOperationException(ExceptionMessages.GenericReferenceWithoutActualParameters);
            }

            var genericMethod = method as IGenericType<IMethodReference>;
            if (genericMethod == null)
            {
                throw new InvalidOperationException(ExceptionMessages.MethodNotGenericMethod);
            }

            // Instantiates the found generic method with the method's own type arguments, so
            // Array.Empty becomes Empty<string>.
            method = genericMethod.InstanceWithTypeParameters(typeParameters);
        }

        return method;
    }

    public object Owner
    {
        get { return typeResolver; }
    }

    /// <summary>
    /// Uses the same rule as Equals(object): only another CecilClass with the same assembly name,
    /// full name and resolver is equal.
    /// </summary>
    public bool Equals(IType generalType)
    {
        CecilClass otherClass = generalType as CecilClass;

        if (otherClass == null)
        {
            return false;
        }

        return otherClass.assemblyName == assemblyName &&
               otherClass.definition.FullName == definition.FullName &&
               otherClass.typeResolver == typeResolver;
    }

    public IType BaseType
    {
        get
        {
            // No base type in metadata: an abstract type gets System.Object from the core
            // assembly, and any other type gets ObjectTypeFallback.
            if (baseType == null)
            {
                if (definition.BaseType == null)
                {
                    if (definition.IsAbstract)
                    {
                        baseType = typeResolver.TypeWithName("System.Object", typeResolver.CoreAssembly);
                    }
                    else
                    {
                        baseType = ObjectTypeFallback.GetInstance();
                    }
                }
                else
                {
                    baseType = ResolveType(definition.BaseType, typeResolver);
                }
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
                // Each Cecil field is wrapped by FieldHelper.Create, in definition order.
                fields = new List<IVariable>();

                foreach (FieldDefinition field in definition.Fields)
                {
                    fields.Add(FieldHelper.Create(field, typeResolver));
                }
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
                interfaces = new List<IType>();

                // Only direct interfaces are listed; FindImplicitOverrides walks them recursively.
                // Both markers are added only when the definition's interface collection is not
                // null.
                if (definition.Interfaces != null)
                {
                    foreach (InterfaceImplementation implementation in definition.Interfaces)
                    {
                        interfaces.Add(ResolveType(implementation.InterfaceType, typeResolver));
                    }

                    // Value types get the ArrayInterfaceMarker.
                    if (IsArray())
                    {
                        interfaces.Add(ArrayInterfaceMarker.GetInstance());
                    }

                    // Only the open System.Nullable`1 definition gets the NullableInterfaceMarker.
                    if (definition.FullName.Equals("System.Nullable`1"))
                    {
                        interfaces.Add(NullableInterfaceMarker.GetInstance());
                    }
                }
            }
            return interfaces;
        }
    }

    /// <summary>
    /// Picks the wrapper by the first matching test: generic methods become GenericMethodInstance
    /// even when abstract, other non-abstract methods become MethodImplementation, and abstract
    /// ones become ImportedMethodModel. Needs the methods list to exist already, which Methods
    /// creates first.
    /// </summary>
    private void AddMethod(MethodDefinition method)
    {
        if (method.GenericParameters != null && method.GenericParameters.Count > 0)
        {
            methods.Add(new GenericMethodInstance(method, typeResolver, this));
        }
        else if ((method.Attributes & MethodAttributes.Abstract) == 0)
        {
            methods.Add(new MethodImplementation(method, typeResolver, this));
        }
        else
        {
            methods.Add(new ImportedMethodModel(method, typeResolver, this));
        }
    }

    public IEnumerable<IMethodReference> Methods
    {
        get
        {
            if (methods == null)
            {
                methods = new List<IMethodReference>();
                // Methods are added in definition order, which the name indexer relies on.
                foreach (MethodDefinition method in definition.Methods)
                {
                    AddMethod(method);
                }
            }

            return methods;
        }
    }

    public IEnumerable<IMethodOverrideMapping> ImplicitOverrides
    {
        get
        {
            if (implicitOverridesCalculated)
            {
                return implicitOverrides;
            }
            // The flag is set before computing, so FindImplicitOverrides runs once per instance
            // and a null result is cached too.
            implicitOverridesCalculated = true;

            implicitOverrides = FindImplicitOverrides(this);
            return implicitOverrides;
        }
    }

    public string Name
    {
        get { return definition.FullName; }
    }

    public uint TypeIdentifier
    {
        get
        {
            if (typeIdentifier == uint.MaxValue)
            {
                // The registry gives the identifier, which is then kept so the registry is asked
                // once per instance.
                typeIdentifier = TypeIdRegistry.GetOrAssignId(this);
            }

            return typeIdentifier;
        }
    }

    public string FullTypeName
    {
        get
        {
            return definition.FullName;
        }
    }

    public string FullAssemblyName
    {
        get { return assemblyName; }
    }

    public override bool Equals(object obj)
    {
        CecilClass otherClass = obj as CecilClass;

        if (otherClass == null)
        {
            return false;
        }

        return otherClass.assemblyName == assemblyName &&
               otherClass.definition.FullName == definition.FullName &&
               otherClass.typeResolver == typeResolver;
    }

    /// <summary>
    /// Hashes only assembly name and full name (not the resolver), so objects that Equals treats as
    /// equal always hash alike. For example, a computed sum of -1 is stored as 0.
    /// </summary>
    public override int GetHashCode()
    {
        if (hashCode == -1)
        {
            // Integer overflow wraps here, because C# arithmetic is unchecked by default.
            hashCode = assemblyName.GetHashCode() + 29*definition.FullName.GetHashCode();

            if (hashCode == -1)
            {
                hashCode = 0;
            }
        }

        return hashCode;
    }

    protected ITypeResolver TypeResolver()
    {
        return typeResolver;
    }

    /// <summary>
    /// Built from the base type on first call. When BaseType is null the null result is not stored,
    /// so each later call checks again.
    /// </summary>
    internal IDictionary<MethodSignature, IMethodReference> Overrides()
    {
        return overrides ?? (overrides = (BaseType == null)
            ? null
            : CreateSignatureToMethodMap(BaseType));
    }

    internal TypeDefinition Definition()
    {
        return definition;
    }

    internal static AccessModifier AccessFromAttributes(TypeAttributes attributes)
    {

        // Only the visibility bits are compared: nested private maps to NotPublic, and both
        // top-level NotPublic and any unlisted value map to Assembly.
        switch (attributes & TypeAttributes.VisibilityMask)
        {
            case TypeAttributes.NestedPrivate:
                {
                    return AccessModifier.NotPublic;
                }
            case TypeAttributes.NestedFamANDAssem:
                {
                    return AccessModifier.FamilyANDAssembly;
                }
            case TypeAttributes.NestedFamORAssem:
                {
                    return AccessModifier.FamilyORAssembly;
                }
            case TypeAttributes.NestedAssembly:
                {
                    return AccessModifier.Assembly;
                }
            case TypeAttributes.NestedPublic:
                {
                    return AccessModifier.NestedPublic;
                }
            case TypeAttributes.NestedFamily:
                {
                    return AccessModifier.Family;
                }
            case TypeAttributes.Public:
                {
                    return AccessModifier.Public;
                }
            case TypeAttributes.NotPublic:
                {
                    return AccessModifier.Assembly;
                }
            default:
                {
                    return AccessModifier.Assembly;
                }
        }
    }

    public AccessModifier Access
    {
        get
        {
            // Computed from the attributes on every read, without caching.
            AccessModifier modifier = AccessFromAttributes(definition.Attributes);
            return modifier;
        }
    }

    public string FullName
    {
        get
        {
            string fullName;
            // SyncLock is static, so this read is serialized with every other CecilClass member
            // that locks it.
            lock (SyncLock)
            {
                fullName = definition.FullName;
            }
            return fullName;
        }
    }

    ICollection<IClassMethod> IClass.Methods
    {
        get
        {
            ICollection<IClassMethod> methodCollection;
            lock (SyncLock)
            {
                // A new wrapper is made on each read, sharing this instance's methodsLock.
                methodCollection = new MethodCollectionWrapper(Methods, methodsLock);
            }
            return methodCollection;
        }
    }

    /// <summary>
    /// Returns the first method with the given name in definition order, so of several overloads
    /// only the earliest is found; throws MethodNotFoundException when none matches.
    /// </summary>
    public IClassMethod this[string methodName]
    {
        get
        {
            lock (SyncLock)
            {
                foreach (IClassMethod method in ((IClass) this).Methods)
                {
                    if (method.Name == methodName)
                    {
                        return method;
                    }
                }
                throw new MethodNotFoundException(string.Format(CultureInfo.InvariantCulture, ExceptionMessages.CannotFindMethodSignature, methodName));
            }
        }
    }

    public string AssemblyName
    {
        get
        {
            string assemblyNameCopy;
            lock (SyncLock)
            {
                assemblyNameCopy = assemblyName;
            }
            return assemblyNameCopy;
        }
    }

    public string PdbFilename
    {
        // The resolver maps this type's assembly name to a PDB file name.
        get { return typeResolver.PdbFilenameForAssemblyName(assemblyName); }
    }

    public IClass Superclass
    {
        // Null when the base type is not an IClass.
        get { return (BaseType as IClass); }
    }

    /// <summary>
    /// Yields lazily and skips any interface entry that is not an IClass.
    /// </summary>
    IEnumerable<IClass> IClass.Interfaces
    {
        get
        {
            if (Interfaces != null)
            {
                foreach (IType type in Interfaces)
                {
                    IClass iClass = type as IClass;
                    if (iClass != null)
                    {
                        yield return iClass;
                    }
                }
            }
        }
    }

    public uint? SymbolToken
    {
        // The definition's metadata token as a number; it is never null here.
        get { return definition.MetadataToken.ToUInt32(); }
    }

    public override string ToString()
    {
        return Name;
    }

    /// <summary>
    /// One lock shared by all CecilClass instances, used by FullName, AssemblyName, IClass.Methods
    /// and the name indexer.
    /// </summary>
    internal static readonly object SyncLock = new object();
}
