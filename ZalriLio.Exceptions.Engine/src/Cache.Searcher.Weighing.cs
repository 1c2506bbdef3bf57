using System;

/// <summary>The rest of <see cref="PrefixSearcher"/>: finding the entry match of a hit and
/// weighing a hit against the searched word.</summary>
internal sealed partial class PrefixSearcher
{
	/// <summary>Finds the entry match of the given match: the first match its index node gave
	/// (the one whose text names the node, such as <c>_C:</c> and the full class name). The
	/// matches of one node are written one after another and linked together, so the entry is the
	/// lowest identifier among the match and its links.</summary>
	/// <param name="matchIndex">The identifier of a match.</param>
	/// <returns>The identifier of the entry match, or <see cref="uint.MaxValue"/> when
	/// <paramref name="matchIndex"/> is.</returns>
	uint FindEntryNode(uint matchIndex)
	{
		if (matchIndex == uint.MaxValue)
		{
			return uint.MaxValue;
		}

		uint entry = matchIndex;

		foreach (uint linked in _cache.LinksForMatch(matchIndex))
		{
			if (linked < entry)
			{
				entry = linked;
			}
		}

		return entry;
	}

	/// <summary>Weighs a match against the searched word: the match's own weight, less the number of
	/// its characters that lie outside the word (all of them when the word is not in it).</summary>
	static MatchHighlight HighlightMatch(SubstringMatch match, string searchWord)
	{
		if (match == null)
		{
			return 0;
		}

		int outside = match.Value.Length;

		if (!string.IsNullOrEmpty(searchWord) && match.Value.IndexOf(searchWord, StringComparison.Ordinal) >= 0)
		{
			outside -= searchWord.Length;
		}

		return (int)match.MatchType - outside;
	}

	partial class MatchEnumerator
	{
		/// <summary>The match of the current node, weighed against the searched word. A plain
		/// search has no best match.</summary>
		public MatchPair Current
		{
			get
			{
				if (_current == uint.MaxValue)
				{
					return null;
				}

				TrieNode node = _parent.cache.ReadNode(_current);
				SubstringMatch match = _parent.cache.ReadMatch(node.GetMatchIndex());

				return new MatchPair(new SubstringMatch(match, HighlightMatch(match, _parent.searchWord)), null);
			}
		}
	}
}
