/*
 * Models a method read from assembly metadata through Mono.Cecil and turns the raw definition into
 * the analyser's own type, parameter and override objects. The return type, parameters, overrides
 * and hash code are each resolved through the resolver on first read and then cached in fields.
 * Equality and hashing are built from the declaring type, name, return type and parameter types.
 * The override search uses this method's own return type and parameters as the signature it looks
 * for. Class and ToString hold the shared CecilClass.SyncLock.
 */
using System.Collections.Generic;
using System.Globalization;
using Mono.Cecil;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;
using ZalriLio.Exceptions.Strings;

internal class ImportedMethodModel : IMethodReference, IClassMethod, IDescribedObject, IModifiers, ISymbolTokenHolder {
    protected MethodDefinition cecilMethod;
    protected ITypeResolver resolver;
    protected CecilClass declaringType;
    private List<IVariable> parameters;
    private List<IMethodReference> overrides;
    private IType returns;
    /// <summary>
    /// Cached result of GetHashCode. Zero means not yet computed, so a method whose hash really is
    /// 0 recomputes it on every call.
    /// </summary>
    private int hashCode;

    public ImportedMethodModel(MethodDefinition definition, ITypeResolver resolver, CecilClass type) {
        this.cecilMethod = definition;
        this.resolver = resolver;
        this.declaringType = type;
    }

    public IType MemberOf {
        get { return declaringType; }
    }

    public virtual IType ReturnType {
        get {
            if (returns == null)
                returns = CecilClass.ResolveType(cecilMethod.ReturnType, resolver);
            
            // A TypeCatalog result is cached but still reported as null, the same as an unresolved
            // type. ToString prints null as void.
            if (returns == null || returns is TypeCatalog)
                return null;

            return returns;
        }
    }

    public virtual IEnumerable<IVariable> Parameters {
        get {
            if (parameters == null) {
                // Each parameter is wrapped with its zero-based position and resolved type only.
                // For example, (string s, int n) becomes index 0 of string and index 1 of int, and
                // the names are dropped.
                parameters = new List<IVariable>(cecilMethod.Parameters.Count);
                int index = 0;
                foreach (ParameterDefinition param in cecilMethod.Parameters) {
                    parameters.Add(
                        new ArrayIndexParameter(index++, CecilClass.ResolveType(param.ParameterType, resolver)));
                }
            }
            return parameters;
        }
    }

    /// <summary>
    /// Equal only to another ImportedMethodModel with the same metadata row number, name, declaring
    /// TypeIdentifier, return TypeIdentifier and parameter types in order. Any other
    /// IMethodReference kind, including MethodInstantiation, compares unequal.
    /// </summary>
    public bool Equals(IMethodReference method) {
        ImportedMethodModel toCompare = method as ImportedMethodModel;
        if (toCompare == null)
            return false;

        if (object.ReferenceEquals(this, toCompare))
            return true;

        if (toCompare.cecilMethod.MetadataToken.RID != cecilMethod.MetadataToken.RID)
            return false;

        if (cecilMethod.Name != toCompare.cecilMethod.Name)
            return false;

        if (declaringType.TypeIdentifier != toCompare.declaringType.TypeIdentifier)
            return false;

        // A void or unresolved return on only one side makes the methods unequal.
        IType myReturn = ReturnType;

        //if both are null or non-null
        if (myReturn == null && myReturn != toCompare.ReturnType)
            return false;
        if (toCompare.ReturnType == null && myReturn != null)
            return false;
        //if both non-null, also compare their type to see if they are "equal"
        if (myReturn != null && myReturn.TypeIdentifier != toCompare.ReturnType.TypeIdentifier)
            return false;

        // The two lists are walked in step, so a length difference shows as one enumerator ending
        // first. For example, (int) against (int, int) fails on the second MoveNext.
        IEnumerator<IVariable> thisParam = Parameters.GetEnumerator(), compareParam = toCompare.Parameters.GetEnumerator();
        while (true) {
            bool thisHasNext = thisParam.MoveNext();
            bool compareHasNext = compareParam.MoveNext();
            //if inconsistent # params, this and compare must be unequal
            if (thisHasNext != compareHasNext)
                return false;
            //we've exhausted the params -- methods are equal
            if (!thisHasNext)
                break;
            //as well as names, the param types must be compare too
            if (!object.Equals(thisParam.Current.BaseType, compareParam.Current.BaseType))
                return false;
        }

        return true;
    }

