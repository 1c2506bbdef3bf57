/*
 * Looks up a lowercased search word in a trie kept in an IMatchStore and lazily lists entries
 * below the node it reaches. FindEntryNode consumes the word edge by edge from the root.
 * FindMatches and FindBestMatches wrap the reached node in an enumerable whose enumerator reads
 * the store only as it moves. Both enumerators first yield that entry node, then walk its
 * descendants through sibling links and a stack of deferred first children, skip text already
 * returned, and stop after a step budget set by tries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ZalriLio.Exceptions.Strings;

internal sealed partial class PrefixSearcher
{
	readonly IMatchStore _cache;
	readonly uint _rootId;

	public PrefixSearcher(IMatchStore cache, uint rootNodeId)
	{
		if (cache == null)
		{
			throw new System.ArgumentNullException("cache", ExceptionMessages.NullCache());
		}

		_cache = cache;
		_rootId = rootNodeId;
	}

	public PrefixSearcher(IMatchStore cache)
		: this(cache, 0)
	{
	}

	/// <summary>
	/// Returns the node reached once the whole string is consumed, or uint.MaxValue if no path
	/// spells it; an empty string returns the root.
	/// </summary>
	uint FindEntryNode(string matchString)
	{
		uint node = _rootId;
		int i = 0;

		while (i < matchString.Length)
		{
			TrieNode temp = _cache.ReadNode(node);
			uint result = uint.MaxValue;
			TrieNode resultNode = null;
			SubstringMatch resultMatch = null;

			// Only the first child whose edge starts with the next character of the word is tried.
			uint sibling = temp.GetFirstChild();

			while (sibling != uint.MaxValue)
			{
				TrieNode siblingNode = _cache.ReadNode(sibling);
				var siblingMatch = _cache.ReadMatch(siblingNode.GetMatchIndex());

				if (siblingNode.GetLength() > 0 && siblingMatch != null && siblingMatch.Value[siblingNode.GetOffset()] == matchString[i])
				{
					result = sibling;
					resultNode = siblingNode;
					resultMatch = siblingMatch;
					break;
				}

				sibling = siblingNode.GetNextSibling();
			}

			if (result == uint.MaxValue || resultMatch == null)
			{
				return uint.MaxValue;
			}

			if (resultNode.GetLength() == 0)
			{
				return uint.MaxValue;
			}

			// The word may end inside an edge: with edge "world" and the word "wor" at i = 0, only
			// 3 characters are compared, the "world" node is returned and i becomes 3, ending the
			// loop.
			int maximumLength = resultNode.GetLength();

			if (i + maximumLength > matchString.Length)
			{
				maximumLength = matchString.Length - i;
			}

			if (!(matchString.Substring(i, maximumLength)).Equals(resultMatch.Value.Substring(resultNode.GetOffset(), maximumLength)))
			{
				return uint.MaxValue;
			}

			node = result;
			i += maximumLength;
		}

		return node;
	}

	public IEnumerable<MatchPair> FindMatches(string searchWord, int tries)
	{
		if (string.IsNullOrEmpty(searchWord))
		{
			return new MatchPair[0];
		}

		// Uses the invariant culture so the result does not depend on the current culture; edge
		// characters are then compared exactly.
		string searchWordToLower = searchWord.ToLower(CultureInfo.InvariantCulture);
		uint hitEntryNode = FindEntryNode(searchWordToLower);

		if (hitEntryNode == uint.MaxValue)
		{
			return new MatchPair[0];
		}

		return new MatchResults(this, hitEntryNode, tries, searchWordToLower);
	}

	public IEnumerable<MatchPair> FindBestMatches(string searchWord, int tries)
	{
		if (string.IsNullOrEmpty(searchWord))
		{
			return new MatchPair[0];
		}

		string searchWordToLower = searchWord.ToLower(CultureInfo.InvariantCulture);
		uint missEntryNode = FindEntryNode(searchWordToLower);

		if (missEntryNode == uint.MaxValue)
		{
			return new MatchPair[0];
		}

		return new BestMatchResults(this, missEntryNode, tries, searchWordToLower);
	}

	/// <summary>
	/// Holds the arguments of one FindMatches call; each GetEnumerator call starts a new walk.
	/// </summary>
	class MatchResults : IEnumerable<MatchPair>
	{
		internal readonly uint rootNode;
		internal readonly int maxTries;
		internal readonly IMatchStore cache;
		internal readonly string searchWord;

		public MatchResults(PrefixSearcher searcher, uint rootNode, int tries, string searchWord)
		{
			cache = searcher._cache;
			this.rootNode = rootNode;
			maxTries = tries;
			this.searchWord = searchWord;
		}

		IEnumerator<MatchPair> IEnumerable<MatchPair>.GetEnumerator()
		{
			return new MatchEnumerator(this);
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<MatchPair>)this).GetEnumerator();
		}
	}

	partial class MatchEnumerator : IEnumerator<MatchPair>
	{
		int _index;
		readonly MatchResults _parent;
		uint _current = uint.MaxValue;
		readonly Stack<uint> _hitIdentifiers = new Stack<uint>();
		/// <summary>
		/// Records texts already yielded, so equal text found in another node is skipped.
		/// </summary>
		readonly Dictionary<string, bool> _returnedStrings = new Dictionary<string, bool>();

		public MatchEnumerator(MatchResults parent)
		{
			_parent = parent;
		}

		public void Dispose()
		{
			// no-op
		}

		public bool MoveNext()
		{
			// The entry node is yielded without counting, and every later node visited, skipped
			// ones included, adds one to _index; with tries 3, at most four items come out, and
			// with tries 0 or less none do.
			if (_index >= _parent.maxTries)
			{
				return false;
			}

			if (_current == uint.MaxValue)
			{
				// first run through, match the whole word
				_current = _parent.rootNode;

				TrieNode parentNode = _parent.cache.ReadNode(_current);
				SubstringMatch parentMatch = _parent.cache.ReadMatch(parentNode.GetMatchIndex());
				_returnedStrings[parentMatch.Value] = true;

				return true;
			}

			_index++;
			TrieNode node = _parent.cache.ReadNode(_current);

			if (node.GetFirstChild() != uint.MaxValue)
			{
				_hitIdentifiers.Push(node.GetFirstChild());
			}

			uint nextIdentifier = node.GetNextSibling();

			// Siblings of the entry node lie outside the searched prefix, so only its children are
			// walked.
			if (_current == _parent.rootNode)
			{
				nextIdentifier = uint.MaxValue;
			}

			// When a sibling chain ends, the most recently deferred child list resumes; an empty
			// stack ends the enumeration.
			while (nextIdentifier == uint.MaxValue)
			{
				if (_hitIdentifiers.Count == 0)
				{
					return false;
				}

				nextIdentifier = _hitIdentifiers.Pop();
			}

			TrieNode nextNode = _parent.cache.ReadNode(nextIdentifier);
			SubstringMatch nextMatch = _parent.cache.ReadMatch(nextNode.GetMatchIndex());

			_current = nextIdentifier;

			// Nodes with no match, an empty edge or text already returned are skipped by
			// recursing, which also spends one step of the budget.
			if (nextMatch == null)
			{
				return MoveNext();
			}

			if (nextNode.GetLength() == 0)
			{
				return MoveNext();
			}

			if (_returnedStrings.ContainsKey(nextMatch.Value))
			{
				// we've already done this one, go round again
				return MoveNext();
			}

			_returnedStrings[nextMatch.Value] = true;
			return true;
		}

		public void Reset()
		{
			// Returns to the state before the first MoveNext, so the next call yields the entry
			// node again.
			_index = 0;
			_current = uint.MaxValue;
			_returnedStrings.Clear();
			_hitIdentifiers.Clear();
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}
	}

	/// <summary>
	/// Also keeps the searcher, because its enumerator calls FindEntryNode on match indexes.
	/// </summary>
	class BestMatchResults : IEnumerable<MatchPair>
	{
		internal readonly uint rootNode;
		internal readonly int maxTries;
		internal readonly IMatchStore cache;
		internal readonly string searchWord;
		internal readonly PrefixSearcher searcher;

		public BestMatchResults(PrefixSearcher searcher, uint rootNode, int tries, string searchWord)
		{
			cache = searcher._cache;
			this.rootNode = rootNode;
			maxTries = tries;
			this.searchWord = searchWord;
			this.searcher = searcher;
		}

		IEnumerator<MatchPair> IEnumerable<MatchPair>.GetEnumerator()
		{
			return new BestMatchEnumerator(this);
		}

		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable<MatchPair>)this).GetEnumerator();
		}
	}

	class BestMatchEnumerator : IEnumerator<MatchPair>
	{
		int _index;
		readonly BestMatchResults _parent;
		uint _current = uint.MaxValue;
		readonly Stack<uint> _identifierStack = new Stack<uint>();
		readonly Dictionary<string, bool> _returnedStrings = new Dictionary<string, bool>();

		public BestMatchEnumerator(BestMatchResults parent)
		{
			_parent = parent;
		}

		public MatchPair Current
		{
			get
			{
				// Null before the first MoveNext and after the walk is exhausted.
				if (_current == uint.MaxValue)
				{
					return null;
				}

				TrieNode node = _parent.cache.ReadNode(_current);
				SubstringMatch match = _parent.cache.ReadMatch(node.GetMatchIndex());

				MatchHighlight match1 = HighlightMatch(match, _parent.searchWord);

				// Passes the node's match index to FindEntryNode and reads the result as a match
				// index, giving the pair's second match; both matches are highlighted against the
				// search word.
				uint identifier = _parent.searcher.FindEntryNode(node.GetMatchIndex());
				SubstringMatch storedMatch = _parent.cache.ReadMatch(identifier);
				MatchHighlight match2 = HighlightMatch(storedMatch, _parent.searchWord);

				return new MatchPair(new SubstringMatch(match, match1), new SubstringMatch(storedMatch, match2));
			}
		}

		public void Dispose()
		{
			// no-op
		}

		public bool MoveNext()
		{
			// Unlike MatchEnumerator, a tries of 0 or less removes the limit here.
			if (_parent.maxTries > 0 && _index >= _parent.maxTries)
			{
				return false;
			}

			if (_current == uint.MaxValue)
			{
				// first run through, match the whole word
				_current = _parent.rootNode;

				TrieNode parentNode = _parent.cache.ReadNode(_current);
				// Records the entry's text through the same FindEntryNode mapping used for later
				// nodes, so a later node that maps to it is skipped.
				SubstringMatch parentMatch = _parent.cache.ReadMatch(_parent.searcher.FindEntryNode(parentNode.GetMatchIndex()));
				_returnedStrings[parentMatch.Value] = true;

				return true;
			}

			SubstringMatch otherMatch;

			while (true)
			{
				// The counter rises before the cap check, so with tries 3 at most two nodes are
				// examined after the entry.
				_index++;

				if (_parent.maxTries > 0 && _index >= _parent.maxTries)
				{
					return false;
				}

				TrieNode node = _parent.cache.ReadNode(_current);

				if (node.GetFirstChild() != uint.MaxValue)
				{
					_identifierStack.Push(node.GetFirstChild());
				}

				uint nextIdentifier = node.GetNextSibling();

				if (_current == _parent.rootNode)
				{
					nextIdentifier = uint.MaxValue;
				}

				while (nextIdentifier == uint.MaxValue)
				{
					if (_identifierStack.Count == 0)
					{
						// Clearing _current makes Current return null once the walk is exhausted.
						_current = uint.MaxValue;
						return false;
					}

					nextIdentifier = _identifierStack.Pop();
				}

				_current = nextIdentifier;
				TrieNode nextNode = _parent.cache.ReadNode(nextIdentifier);

				// Only zero-length nodes that have a match are candidates, the reverse of
				// MatchEnumerator, which skips them.
				if (nextNode.GetLength() == 0)
				{
					SubstringMatch nextMatch = _parent.cache.ReadMatch(nextNode.GetMatchIndex());

					if (nextMatch != null)
					{
						uint otherMatchId = _parent.searcher.FindEntryNode(nextNode.GetMatchIndex());
						otherMatch = _parent.cache.ReadMatch(otherMatchId);

						if (!_returnedStrings.ContainsKey(otherMatch.Value))
						{
							break;
						}
					}
				}
			}

			_returnedStrings[otherMatch.Value] = true;

			return true;
		}

		public void Reset()
		{
			_index = 0;
			_current = uint.MaxValue;
			_returnedStrings.Clear();
			_identifierStack.Clear();
		}

		object IEnumerator.Current
		{
			get { return Current; }
		}
	}
}
