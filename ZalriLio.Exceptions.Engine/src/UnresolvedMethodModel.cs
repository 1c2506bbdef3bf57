/*
 * A method a reference names but no loaded type holds (its assembly is missing and missing
 * dependencies are allowed): it has the referenced name, declaring type, parameters and return
 * type, and no body, so the analysis reports it as a method with no implementation loaded.
 */
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions.Code.Interfaces;
using ZalriLio.Exceptions.Engine;

/// <summary>
/// Serves both as a method reference and as a class method: the IClassMethod members reuse the
/// stored types, cast to IClass.
/// </summary>
internal sealed class UnresolvedMethodModel : IMethodReference, IClassMethod, IDescribedObject, IModifiers
{
    /// <summary>
    /// The flag bit for a static method (a reference without HasThis).
    /// </summary>
    private const int StaticFlag = 0x2;

    private readonly string name;
    private readonly IType memberOf;
    private readonly List<IVariable> parameters;
    private readonly IType returnType;
    /// <summary>
    /// Only the StaticFlag bit is read, by IsStatic; flags of 0x3 give a static method, while flags
    /// of 0x1 give an instance method.
    /// </summary>
    private readonly int flags;
    private readonly ITypeResolver resolver;

    public UnresolvedMethodModel(string name, IType memberOf, List<IVariable> parameters, IType returnType, int flags, ITypeResolver resolver)
    {
        this.name = name;
        this.memberOf = memberOf;
        this.parameters = parameters;
        this.returnType = returnType;
        this.flags = flags;
        this.resolver = resolver;
    }

    public IType MemberOf
    {
        get { return memberOf; }
    }

    public string MethodName
    {
        get { return name; }
    }

    public string Name
    {
        get { return name; }
    }

    public IType ReturnType
    {
        get { return returnType; }
    }

    public IEnumerable<IVariable> Parameters
    {
        get { return parameters; }
    }

    public IEnumerable<IMethodReference> Overrides
    {
        // Gives null rather than an empty sequence, so a caller must check for null before
        // enumerating.
        get { return null; }
    }

    public bool Equals(IMethodReference method)
    {
        UnresolvedMethodModel other = method as UnresolvedMethodModel;
        if (other == null)
        {
            return false;
        }
        // A match needs the same name, an equal declaring type and equal signatures, and only
        // another UnresolvedMethodModel can match.
        return other.name == name && other.memberOf.Equals(memberOf) && new MethodSignature(other).Equals(new MethodSignature(this));
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as IMethodReference);
    }

    public override int GetHashCode()
    {
        // Leaves out the signature, so overloads share a hash code while Equals still tells them
        // apart through MethodSignature.
        return memberOf.GetHashCode() ^ name.GetHashCode();
    }

    public IClass Class
    {
        // Null when the declaring type is not an IClass.
        get { return memberOf as IClass; }
    }

    public IClass Returns
    {
        get { return returnType as IClass; }
    }

    IEnumerable<IClass> IClassMethod.Parameters
    {
        get
        {
            foreach (IVariable parameter in parameters)
            {
                // Yields one entry per parameter, in order, with null for a type that is not an
                // IClass, so the count always matches Parameters.
                yield return parameter.BaseType as IClass;
            }
        }
    }

    /// <summary>
    /// With no definition loaded, the answers are fixed: not abstract, generic or an override, and
    /// of unknown access.
    /// </summary>
    public bool IsAbstract
    {
        get { return false; }
    }

    public bool IsStatic
    {
        get { return (flags & StaticFlag) != 0; }
    }

    public bool IsGeneric
    {
        get { return false; }
    }

    public bool IsOverride
    {
        get { return false; }
    }

    public AccessModifier Access
    {
        get { return AccessModifier.Unknown; }
    }

    public override string ToString()
    {
        // Uses the declaring type's Name, so a method Bar of Foo prints as "Foo::Bar".
        return string.Format(CultureInfo.InvariantCulture, "{0}::{1}", memberOf.Name, name);
    }
}