    /// <summary>
    /// STATIC and INSTANCE are chosen from the same test, so every result carries exactly one of
    /// them. For example, a virtual sealed instance method gives VIRTUAL | FINAL | INSTANCE.
    /// </summary>
    public MethodFlags Flags {
        get {
            return
                (cecilMethod.IsAbstract ? MethodFlags.ABSTRACT : MethodFlags.NONE) |
                    (cecilMethod.IsVirtual ? MethodFlags.VIRTUAL : MethodFlags.NONE) |
                    (cecilMethod.IsFinal ? MethodFlags.FINAL : MethodFlags.NONE) |
                    (cecilMethod.IsStatic ? MethodFlags.STATIC : MethodFlags.INSTANCE);
        }
    }

    /// <summary>
    /// Gathers explicit overrides from metadata plus the implicit one from the declaring type's
    /// table. An empty cached list is reported as null, so callers test only for null.
    /// </summary>
    public IEnumerable<IMethodReference> Overrides {
        get {
            if (overrides != null)
                return overrides.Count != 0 ? overrides : null;

            IDictionary<MethodSignature, IMethodReference> myOverrides = null;
            // A newslot method starts a fresh virtual slot (and a non-virtual one has none), so the
            // declaring type's table is consulted only for methods that may reuse an inherited slot.
            if (cecilMethod.IsVirtual && !cecilMethod.IsNewSlot)
                myOverrides = declaringType.Overrides();

            if ((cecilMethod.Overrides != null && cecilMethod.Overrides.Count > 0) || myOverrides != null) {
                List<IMethodReference> found = new List<IMethodReference>(cecilMethod.Overrides.Count);
                // first just make sure that everything
                // in the info is "understood"
                // dare I say it... resolved
                Queue<MethodReference> toBeResolved = new Queue<MethodReference>();
                foreach (MethodReference reference in cecilMethod.Overrides) {
                    toBeResolved.Enqueue(reference);
                }
                while (toBeResolved.Count > 0) {
                    MethodReference thisMethod = toBeResolved.Dequeue();
                    // Each explicit override is searched for by the referenced name, combined with
                    // this method's own return type and parameters. Failing to resolve the type or
                    // the method throws instead of skipping the entry.
                    IType overrideClass = CecilClass.ResolveType(thisMethod.DeclaringType, resolver);
                    if (overrideClass == null)
                        throw new TypeNotFoundException(ExceptionMessages.WarnBuilderPopulateMethod1);

                    IMethodReference overriddenMethod =
                        resolver.MethodWithSignatureInType(overrideClass,
                            new MethodSignature(thisMethod.Name, ReturnType, Parameters));
                    if (overriddenMethod == null)
                        throw new MethodNotFoundException(ExceptionMessages.WarnBuilderPopulateMethod2);

                    found.Add(overriddenMethod);
                }
                // then reverse-look the graph, adding anything between this method and the
                // overridden methods already grabbed above. e.g.

                // A::foo <- B::foo <- C::foo
                // if the setterrequests foo@A as the overriden method, we perform all
                // of the above instructions, adding A::foo to the list of overriden methods
                // then, we reverselook and add B::foo, C::foo
                if (myOverrides != null) {
                    MethodSignature sig = new MethodSignature(this);
                    IMethodReference derivedMethod;
                    if (myOverrides.TryGetValue(sig, out derivedMethod)) {
                        found.Add(derivedMethod);
                    }
                }
                overrides = found;
            }

            // When neither source exists, the field stays null and the whole search runs again on
            // the next read.
            if (overrides == null || overrides.Count == 0)
                return null;

            return overrides;
        }
    }

