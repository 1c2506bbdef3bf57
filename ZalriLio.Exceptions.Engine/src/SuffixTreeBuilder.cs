using System;
using System.Collections.Generic;

/// <summary>Builds a suffix trie over matches, persisted in an <see cref="IMatchStore"/>.</summary>
internal sealed partial class SuffixTreeBuilder
{
	#region Fields (4) 

	private readonly IMatchStore cache;

	private int matchLenMax = 7;

	private BuildMode mode = BuildMode.Default;
	private readonly uint rootNodeId;

	#endregion Fields 

	#region Constructors (2) 

	/// <summary>Initialises a new builder instance.</summary>
	/// <param name="cache">The <see cref="IMatchStore"/> instance to use for long-term
	/// storage of data.</param>
	/// <param name="rootNodeId">The root node of the trie to use. This should be 0.</param>
	/// <exception cref="ArgumentNullException"><paramref name="cache"/> is
	/// <see langword="null"/>.</exception>
	public SuffixTreeBuilder(IMatchStore cache, uint rootNodeId)
	{
		if (cache == null)
			throw new ArgumentNullException("cache");
		this.cache = cache;
		this.rootNodeId = rootNodeId;
	}

	/// <summary>Initialises a new builder instance.</summary>
	/// <param name="cache">The <see cref="IMatchStore"/> instance to use for long-term
	/// storage of data.</param>
	/// <exception cref="ArgumentNullException"><paramref name="cache"/> is
	/// <see langword="null"/>.</exception>
	public SuffixTreeBuilder(IMatchStore cache) : this(cache, 0) { }

	#endregion Constructors 

	/// <summary>Adds the given node and all of its descendants.</summary>
	/// <param name="value">The root of the nodes to be recorded.</param>
	public void BuildFromTree(IMatchNode value)
	{
		// Walk the document graph
		Queue<IMatchNode> strings = new Queue<IMatchNode>();

		Stack<IMatchNode> toProcess = new Stack<IMatchNode>();
		toProcess.Push(value);

		while (toProcess.Count > 0)
		{
			IMatchNode toInsert = toProcess.Pop();
			strings.Enqueue(toInsert);

			if (toInsert.Children == null)
				continue;

			foreach (IMatchNode xss in toInsert.Children)
				toProcess.Push(xss);
		}

		while (strings.Count > 0)
		{

			Add(strings.Dequeue());

		}
	}

	private class ActivePoint
	{
		#region Fields (3) 

		public uint node;
		private ActivePoint next;
		public int offset;

		#endregion Fields 

		#region Constructors (1) 

		public ActivePoint(uint node, int offset)
		{
			this.node = node;
			this.offset = offset;
		}

		#endregion Constructors 

		#region Properties (1) 

		public ActivePoint Next
		{
			get
			{
				return next;
			}
			set
			{
				next = value;
			}
		}

		#endregion Properties 
	}

	#region Methods 

	// Private Methods 

