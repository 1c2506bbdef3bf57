/*
 * Presents a method as seen inside a constructed generic type by wrapping another method reference
 * and a TypeArgumentList whose Bindings map type parameters to the arguments in use. The return
 * type, parameters, overrides and code sequence come from the wrapped method on first read, with
 * each IBindableType rebound through those bindings, and are then cached. Instantiating the
 * method's own type parameters gives a new MethodInstantiation over the instantiated method, which
 * records this one as its origin. Token, access and generic queries follow that chain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;

internal sealed class MethodInstantiation : IMethodReference, IMethodImplementation, IGenericDefinition<IMethodReference>,
    IGenericType<IMethodReference>, IDerivedFrom<IMethodReference>, ISymbolTokenHolder, IClassMethod, IDescribedObject, IModifiers
{
    private readonly TypeArgumentList typeInstance;
    /// <summary>
    /// wrappedMethodInfo supplies the name, signature and code, while baseMethodInfo backs
    /// DerivesFrom, SymbolToken, IsGeneric and Access. The public constructor makes them the same
    /// object, and the private one points baseMethodInfo at the MethodInstantiation that created
    /// this one.
    /// </summary>
    private readonly IMethodReference wrappedMethodInfo;
    private readonly IMethodReference baseMethodInfo;
    private IEnumerable<IVariable> parameters;
    private IType returns;
    private List<IMethodReference> overrides;
    private ICodeSequence sequencePoints;

    public MethodInstantiation(TypeArgumentList typeInstance, IMethodReference baseMethod)
    {
        this.typeInstance = typeInstance;
        this.wrappedMethodInfo = baseMethod;
        baseMethodInfo = baseMethod;
    }

    MethodInstantiation(TypeArgumentList typeInstance, IMethodReference baseMethod, IMethodReference derivesFrom)
        : this(typeInstance, baseMethod)
    {
        baseMethodInfo = derivesFrom;
    }

    public IType MemberOf
    {
        get { return typeInstance; }
    }

    public string MethodName
    {
        get { return wrappedMethodInfo.MethodName; }
    }

    public IType ReturnType
    {
        get
        {
            if (returns == null)
            {
                // If substitution throws after the wrapped return type was stored, the catch
                // clears the field so the unsubstituted type is not cached.
                try
                {
                    returns = wrappedMethodInfo.ReturnType;

                    // if returns is a replacable type parameter
                    if (returns is IBindableType)
                    {
                        // A null substitution keeps the wrapped return type unchanged.
                        var r = ((IBindableType)returns).TypeByBindingParameters(typeInstance.Bindings);
                        if (r != null)
                            returns = r;
                    }
                }
                catch
                {
                    returns = null;
                    throw;
                }
            }
            return returns;
        }
    }

    public IEnumerable<IVariable> Parameters
    {
        get
        {
            if (parameters == null)
            {
                try
                {
                    // unwrapped records whether any type actually changed. If none did, the
                    // wrapped method's own sequence is returned rather than the copy. For example,
                    // (int, string) is reused, while (T, string) rebound to (int, string) gets the
                    // new list.
                    bool unwrapped = false;
                    List<IVariable> unwrappedParams = new List<IVariable>();
                    foreach (IVariable v in wrappedMethodInfo.Parameters)
                    {
                        if (v.BaseType is IBindableType)
                        {
                            IType newParamType =
                                ((IBindableType)v.BaseType).TypeByBindingParameters(typeInstance.Bindings);
                            // A null or identical substitution keeps the original variable object.
                            if (newParamType != null && !newParamType.Equals(v.BaseType))
                            {
                                unwrappedParams.Add(v.NewVariableByBindingType(newParamType));
                                unwrapped = true;
                            }
                            else
                            {
                                unwrappedParams.Add(v);
                            }
                        }
                        else
                        {
                            unwrappedParams.Add(v);
                        }
                    }

                    if (!unwrapped)
                    {
                        parameters = wrappedMethodInfo.Parameters;
                    }
                    else
                    {
                        parameters = unwrappedParams;
                    }
                }
                catch
                {
                    parameters = null;
                    throw;
                }
            }
            return parameters;
        }
    }

    /// <summary>
    /// Needs the same wrapped method and the same type instance, the same two values GetHashCode
    /// combines.
    /// </summary>
    public bool Equals(IMethodReference method)
    {
        MethodInstantiation toCompare = method as MethodInstantiation;
        if (toCompare == null)
            return false;

        if (!toCompare.wrappedMethodInfo.Equals(wrappedMethodInfo))
            return false;

        if (!toCompare.typeInstance.Equals(typeInstance))
            return false;

        return true;
    }

    public MethodFlags Flags
    {
        get
        {
            // Only the Cecil-read models and other instantiations carry flags.
            ImportedMethodModel imported = wrappedMethodInfo as ImportedMethodModel;
            if (imported != null)
                return imported.Flags;
            MethodInstantiation instantiation = wrappedMethodInfo as MethodInstantiation;
            return instantiation != null ? instantiation.Flags : MethodFlags.NONE;
        }
    }

    public IEnumerable<IMethodReference> Overrides
    {
        get
        {
            // Each overridden method whose owner is bindable is rebound to this type instance, and
            // the others are kept as they are. A null from the wrapped method is not cached, so it
            // is asked again on the next read.
            if (overrides == null)
            {
                IEnumerable<IMethodReference> methodOverrides = wrappedMethodInfo.Overrides;
                if (methodOverrides == null)
                    return null;

                overrides = new List<IMethodReference>();
                foreach (IMethodReference method in methodOverrides)
                {
                    IBindableType bindable = method.MemberOf as IBindableType;
                    if (bindable == null)
                        overrides.Add(method);
                    else                        
                        overrides.Add(bindable.MethodByBindingParameters(method, typeInstance.Bindings));
                }
            }
            return overrides;
        }
    }

    public string Name
    {
        get { return wrappedMethodInfo.Name; }
    }

    public ICodeSequence Sequence
    {
        get
        {
            if (sequencePoints != null)
                return sequencePoints;
            IMethodImplementation code = wrappedMethodInfo as IMethodImplementation;
            if (code != null)
            {
                ICodeSequence c = code.Sequence;
                if (c == null)
                    return null;
                // Bindings and TypeForMethod are written on the clone rather than on the sequence
                // the wrapped method returned.
                c = c.Clone();

                // With no existing bindings, the type instance's bindings are used directly.
                // Otherwise each existing value that is bindable is rebound through this
                // instance's bindings, and other values are copied as they are. Type-instance keys
                // are then added only where missing, so existing keys win.
                IDictionary<IType, IType> rewrittenTypeBindings = typeInstance.Bindings;

                if (c.TypeBindings != null)
                {
                    rewrittenTypeBindings = new Dictionary<IType, IType>();
                    foreach (KeyValuePair<IType, IType> binding in c.TypeBindings)
                    {
                        IBindableType replacable = binding.Value as IBindableType;
                        if (replacable != null)
                            rewrittenTypeBindings[binding.Key] = replacable.TypeByBindingParameters(typeInstance.Bindings) ?? binding.Value;
                        else
                            rewrittenTypeBindings[binding.Key] = binding.Value;

                    }
                    foreach (KeyValuePair<IType, IType> binding in typeInstance.Bindings)
                    {
                        if (!rewrittenTypeBindings.ContainsKey(binding.Key))
                            rewrittenTypeBindings[binding.Key] = binding.Value;
                    }
                }
                c.TypeBindings = rewrittenTypeBindings;
                c.TypeForMethod = typeInstance;
                // A missing sequence or a wrapped method without IMethodImplementation leaves
                // nothing cached.
                return sequencePoints = c;
            }
            return null;
        }
    }

    public bool HasImplementation
    {
        get
        {
            IMethodImplementation c = wrappedMethodInfo as IMethodImplementation;
            return c != null && c.HasImplementation;
        }
    }

    /// <summary>
    /// Instantiates the wrapped method and wraps the result with the same type instance, passing
    /// this as its origin. A non-generic wrapped method gives back this, and a null instantiation
    /// gives null.
    /// </summary>
    public IMethodReference InstanceByBindingTypes(IDictionary<IType, IType> bindings)
    {
        IGenericDefinition<IMethodReference> recv = wrappedMethodInfo as IGenericDefinition<IMethodReference>;
        if (recv == null)
            return this;

        IMethodReference m = recv.InstanceByBindingTypes(bindings);
        if (m == null)
            return null;

        return new MethodInstantiation(typeInstance, m, this);
    }

    public int NumberOfTypeParameters
    {
        get
        {
            IGenericDefinition<IMethodReference> recv = wrappedMethodInfo as IGenericDefinition<IMethodReference>;
            if (recv == null)
                return 0;

            return recv.NumberOfTypeParameters;
        }
    }

    /// <summary>
    /// Same pattern as InstanceByBindingTypes, with type arguments given in order.
    /// </summary>
    public IMethodReference InstanceWithTypeParameters(IEnumerable<IType> parameters)
    {
        IGenericDefinition<IMethodReference> recv = wrappedMethodInfo as IGenericDefinition<IMethodReference>;
        if (recv == null)
            return this;

        IMethodReference m = recv.InstanceWithTypeParameters(parameters);
        if (m == null)
            return null;

        return new MethodInstantiation(typeInstance, m, this);
    }

    /// <summary>
    /// This is the wrapped method itself, unless the instance came from InstanceByBindingTypes or
    /// InstanceWithTypeParameters.
    /// </summary>
    public IMethodReference DerivesFrom
    {
        get
        {
            if (baseMethodInfo != null)
                return baseMethodInfo;
            return null;
        }
    }

    internal IMethodReference UnderlyingMethod
    {
        get { return wrappedMethodInfo; }
    }

    /// <summary>
    /// Reads baseMethodInfo, so an instance made from another MethodInstantiation asks that one,
    /// and the chain repeats until it reaches a method that is not an instantiation.
    /// </summary>
    public uint? SymbolToken
    {
        get
        {
            ISymbolTokenHolder tok = baseMethodInfo as ISymbolTokenHolder;
            if (tok != null)
                return tok.SymbolToken;
            return null;
        }
    }

    public bool IsOverride
    {
        get
        {
            IClassMethod icm = wrappedMethodInfo as IClassMethod;
            return (icm != null && icm.IsOverride);
        }
    }

    public IClass Class
    {
        get { return MemberOf as IClass; }
    }

    public IClass Returns
    {
        get { return ReturnType as IClass; }
    }

    IEnumerable<IClass> IClassMethod.Parameters
    {
        get
        {
            foreach (IVariable v in Parameters)
            {
                yield return v.BaseType as IClass;
            }
        }
    }

    /// <summary>
    /// Follows baseMethodInfo, whereas IsOverride reads the wrapped method.
    /// </summary>
    public bool IsGeneric
    {
        get
        {
            IClassMethod icm = baseMethodInfo as IClassMethod;
            return (icm != null && icm.IsGeneric);
        }
    }

    public bool IsAbstract
    {
        get
        {
            IClassMethod icm = wrappedMethodInfo as IClassMethod;
            return (icm != null && icm.IsAbstract);
        }
    }

    public bool IsStatic
    {
        get
        {
            IClassMethod icm = wrappedMethodInfo as IClassMethod;
            return (icm != null && icm.IsStatic);
        }
    }

    public AccessModifier Access
    {
        get
        {
        	IModifiers md = baseMethodInfo as IModifiers;
        	if (md != null) return md.Access;
        	return AccessModifier.Unknown;
        }
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as IMethodReference);
    }

    public override int GetHashCode()
    {
        return wrappedMethodInfo.GetHashCode() ^ typeInstance.GetHashCode();
    }

    /// <summary>
    /// Prints "Type::Name(P1, P2)" from the substituted parameters. Unlike ImportedMethodModel, it
    /// shows no return type and takes no lock.
    /// </summary>
    public override string ToString()
    {
        string signature = string.Format(CultureInfo.InvariantCulture, "{0}::{1}(", typeInstance.Name, Name);

        bool firstConsumed = true;
        foreach (IVariable param in Parameters)
        {
            if (!firstConsumed)
                signature += ", ";
            signature += param.BaseType.Name;

            firstConsumed = false;
        }
        signature += ")";
        return signature;
    }
}
