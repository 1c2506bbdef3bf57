// Stand-in for the C5 collections library: C5.ArrayList<T> over System.Collections.Generic.List<T>.
// The equality comparer given to the constructor decides Contains, IndexOf and Remove, as in C5.
using System;
using SCG = System.Collections.Generic;

namespace C5
{
	[Serializable]
	public class ArrayList<T> : IList<T>
	{
		private readonly SCG.List<T> m_Items;
		private readonly SCG.IEqualityComparer<T> m_Comparer;

		public ArrayList()
			: this(8, SCG.EqualityComparer<T>.Default)
		{
		}

		public ArrayList(int capacity)
			: this(capacity, SCG.EqualityComparer<T>.Default)
		{
		}

		public ArrayList(SCG.IEqualityComparer<T> itemEqualityComparer)
			: this(8, itemEqualityComparer)
		{
		}

		public ArrayList(int capacity, SCG.IEqualityComparer<T> itemEqualityComparer)
		{
			if (itemEqualityComparer == null)
				throw new ArgumentNullException("itemEqualityComparer");
			m_Items = new SCG.List<T>(capacity);
			m_Comparer = itemEqualityComparer;
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public T this[int index]
		{
			// An index out of range throws ArgumentOutOfRangeException here, unlike C5, which
			// throws IndexOutOfRangeException.
			get { return m_Items[index]; }
			set { m_Items[index] = value; }
		}

		public bool Add(T item)
		{
			m_Items.Add(item);
			return true;
		}

		void SCG.ICollection<T>.Add(T item)
		{
			m_Items.Add(item);
		}

		public void AddAll(SCG.IEnumerable<T> items)
		{
			// a copy first: the items may come from this list itself
			m_Items.AddRange(new SCG.List<T>(items));
		}

		public void Insert(int index, T item)
		{
			m_Items.Insert(index, item);
		}

		public int IndexOf(T item)
		{
			for (int i = 0; i < m_Items.Count; i++)
			{
				if (m_Comparer.Equals(m_Items[i], item))
					return i;
			}
			return -1;
		}

		public bool Contains(T item)
		{
			return IndexOf(item) >= 0;
		}

		public bool Remove(T item)
		{
			int index = IndexOf(item);
			if (index < 0)
				return false;
			m_Items.RemoveAt(index);
			return true;
		}

		public T RemoveAt(int index)
		{
			T item = m_Items[index];
			m_Items.RemoveAt(index);
			return item;
		}

		void SCG.IList<T>.RemoveAt(int index)
		{
			m_Items.RemoveAt(index);
		}

		public void Clear()
		{
			m_Items.Clear();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			m_Items.CopyTo(array, arrayIndex);
		}

		public void Sort(SCG.IComparer<T> comparer)
		{
			m_Items.Sort(comparer);
		}

		/// <summary>
		/// Changing the list during enumeration throws InvalidOperationException here, unlike C5,
		/// which throws CollectionModifiedException.
		/// </summary>
		public SCG.IEnumerator<T> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
	}
}