    public string MethodName {
        get { return cecilMethod.Name; }
    }

    public string Name {
        get { return cecilMethod.Name; }
    }

    public bool IsOverride {
        get {
            IEnumerable<IMethodReference> derived = Overrides;
            if (derived == null)
                return false;
            if (!derived.GetEnumerator().MoveNext())
                return false;
            return true;
        }
    }

    public virtual bool IsGeneric {
        get { return false; }
    }

    internal bool HasExplicitOverrides {
        get { return cecilMethod.HasOverrides; }
    }

    public bool IsAbstract {
        get { return cecilMethod.IsAbstract; }
    }

    public bool IsStatic {
        get { return cecilMethod.IsStatic; }
    }

    /// <summary>
    /// Returns the same field as MemberOf, but under the shared lock.
    /// </summary>
    public IClass Class {
        get {
            lock (CecilClass.SyncLock) {
                return declaringType;
            }
        }
    }

    /// <summary>
    /// These interface views give null wherever the return or a parameter type is not an IClass.
    /// </summary>
    IClass IClassMethod.Returns {
        get { return ReturnType as IClass; }
    }

    IEnumerable<IClass> IClassMethod.Parameters {
        get {
            foreach (IVariable v in Parameters) {
                yield return v.BaseType as IClass;
            }
        }
    }

    #region ISymbolTokenHolder Members

    public uint? SymbolToken {
        get { return cecilMethod.MetadataToken.ToUInt32(); }
    }

    #endregion

    /// <summary>
    /// Masking with MemberAccessMask drops flags such as Virtual or Static, so Public | Virtual |
    /// HideBySig maps to Public. A masked value with no case, such as CompilerControlled, gives
    /// Unknown.
    /// </summary>
    internal static AccessModifier ToAccessModifier(MethodAttributes attribs) {
        MethodAttributes maskAccess = attribs & MethodAttributes.MemberAccessMask;
        switch (maskAccess) {
            case MethodAttributes.Public:
                return AccessModifier.Public;

            case MethodAttributes.Assembly:
                return AccessModifier.Assembly;

            case MethodAttributes.Family:
                return AccessModifier.Family;

            case MethodAttributes.FamANDAssem:
                return AccessModifier.FamilyANDAssembly;

            case MethodAttributes.FamORAssem:
                return AccessModifier.FamilyORAssembly;

            case MethodAttributes.Private:
                return AccessModifier.NotPublic;

            default:
                return AccessModifier.Unknown;
        }
    }

    public AccessModifier Access {
        get { return ToAccessModifier(cecilMethod.Attributes); }
    }

    #region Object Members

    public override bool Equals(object obj) {
        return Equals(obj as IMethodReference);
    }

    /// <summary>
    /// XOR ignores order, so overloads (int, string) and (string, int) hash alike and only Equals
    /// tells them apart.
    /// </summary>
    public override int GetHashCode() {
        if (hashCode != 0)
            return hashCode;

        int code = declaringType.GetHashCode();
        code ^= cecilMethod.Name.GetHashCode();
        IType returns = ReturnType;
        if (returns != null)
            code ^= returns.GetHashCode();
        foreach (IVariable param in Parameters) {
            if (param.BaseType != null)
                code ^= param.BaseType.GetHashCode();
        }

        return hashCode = code;
    }

    public override string ToString() {
        lock (CecilClass.SyncLock) {
            // Builds "Return Type::Name(P1, P2)" with void for a null return. The type lookups it
            // triggers run while the lock is held.
            string signature = string.Format(CultureInfo.InvariantCulture, "{0} {1}::{2}(", (ReturnType != null) ? ReturnType.Name : "void", declaringType.Name, Name);

            bool firstConsumed = true;
            if (Parameters != null) {
                foreach (IVariable param in Parameters) {
                    if (!firstConsumed)
                        signature += ", ";
                    signature += param.BaseType.Name;

                    firstConsumed = false;
                }
            }
            signature += ")";
            return signature;
        }
    }

    #endregion
}
