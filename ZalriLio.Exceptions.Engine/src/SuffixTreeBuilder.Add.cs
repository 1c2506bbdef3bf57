using System;
using System.Collections.Generic;

/// <summary>The rest of <see cref="SuffixTreeBuilder"/>: adding the matches of one index node.</summary>
internal sealed partial class SuffixTreeBuilder
{
	/// <summary>Adds the matches of the given node (not its children). Each match is written to the
	/// store and linked to the one before it, so that every match of the node leads back to its
	/// first one, then added to the trie.</summary>
	/// <param name="value">The node whose matches are recorded.</param>
	public void Add(IMatchNode value)
	{
		if (value == null)
			throw new ArgumentNullException("value");

		IEnumerable<SubstringMatch> matches = value.Matches;
		if (matches == null)
			return;

		uint previousMatchID = uint.MaxValue;
		foreach (SubstringMatch m in matches)
		{
			uint newMatchID = cache.WriteMatch(m);
			if (previousMatchID != uint.MaxValue)
				cache.LinkMatches(previousMatchID, newMatchID);
			previousMatchID = newMatchID;

			Add(m, newMatchID);
		}
	}

	/// <summary>Called when the walk for a new match has gone through the whole of a node, whose
	/// text is that of the new match from <paramref name="start"/> on. A node names one match only,
	/// and only the owners of nodes are offered as suggestions; so the node is handed to the new match
	/// when that is the shorter string (the closer suggestion). The node keeps its text and place;
	/// only a node with real children is handed over, so that it is never lengthened afterwards
	/// under another match's end marker.</summary>
	private void DoFindInChain(SubstringMatch m, uint newMatchID, int start, TrieNode node, uint nodeId)
	{
		if (nodeId == rootNodeId || node.GetLength() == 0 || node.GetMatchIndex() == newMatchID)
			return;

		SubstringMatch owner = cache.ReadMatch(node.GetMatchIndex());
		if (owner == null || owner.Value.Length <= m.Value.Length)
			return;

		if (AreAnyNodesChildren(node))
			return;

		node.SetMatchIndex(newMatchID);
		node.SetOffset(start);
		cache.UpdateNode(nodeId, node);
	}
}
