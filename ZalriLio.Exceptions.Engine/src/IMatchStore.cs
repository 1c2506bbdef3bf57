/*
 * Store of substring matches and trie nodes addressed by the uint identifiers that the Write calls
 * return. It also records links between matches, lets a node be updated in place, and has a
 * signature, a version and a Flush method.
 */
using System;
using System.Collections.Generic;

internal interface IMatchStore {
    object Signature { get; }
    
    object Version { get; }
    
    uint WriteMatch (SubstringMatch match);
    SubstringMatch ReadMatch (uint index);
    
    void LinkMatches (uint match1, uint match2);
    IEnumerable<uint> LinksForMatch (uint match);
    
    uint WriteNode (TrieNode n);
    void UpdateNode (uint identifier, TrieNode n);
    TrieNode ReadNode (uint identifier);
    
    void Flush ();
}
