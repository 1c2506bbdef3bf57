using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;

internal sealed class AssemblyList : Component, IBindingList
{
	// BindingList<T> is a rotten bugger for detecting changes,
	// so we implement some of those interfaces (by trickery)...
	#region IBindingList Members
	public event ListChangedEventHandler ListChanged;

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public object AddNew()
	{
		throw new NotSupportedException();
	}

	/// <summary> No properties support indicing within this source  </summary>
	public void AddIndex(PropertyDescriptor property)
	{
		// we don't support searching, this is okay...
		// - according to the MS doc: "The addition of an index to the index collection should not enable searching."
		throw new NotSupportedException();
	}

	/// <summary> We don't support ordering in the grid, and certainly not via Windows Forms...  </summary>
	public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
	{
		throw new NotSupportedException();
	}

	/// <summary> No properties support indicing within this source  </summary>
	public int Find(PropertyDescriptor property, object key)
	{
		throw new NotSupportedException();
	}

	/// <summary> No properties support indicing within this source  </summary>
	public void RemoveIndex(PropertyDescriptor property)
	{
		throw new NotSupportedException();
	}

	/// <summary> We don't support ordering in the grid, and certainly not via Windows Forms...  </summary>
	public void RemoveSort()
	{
		throw new NotSupportedException();
	}

	/// <summary> Adding new items is not allowed  </summary>
	public bool AllowNew
	{
		get { return false; }
	}

	/// <summary> Editing items is allowed  </summary>
	public bool AllowEdit
	{
		get { return true; }
	}

	/// <summary> Removing items is not allowed  </summary>
	public bool AllowRemove
	{
		get { return false; }
	}

	/// <summary> So, yes indeed we do support change notification  </summary>
	public bool SupportsChangeNotification
	{
		get { return true; }
	}

	/// <summary> Searchability is not supported  </summary>
	public bool SupportsSearching
	{
		get { return false; }
	}

	/// <summary> Sorting is not supported  </summary>
	public bool SupportsSorting
	{
		get { return false; }
	}

	/// <summary> Sorting is not supported, hence it will never be sorted  </summary>
	public bool IsSorted
	{
		get { return false; }
	}

	/// <summary> Sorting is not supported  </summary>
	public PropertyDescriptor SortProperty
	{
		get { throw new NotSupportedException(); }
	}

	/// <summary> Sorting is not supported  </summary>
	public ListSortDirection SortDirection
	{
		get { throw new NotSupportedException(); }
	}
	#endregion

	#region IList Members
	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public int Add(object value)
	{
		throw new NotSupportedException();
	}

	/// <summary> Containment in the source list  </summary>
	public bool Contains(object value)
	{
		return this.items.Contains(value as MissingAssembly);
	}

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public void Clear()
	{
		throw new NotSupportedException();
	}

	/// <summary> Search for the item in the source list  </summary>
	public int IndexOf(object value)
	{
		return this.items.IndexOf(value as MissingAssembly);
	}

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public void Insert(int index, object value)
	{
		throw new NotSupportedException();
	}

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public void Remove(object value)
	{
		throw new NotSupportedException();
	}

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public void RemoveAt(int index)
	{
		throw new NotSupportedException();
	}

	/// <summary> Item indexers  </summary>
	public object this[int index]
	{
		get { return this.items[index]; }
		set { throw new NotSupportedException(); }
	}

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public bool IsReadOnly
	{
		get { return true; }
	}

	/// <summary> We don't support adding to the grid via Windows Forms, so throw exceptions  </summary>
	public bool IsFixedSize
	{
		get { return false; }
	}
	#endregion

	#region ICollection Members
	/// <summary> Copy the source list into an array  </summary>
	public void CopyTo(Array array, int index)
	{
		((ICollection)this.items).CopyTo(array, index);
	}

	/// <summary> Provide the collection size  </summary>
	public int Count
	{
		get { return this.items.Count; }
	}

	/// <summary> Synchronization object of the source list  </summary>
	public object SyncRoot
	{
		get { return ((ICollection)this.items).SyncRoot; }
	}

	/// <summary> We don't need this (yet)  </summary>
	public bool IsSynchronized
	{
		get { return false; }
	}
	#endregion

	#region Enumerator
	/// <summary> Enumerate the source list  </summary>
	public IEnumerator GetEnumerator()
	{
		return (IEnumerator)this.items.GetEnumerator();
	}
	#endregion

	#region Events
	private EventHandler firstItemAdded;

	public event EventHandler FirstItemAdded
	{
		add
		{
			this.firstItemAdded += value;
		}
		remove
		{
			this.firstItemAdded -= value;
		}
	}
	#endregion

	#region Update
	/// <summary> This code intelligently determines what to add, remove or reset...  </summary>
	public void Synchronize(AssemblyLocator context)
	{
		// keep record of all changes to perform individual ChangedItem events after all changes are made
		Dictionary<string, int> changes = new Dictionary<string, int>();

		// keep a record of available assemblies
		Dictionary<string, MissingAssembly> cache = new Dictionary<string, MissingAssembly>();
		foreach (MissingAssembly item in this.items)
		{
			cache[item.FullName] = item;
		}

		// keep track of the first addition and (de-)loaed assemblies
		MissingAssembly sbli;
		foreach (string name in context.NamesOfAvailableAssemblies)
		{
			if (cache.TryGetValue(name, out sbli))
			{
				if (sbli.Resolved)
				{
					sbli.Resolved = false;
					changes[name] = this.items.IndexOf(sbli);
				}
				// remove from "old" collection
				cache.Remove(name);
			}
			else
			{
				// new add
				this.items.Add(new MissingAssembly(name, !context.IsAssemblyLoaded(name)));
				if (this.items.Count == 1 && this.firstItemAdded != null)
				{
					this.firstItemAdded(this, EventArgs.Empty);
				}

				if (this.ListChanged != null)
				{
					this.ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, this.items.Count - 1));
				}
			}
		}

		// None remain that were not added to new collection - they were not available.
		{
			List<string> resolve = new List<string>();
			foreach (MissingAssembly sb in cache.Values)
			{
				if (!sb.Resolved || sb.Location == null)
				{
					try
					{
						if (!sb.Resolved)
						{
							sb.Resolved = true;
							resolve.Add(sb.FullName);
						}
						sb.Location = context.Session[sb.FullName].FileName;
					}
					catch (AssemblyNotLoadedException)
					{
						sb.Location = context.Session.LocateAssembly(sb.FullName);
					}
					changes[sb.FullName] = this.items.IndexOf(sb);
				}
			}
			if (resolve.Count > 0)
			{
				context.ResumeLoadingOfAssemblies(resolve);
			}

			foreach (KeyValuePair<string, int> change in changes)
			{
				if (this.ListChanged != null)
				{
					this.ListChanged(this, new ListChangedEventArgs(ListChangedType.ItemChanged, change.Value));
				}
			}
		}
	}
	#endregion
	/// <summary> Wrap the Source IList in our specialized items  </summary>
	private readonly List<MissingAssembly> items = new List<MissingAssembly>();

	/// <summary> Our default constructor  </summary>
	public AssemblyList()
	{
	}
}
