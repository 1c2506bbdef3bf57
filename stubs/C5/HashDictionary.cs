// Stand-in for the C5 collections library: C5.HashDictionary<K,V> over System.Collections.Generic.Dictionary<K,V>.
using System;
using SCG = System.Collections.Generic;

namespace C5
{
	[Serializable]
	public class HashDictionary<K, V> : IDictionary<K, V>
	{
		private readonly SCG.Dictionary<K, V> m_Items;

		public HashDictionary()
			: this(SCG.EqualityComparer<K>.Default)
		{
		}

		public HashDictionary(SCG.IEqualityComparer<K> keyEqualityComparer)
		{
			if (keyEqualityComparer == null)
				throw new ArgumentNullException("keyEqualityComparer");
			m_Items = new SCG.Dictionary<K, V>(keyEqualityComparer);
		}

		public V this[K key]
		{
			// A missing key throws KeyNotFoundException here, unlike C5, which throws
			// NoSuchItemException.
			get { return m_Items[key]; }
			set { m_Items[key] = value; }
		}

		public int Count
		{
			get { return m_Items.Count; }
		}

		public SCG.ICollection<K> Keys
		{
			get { return m_Items.Keys; }
		}

		public SCG.ICollection<V> Values
		{
			get { return m_Items.Values; }
		}

		public void Add(K key, V value)
		{
			if (m_Items.ContainsKey(key))
				throw new DuplicateNotAllowedException("Key being added: '" + key + "'");
			m_Items.Add(key, value);
		}

		public bool Contains(K key)
		{
			return m_Items.ContainsKey(key);
		}

		public bool Find(K key, out V value)
		{
			return m_Items.TryGetValue(key, out value);
		}

		public bool Remove(K key)
		{
			return m_Items.Remove(key);
		}

		public void Clear()
		{
			m_Items.Clear();
		}

		public SCG.IEnumerator<SCG.KeyValuePair<K, V>> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
	}
}
