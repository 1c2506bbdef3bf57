/*
 * A method of another type presented as a member of an array type: the array's list interface
 * methods (IList`1 over the element type) are wrapped so that MemberOf gives the array. Everything
 * else is the wrapped method's.
 */
using System.Collections.Generic;

internal sealed class InstantiatedMethod : IMethodReference, IMethodImplementation
{
    private readonly IMethodReference method;
    /// <summary>
    /// The array type reported as owner. It takes part in equality and hashing together with the
    /// wrapped method.
    /// </summary>
    private readonly IType memberOf;

    public InstantiatedMethod(IMethodReference method, IType memberOf)
    {
        this.method = method;
        this.memberOf = memberOf;
    }

    public IType MemberOf
    {
        get { return memberOf; }
    }

    public string MethodName
    {
        get { return method.MethodName; }
    }

    public string Name
    {
        get { return method.Name; }
    }

    /// <summary>
    /// Signature and overrides pass straight through from the wrapped method, and no types are
    /// rebound here.
    /// </summary>
    public IType ReturnType
    {
        get { return method.ReturnType; }
    }

    public IEnumerable<IVariable> Parameters
    {
        get { return method.Parameters; }
    }

    public IEnumerable<IMethodReference> Overrides
    {
        get { return method.Overrides; }
    }

    public ICodeSequence Sequence
    {
        get
        {
            // The wrapped method may carry no code. Then Sequence is null and HasImplementation is
            // false.
            IMethodImplementation implementation = method as IMethodImplementation;
            return implementation != null ? implementation.Sequence : null;
        }
    }

    public bool HasImplementation
    {
        get
        {
            IMethodImplementation implementation = method as IMethodImplementation;
            return implementation != null && implementation.HasImplementation;
        }
    }

    public bool Equals(IMethodReference other)
    {
        InstantiatedMethod that = other as InstantiatedMethod;
        // Equal only to another InstantiatedMethod that wraps an equal method under an equal
        // owner, so this Equals never matches the bare wrapped method it forwards to.
        return that != null && that.method.Equals(method) && that.memberOf.Equals(memberOf);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as IMethodReference);
    }

    public override int GetHashCode()
    {
        // Combines the same two values that Equals compares, so equal instances hash alike.
        return method.GetHashCode() ^ memberOf.GetHashCode();
    }

    public override string ToString()
    {
        // Shows only the owner and the method name, so overloads print the same.
        return memberOf.Name + "::" + method.MethodName;
    }
}
