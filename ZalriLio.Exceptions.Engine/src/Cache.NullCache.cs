/*
 * Holds matches and trie nodes in memory, in two lists whose positions serve as their uint
 * identifiers, and keeps match links in a forward and a backward dictionary. Every public method
 * takes the one _sync lock. ReadMatch and ReadNode return copies, so a node changed after ReadNode
 * must be stored again with UpdateNode.
 */
using System.Collections.Generic;

internal sealed class SearchCache : IMatchStore
{
	readonly object _signature;
	readonly object _version;

	readonly object _sync = new object();
	readonly List<SubstringMatch> _matches = new List<SubstringMatch>();
	readonly List<TrieNode> _nodes = new List<TrieNode>();
	readonly Dictionary<uint, uint> _links1 = new Dictionary<uint, uint>();
	readonly Dictionary<uint, uint> _links2 = new Dictionary<uint, uint>();

	public SearchCache(object signature, object version)
	{
		_signature = signature;
		_version = version;
		// Reserves identifier 0 for the root, which is the default root of PrefixSearcher, so the
		// first WriteNode returns 1.
		_nodes.Add(new TrieNode());
	}

	public object Signature
	{
		get { return _signature; }
	}

	public object Version
	{
		get { return _version; }
	}

	public uint WriteMatch(SubstringMatch match)
	{
		uint result;

		lock (_sync)
		{
			_matches.Add(match);
			// Computed inside the lock so that concurrent writers each get the position of their
			// own entry.
			result = (uint)(_matches.Count - 1);
		}

		return result;
	}

	public SubstringMatch ReadMatch(uint index)
	{
		SubstringMatch result;

		lock (_sync)
		{
			// uint.MaxValue is the unset match index a new TrieNode carries, so it maps to null
			// rather than to a list index.
			if (index == uint.MaxValue)
			{
				result = null;
			}
			else
			{
				result = new SubstringMatch(_matches[(int) index]);
			}
		}

		return result;
	}

	public void LinkMatches(uint match1, uint match2)
	{
		lock (_sync)
		{
			_links1[match1] = match2;
			_links2[match2] = match1;
		}
	}

	public IEnumerable<uint> LinksForMatch(uint match)
	{
		IEnumerable<uint> result;

		lock (_sync)
		{
			var list = new List<uint>();

			uint current = match;
			uint inverse;

			// Follows forward links until a match has none, then walks backward links from the
			// start; with links 1→2→3 and a query for 2, the result is 3 then 1.
			while (_links1.TryGetValue(current, out inverse))
			{
				list.Add(inverse);
				current = inverse;
			}

			current = match;

			while (_links2.TryGetValue(current, out inverse))
			{
				list.Add(inverse);
				current = inverse;
			}

			result = list;
		}

		return result;
	}

	public uint WriteNode(TrieNode n)
	{
		uint result;

		lock (_sync)
		{
			_nodes.Add(n);
			result = (uint)(_nodes.Count - 1);
		}

		return result;
	}

	public void UpdateNode(uint identifier, TrieNode n)
	{
		lock (_sync)
		{
			_nodes[(int) identifier] = n;
		}
	}

	public TrieNode ReadNode(uint identifier)
	{
		TrieNode result;

		lock (_sync)
		{
			result = new TrieNode(_nodes[(int) identifier]);
		}

		return result;
	}

	public void Flush()
	{
	}

	/// <summary>
	/// Returns the live list, not a copy, and does not take the lock.
	/// </summary>
	internal IList<TrieNode> GetNodes()
	{
		return _nodes;
	}

	internal IList<SubstringMatch> GetMatches()
	{
		return _matches;
	}

	internal uint GetForwardLink(uint match)
	{
		uint result;

		if (_links1.TryGetValue(match, out result))
		{
			return result;
		}

		return uint.MaxValue;
	}

	internal uint GetBackwardLink(uint match)
	{
		uint result;

		if (_links2.TryGetValue(match, out result))
		{
			return result;
		}
		
		return uint.MaxValue;
	}
}