	private void Add(SubstringMatch m, uint newMatchID)
	{
		// Start at the first character and trace our way along the match
		// If we ever have a conflicting node, we fork it into two.

		ActivePoint first = new ActivePoint(rootNodeId, 0);

		for (int i = 0; (i <= m.Value.Length); i++)
		{
			char c = i < m.Value.Length ? m.Value[i] : '\0';

			ActivePoint workingNode = first;
			int wnodes = 0;
			while (workingNode != null)
			{
				wnodes++;
				if (matchLenMax > 0 && wnodes >= matchLenMax)
					workingNode.Next = null;



				// Get rid of any duplicate nodes
				ActivePoint nextNode = workingNode.Next;
				while (nextNode != null)
				{
					if (nextNode.node == workingNode.node && nextNode.offset == workingNode.offset)
					{
						workingNode.Next = nextNode = nextNode.Next;
					}
					else
						break;
				}

				TrieNode workingNodeInformation = cache.ReadNode(workingNode.node);

				if (c != '\0')
				{
					if (workingNode.offset == workingNodeInformation.GetLength())
					{
						// We've fallen off the end of the matchstring
						// This inserts the node into the chain
						DoFindInChain(m, newMatchID, i - workingNode.offset, workingNodeInformation, workingNode.node);

					}

				}


				if (workingNode.offset >= workingNodeInformation.GetLength())
				{
					// We've either fallen off the end of a matchstring, or we're at the end
					// of our own one.
					// Find the offset at the end of matchstring to find the next node
					uint t = FindInChain(c, workingNodeInformation);

					// We've fallen off the end of our match string (this node was never visited before)
					if (t == uint.MaxValue)
					{
						// We aren't going to get a relevant match here - but we are at the end of our matchstring
						// However we must make sure that workingNode isn't the first node in the chain
						// If it's not, and none of the matches in the same row match, then we can just
						// update the first node in the chain to our current node

						// However the end-of-stream marker (null character) has to remain consistent

						// ONLY if our node at the given offset has no children

						if (workingNodeInformation.GetMatchIndex() == newMatchID && // its end of our own matchstring
							workingNode.node != rootNodeId && // it isnt the root node
							AreAnyNodesChildren(workingNodeInformation)) // it does not have any children
						{
							if (c != '\0')
							{
								workingNodeInformation.SetLength(workingNodeInformation.GetLength() + 1);
								workingNode.offset++;
								cache.UpdateNode(workingNode.node, workingNodeInformation);
							}
							else
							{
								// Create an orphan node incase future matches arrive
								if (workingNode.node != rootNodeId)
								{
									TrieNode orphan = new TrieNode();
									orphan.SetNextSibling(workingNodeInformation.GetFirstChild());
									orphan.SetMatchIndex(newMatchID);
									orphan.SetOffset(m.Value.Length);
									orphan.SetLength(0);
									uint orphanID = cache.WriteNode(orphan);
									workingNodeInformation.SetFirstChild(orphanID);
									cache.UpdateNode(workingNode.node, workingNodeInformation);
								}

							}

						}
						else if (c != '\0' || workingNode.node != rootNodeId)
						{
							// Write out our new node	                


							TrieNode newNode = new TrieNode();
							newNode.SetNextSibling(workingNodeInformation.GetFirstChild());
							newNode.SetMatchIndex(newMatchID);
							newNode.SetOffset(i);
							newNode.SetLength(c == '\0' ? 0 : 1);

							uint newNodeId = cache.WriteNode(newNode);

							// Update the parent to point to us rather than the existing node
							workingNodeInformation.SetFirstChild(newNodeId);
							cache.UpdateNode(workingNode.node, workingNodeInformation);

							// DeLINK ourselves
							if (workingNode.Next == null)
							{
								ActivePoint nextWorld = new ActivePoint(workingNode.node, workingNode.offset);
								nextWorld.Next = workingNode.Next;
								workingNode.Next = nextWorld;
							}

							workingNode.node = newNodeId;
							workingNode.offset = 1;



						}
					}
					else
					{
						if (workingNode.node == rootNodeId)
						{
							// Root height
							ActivePoint nextWorld = new ActivePoint(rootNodeId, 0);
							nextWorld.Next = workingNode.Next;
							workingNode.Next = nextWorld;
						}
						// Else move the offset node
						workingNode.node = t;
						workingNode.offset = 1;
						// continue on the chain                    
					}
				}
				else // Consuming current node, go along it
				{

					SubstringMatch workingMatch = m;
					if (workingNodeInformation.GetMatchIndex() != newMatchID)
					{
						// If we're not working with our own match, fetch the existing match
						workingMatch = cache.ReadMatch(workingNodeInformation.GetMatchIndex());
					}

					char str1 = workingMatch.Value[workingNodeInformation.GetOffset() + workingNode.offset];
					if (str1 == c)
					{
						workingNode.offset++;
						// We're moving along the chain

					}
					else
					{
						// On an existing node, char is different					
						// Split this node into two
						// Fix pointers on the forked nodes: current one points to the child
						TrieNode prefix = new TrieNode();
						prefix.SetMatchIndex(workingNodeInformation.GetMatchIndex());
						prefix.SetFirstChild(workingNodeInformation.GetFirstChild());
						prefix.SetOffset(workingNodeInformation.GetOffset() + workingNode.offset);
						prefix.SetLength(workingNodeInformation.GetLength() - workingNode.offset);

						// Write the forked node
						uint prefixNode = cache.WriteNode(prefix);

						workingNodeInformation.SetFirstChild(prefixNode);
						workingNodeInformation.SetLength(workingNode.offset);

						// There may be nodes which had this node set as the child, they must now reference
						// the forked node

						// Fork the new child node
						TrieNode newNode = new TrieNode();
						newNode.SetNextSibling(workingNodeInformation.GetFirstChild());
						newNode.SetMatchIndex(newMatchID);
						newNode.SetOffset(i);
						newNode.SetLength(c == '\0' ? 0 : 1);

						// Write this node out
						uint newNodeId = cache.WriteNode(newNode);

						// Wire everything up
						workingNodeInformation.SetFirstChild(newNodeId);
						cache.UpdateNode(workingNode.node, workingNodeInformation);

						// Fixup any pointers which point to the node we just forked
						ActivePoint mtg = first;
						while (mtg != null)
						{
							if (mtg != workingNode && mtg.node == workingNode.node && mtg.offset > workingNode.offset)
							{
								mtg.node = prefixNode;
								mtg.offset -= workingNode.offset;
							}

							mtg = mtg.Next;
						}

						// make us travel along the new node
						workingNode.node = newNodeId;
						workingNode.offset = 1;

					}
				}

				workingNode = nextNode;
				// Skip any duplicates of the next node
				while (nextNode != null && nextNode.node == workingNode.node && nextNode.offset == workingNode.offset)
				{
					workingNode.Next = nextNode = nextNode.Next;
				}

			}
		}
	}


