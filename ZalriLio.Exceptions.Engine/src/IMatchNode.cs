/*
 * Node with a signature, a version, substring matches and child nodes, forming a tree.
 */
using System;
using System.Collections.Generic;

internal interface IMatchNode {
    object Signature { get; }
    
    object Version { get; }
    
    IEnumerable<SubstringMatch> Matches { get; }
    IEnumerable<IMatchNode> Children { get; }
}
