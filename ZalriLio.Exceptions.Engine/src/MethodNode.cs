/*
 * Describes a method as a leaf match node. Signature and Version are both "ClassFullName.Name",
 * and Matches yields a qualified "_M:" pattern weighted 150 and the bare method name weighted 90.
 */
using System.Collections.Generic;

using ZalriLio.Exceptions.Engine;

internal class MethodNode : IMatchNode
{
    private readonly IClassMethod method;

    public MethodNode(IClassMethod method)
    {
        this.method = method;
    }

    public object Signature
    {
        get { return this.method.Class.FullName + "." + this.method.Name; }
    }

    public object Version
    {
        get { return this.method.Class.FullName + "." + this.method.Name; }
    }

    public IEnumerable<SubstringMatch> Matches
    {
        get
        {
            yield return new SubstringMatch("_M:" + this.method.Class.FullName + "." + this.method.Name, 150);
            yield return new SubstringMatch(this.method.Name, 90);
        }
    }

    public IEnumerable<IMatchNode> Children
    {
        get
        {
            // Returns null here, not an empty sequence.
            return null;
        }
    }
}