	private void InsertSuffix(SubstringMatch m, uint newMatchID, int start)
	{
		int temp = start;
		uint chainId = rootNodeId;

		TrieNode node = cache.ReadNode(chainId);
		uint prev;

		while (true)
		{
			prev = FindInChain(m.Value[temp], node);

			if (prev == uint.MaxValue)
			{
				TrieNode newNode = new TrieNode();
				newNode.SetNextSibling(node.GetFirstChild());
				newNode.SetMatchIndex(newMatchID);
				newNode.SetOffset(temp);
				newNode.SetLength(m.Value.Length - temp);
				if (newNode.GetLength() > 0)
				{
					TrieNode data = new TrieNode();
					data.SetMatchIndex(newMatchID);
					data.SetOffset(m.Value.Length);
					data.SetLength(0);
					newNode.SetFirstChild(cache.WriteNode(data));
				}

				uint written = cache.WriteNode(newNode);
				node.SetFirstChild(written);
				cache.UpdateNode(chainId, node);
				return;
			}
			else
			{
				TrieNode newNode = cache.ReadNode(prev);
				SubstringMatch readMatch = cache.ReadMatch(newNode.GetMatchIndex());
				int length = newNode.GetLength();
				for (int j = 0; j < newNode.GetLength(); j++)
				{
					if (temp + j >= m.Value.Length)
					{
						length = j;
						break;
					}
					if (readMatch.Value[newNode.GetOffset() + j] != m.Value[temp + j])
					{
						length = j;
						break;
					}
				}

				bool b = false;

				int s = temp;
				TrieNode save = newNode;
				uint savedSearch = prev;

				if (length >= newNode.GetLength())
				{

					if ((temp + length) >= m.Value.Length)
					{

						if (node.GetMatchIndex() != newMatchID)
						{
							TrieNode d = new TrieNode();
							d.SetMatchIndex(newMatchID);
							d.SetNextSibling(newNode.GetFirstChild());
							d.SetOffset(m.Value.Length);
							d.SetLength(0);
							newNode.SetFirstChild(cache.WriteNode(d));
							cache.UpdateNode(prev, newNode);
						}

						b = true;
					}
					else
					{
						// We are popping from the chain
						temp = temp + newNode.GetLength();
						node = newNode;
						chainId = prev;
					}
				}
				else
				{
					// Agreement is shorter than the node, so split it

					// Create a new node which has the unmatched rest of our current node
					TrieNode data = new TrieNode();
					data.SetFirstChild(newNode.GetFirstChild());
					data.SetMatchIndex(newNode.GetMatchIndex());
					data.SetOffset(newNode.GetOffset() + length);
					data.SetLength(newNode.GetLength() - length);
					uint writtenPrefix = cache.WriteNode(data);

					// Update this node to only be prefix
					newNode.SetLength(length);
					newNode.SetFirstChild(writtenPrefix);
					cache.UpdateNode(prev, newNode);

					// We need another node for the rest of our match
					TrieNode prefix = new TrieNode();
					prefix.SetNextSibling(newNode.GetFirstChild());
					prefix.SetMatchIndex(newMatchID);
					prefix.SetOffset(temp + length);
					prefix.SetLength(m.Value.Length - temp - length);
					if (prefix.GetLength() > 0)
					{
						TrieNode prd = new TrieNode();
						prd.SetMatchIndex(newMatchID);
						prd.SetOffset(m.Value.Length);
						prd.SetLength(0);
						prefix.SetFirstChild(cache.WriteNode(prd));
					}
					uint writtenNew = cache.WriteNode(prefix);

					newNode.SetFirstChild(writtenNew);
					cache.UpdateNode(prev, newNode);

					b = true;
				}

				DoFindInChain(m, newMatchID, s, save, savedSearch);

				if (b) return;
			}
		}
	}

	private bool AreAnyNodesChildren(TrieNode node)
	{
		// Walk the children of this node; only zero-length end markers may be there
		uint result = node.GetFirstChild();
		while (result != uint.MaxValue)
		{
			TrieNode tn = cache.ReadNode(result);
			if (tn.GetLength() != 0)
				return false;

			result = tn.GetNextSibling();
		}

		return true;
	}




	/// <summary>Searches the children of the given node for the first one whose
	/// text starts with the specified character.</summary>
	/// <param name="str">The character we're searching for.</param>
	/// <param name="from">The node whose children are searched.</param>
	/// <returns>The identifier of the matching child, or <see cref="uint.MaxValue"/>
	/// if there is none.</returns>
	private uint FindInChain(char str, TrieNode from)
	{

		// Look at all the node's children and find the one whose
		// text starts with the character
		uint first = from.GetFirstChild();
		// Walk all the possible nodes which match a match
		while (first != uint.MaxValue)
		{
			TrieNode tn = cache.ReadNode(first);

			if (tn.GetLength() == 0)
			{
				// Ignore end markers
				first = tn.GetNextSibling();
				continue;
			}

			SubstringMatch m = cache.ReadMatch(tn.GetMatchIndex());
			if (m != null && m.Value[tn.GetOffset()] == str)
				return first;

			// Get next node
			first = tn.GetNextSibling();
		}

		// Nothing was found
		return uint.MaxValue;
	}
	public BuildMode Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
		}
	}

	public int MaxDepth
	{
		get
		{
			return matchLenMax;
		}
		set
		{
			matchLenMax = value;
		}
	}
	#endregion Methods 
}
