/*
 * Keeps a browser-style back/forward history of HistoryEntry values in a linked list, with current
 * marking the entry being shown. Visit appends a new entry and drops any forward entries, while
 * GoBack and GoForward move current one step. RemoveExecutable prunes entries tied to one
 * executable, using GetExecutable and the FindPrevious/FindNext searches. An empty history has
 * current null, so neither direction is available.
 */
using System;
using System.Collections.Generic;

using ZalriLio.Shared.Utils;
using ZalriLio.Util;

using ZalriLio.ExceptionHunter.Logic;

internal class NavigationHistory
{
	private LinkedListNode<HistoryEntry> current;
	private readonly LinkedList<HistoryEntry> history = new LinkedList<HistoryEntry>();
	#region Constructor(s)
	internal NavigationHistory()
	{
	}
	#endregion

	#region Back
	/// <summary> Check whether you can go back  </summary>
	internal bool CanGoBack
	{
		get { return this.current != null && this.current.Previous != null; } 
	}

	/// <summary> Go back one item in the history  </summary>
	internal HistoryEntry GoBack()
	{
		if (!this.CanGoBack)
		{
			// Returns null and leaves current unchanged when already at the first entry or when
			// the history is empty.
			return null;
		}
		this.current = this.current.Previous;
		return this.current.Value;
	}
	#endregion

	#region Forward
	/// <summary> Check whether you can go forward  </summary>
	internal bool CanGoForward
	{
		get { return this.current != null && this.current.Next != null; }
	}

	/// <summary> Go forward one item in the history  </summary>
	internal HistoryEntry GoForward()
	{
		if (!this.CanGoForward)
		{
			return null;
		}
		this.current = this.current.Next;
		return this.current.Value;
	}
	#endregion

	#region Add
	internal void Visit(HistoryEntry data)
	{
		// A null entry, or one equal to the current entry, is ignored, so repeated visits to the
		// same place don't stack duplicates.
		if (data == null || (this.current != null && this.current.Value.Equals(data)))
		{
			return;
		}

		LinkedListNode<HistoryEntry> node = new LinkedListNode<HistoryEntry>(data);

		if (this.current != null)
		{
			// Drops forward entries: with A,B,C and current moved back to A, visiting D removes C
			// then B, leaving A,D with current at D.
			while (this.current != this.history.Last)
			{
				this.history.RemoveLast();
			}
		}
		this.history.AddLast(node);
		this.current = node;
	}
	#endregion

	#region Locators
	internal IPortableExecutable GetAssembly(INamespace inamespace)
	{
		if (inamespace != null)
		{
			return inamespace.Assembly;
		}
		return null;
	}

	internal IPortableExecutable GetAssembly(IType item)
	{
		if (item != null)
		{
			return this.GetAssembly(item.Namespace);
		}
		return null;
	}

	internal IPortableExecutable GetAssembly(IMethod item)
	{
		if (item != null)
		{
			// A method resolves through its Parent, a type through its Namespace, and a namespace
			// to its Assembly; a null at any step yields null.
			return this.GetAssembly(item.Parent);
		}
		return null;
	}

	/// <summary> Find out to which executable an entry belongs  </summary>
	internal IPortableExecutable GetExecutable(HistoryEntry data)
	{
		if (data == null || data.IsEmpty)
		{
			return null;
		}

		object item = data.Item;
		if (item is IPortableExecutable)
			return item as IPortableExecutable;
		else if (item is INamespace)
			return this.GetAssembly(item as INamespace);
		else if (item is IType)
			return this.GetAssembly(item as IType);
		else if (item is IMethod)
			return this.GetAssembly(item as IMethod);

		else
			return null;
	}
	#endregion

	#region Cross-link searches
	internal LinkedListNode<HistoryEntry> FindPrevious(LinkedListNode<HistoryEntry> node, IPortableExecutable assembly)
	{
		if (node == null)
		{
			return null; 
		}

		LinkedListNode<HistoryEntry> previous = node.Previous;
		if (previous == null)
		{
			return null; 
		}

		// Executables are compared by reference; the walk recurses toward the head and returns the
		// nearest earlier node whose executable matches, or null.
		if (this.GetExecutable(previous.Value) != assembly)
		{
			return this.FindPrevious(previous, assembly);
		}
		else
		{
			return previous;
		}
	}

	internal LinkedListNode<HistoryEntry> FindNext(LinkedListNode<HistoryEntry> node, IPortableExecutable assembly)
	{
		if (node == null)
		{
			return null; 
		}

		LinkedListNode<HistoryEntry> next = node.Next;
		if (next == null)
		{
			return null; 
		}

		if (this.GetExecutable(next.Value) != assembly)
		{
			return this.FindNext(next, assembly);
		}
		else
		{
			return next;
		}
	}
	#endregion

	#region Clear
	internal void RemoveExecutable(IPortableExecutable assembly)
	{
		if (assembly == null || this.current == null)
		{
			return;
		}
		// The nearest earlier match and everything before it are removed, then the nearest later
		// match and everything after it; e.g. A(x),B(y),C(z, current),D(y),E(w) removing y leaves
		// only C.
		LinkedListNode<HistoryEntry> node = this.FindPrevious(this.current, assembly);
		if (node != null)
		{
			while (this.history.First != node)
			{
				this.history.RemoveFirst();
			}
			this.history.RemoveFirst();
		}

		node = this.FindNext(this.current, assembly);
		if (node != null)
		{
			while (this.history.Last != node)
			{
				this.history.RemoveLast();
			}
			this.history.RemoveLast();
		}

		// If the current entry itself belongs to the executable, the whole history is cleared.
		if (this.current.Value.PE == assembly)
		{
			this.Clear();
		}
	}

	/// <summary> Clear the whole history once and for all  </summary>
	internal void Clear()
	{
		this.history.Clear();
		this.current = null;
	}
	#endregion
}
