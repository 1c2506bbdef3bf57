// Stand-in for the C5 collections library: C5.HashSet<T> over System.Collections.Generic.HashSet<T>.
using System;
using SCG = System.Collections.Generic;

namespace C5
{
	[Serializable]
	public class HashSet<T> : ICollection<T>
	{
		private readonly SCG.HashSet<T> m_Items;

		public HashSet()
			: this(SCG.EqualityComparer<T>.Default)
		{
		}

		public HashSet(SCG.IEqualityComparer<T> itemEqualityComparer)
		{
			if (itemEqualityComparer == null)
				throw new ArgumentNullException("itemEqualityComparer");
			m_Items = new SCG.HashSet<T>(itemEqualityComparer);
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>Adds the item unless an equal one is there; true when it was added.</summary>
		public bool Add(T item)
		{
			return m_Items.Add(item);
		}

		void SCG.ICollection<T>.Add(T item)
		{
			m_Items.Add(item);
		}

		public void AddAll(SCG.IEnumerable<T> items)
		{
			foreach (T item in new SCG.List<T>(items))
				m_Items.Add(item);
		}

		public bool Contains(T item)
		{
			return m_Items.Contains(item);
		}

		public bool Remove(T item)
		{
			return m_Items.Remove(item);
		}

		public void Clear()
		{
			m_Items.Clear();
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			m_Items.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Changing the set during enumeration throws InvalidOperationException here, unlike C5,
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
