/*
 * Presents one class as a searchable node, offering its full and short names as match strings and
 * its methods as child nodes.
 */
using System.Collections;
using System.Collections.Generic;
using Mono.Cecil;
using System;
using ZalriLio.Exceptions.Engine;

sealed class ClassNode : IMatchNode
{
    private readonly IClass _class;

    public ClassNode(IClass @class)
    {
        _class = @class;
    }

    public object Signature
    {
        get { return _class.FullName; }
    }

    public object Version
    {
        get { return _class.FullName; }
    }

    public IEnumerable<SubstringMatch> Matches
    {
        get
        {
            // Weight 150 for the full name with a _C: prefix, then 90 for the part after the last
            // dot. Example: Acme.Text.Parser gives _C:Acme.Text.Parser and Parser; a name with no
            // dot, or only a leading one, gives just the first match.
            yield return new SubstringMatch("_C:" + _class.FullName, 150);

            int nameDelimiter = -1;
            for (int i = 0; i < _class.FullName.Length; i++)
            {
                if (_class.FullName[i] == '.')
                {
                    nameDelimiter = i;
                }
            }

            if (nameDelimiter > 0)
            {
                yield return new SubstringMatch(_class.FullName.Substring(nameDelimiter + 1, _class.FullName.Length - (nameDelimiter + 1)), 90);
            }
        }
    }

    public IEnumerable<IMatchNode> Children
    {
        get
        {
            foreach (IClassMethod method in _class.Methods)
            {
                // Methods whose names contain a dot are left out.
                if (!method.Name.Contains("."))
                {
                    yield return (new MethodNode(method));
                }
            }
        }
    }
}
