/*
 * Stores one trie node as plain data: its edge text, given as an offset and length into a stored
 * match's text, plus the identifiers of that match, its first child and its next sibling, where
 * uint.MaxValue means none. A node's children form a linked list that starts at its first child
 * and follows each next sibling.
 */
using System;

internal sealed class TrieNode : ICloneable
{
	uint _matchIndex = uint.MaxValue;
	int _offset;
	int _length;
	uint _firstChild = uint.MaxValue;
	uint _nextSibling = uint.MaxValue;

	public TrieNode()
	{
	}

	public TrieNode(TrieNode node)
	{
		_matchIndex = node._matchIndex;
		_offset = node._offset;
		_length = node._length;
		_firstChild = node._firstChild;
		_nextSibling = node._nextSibling;
	}

	public object Clone()
	{
		return new TrieNode(this);
	}

	public uint GetMatchIndex()
	{
		return _matchIndex;
	}

	public void SetMatchIndex(uint value)
	{
		_matchIndex = value;
	}

	public int GetOffset()
	{
		return _offset;
	}

	public void SetOffset(int value)
	{
		_offset = value;
	}

	public int GetLength()
	{
		return _length;
	}

	public void SetLength(int value)
	{
		_length = value;
	}

	public uint GetFirstChild()
	{
		return _firstChild;
	}

	public void SetFirstChild(uint value)
	{
		_firstChild = value;
	}

	public uint GetNextSibling()
	{
		return _nextSibling;
	}

	public void SetNextSibling(uint value)
	{
		_nextSibling = value;
	}
}
