/*
 * Describes a namespace as a leaf match node whose Signature and Version are both the plain name.
 * Matches yields the "_N:"-prefixed full name weighted 150, then each dot-separated segment
 * weighted 90.
 */
using System.Collections.Generic;

internal sealed class NamespaceNode : IMatchNode
{
    private readonly string namespaceName;

    public NamespaceNode(string @namespace)
    {
        this.namespaceName = @namespace;
    }

    public IEnumerable<SubstringMatch> Matches
    {
        get
        {
            string name = "_N:" + this.namespaceName;
            yield return new SubstringMatch(name, 150);

            // last holds the index of the previous dot, so each segment runs from last+1 up to the
            // current dot. For "A.B.C", this yields "_N:A.B.C", then "A", "B" and "C".
            int last = -1;
            for (int i = 0; i < this.namespaceName.Length; ++i)
            {
                if (this.namespaceName[i] == '.')
                {
                    yield return new SubstringMatch(this.namespaceName.Substring(last + 1, i - (last + 1)), 90);
                    last = i;
                }
            }
            // The segment after the last dot is added here. An empty name yields "_N:" and one
            // empty segment, and doubled dots yield empty segments.
            yield return new SubstringMatch(this.namespaceName.Substring(last + 1, this.namespaceName.Length - (last + 1)), 90);
        }
    }

    public IEnumerable<IMatchNode> Children
    {
        get
        {
            // Returns an empty array, not null, so callers can enumerate it directly.
            return new IMatchNode[0];
        }
    }

    public object Signature
    {
        get { return this.namespaceName; }
    }

    public object Version
    {
        get { return this.namespaceName; }
    }
}
