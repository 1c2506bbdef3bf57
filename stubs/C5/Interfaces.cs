// Stand-in for the C5 collections library (not served by any package registry here).
// Only the interfaces and members the program calls, written over System.Collections.Generic.
using SCG = System.Collections.Generic;

namespace C5
{
	/// <summary>A collection that items can be added to.</summary>
	public interface IExtensible<T> : SCG.IEnumerable<T>
	{
		/// <summary>Adds an item; false when the collection refuses it (a set that holds it already).</summary>
		bool Add(T item);

		void AddAll(SCG.IEnumerable<T> items);
	}

	/// <summary>A C5 collection, usable wherever a standard collection is expected.</summary>
	public interface ICollection<T> : IExtensible<T>, SCG.ICollection<T>
	{
		new bool Add(T item);
	}

	/// <summary>A C5 list, usable wherever a standard list is expected.</summary>
	public interface IList<T> : ICollection<T>, SCG.IList<T>
	{
		/// <summary>Removes the item at <paramref name="index"/> and returns it.</summary>
		new T RemoveAt(int index);

		void Sort(SCG.IComparer<T> comparer);
	}

	/// <summary>A C5 dictionary.</summary>
	public interface IDictionary<K, V> : SCG.IEnumerable<SCG.KeyValuePair<K, V>>
	{
		/// <summary>Gets the value of a key (throws when it is missing); setting adds or updates.</summary>
		V this[K key] { get; set; }

		int Count { get; }

		SCG.ICollection<K> Keys { get; }

		SCG.ICollection<V> Values { get; }

		/// <summary>Adds a new entry; throws <see cref="DuplicateNotAllowedException"/> when the key is there already.</summary>
		void Add(K key, V value);

		bool Contains(K key);

		/// <summary>Looks a key up; when it is missing, <paramref name="value"/> is the default and the result false.</summary>
		bool Find(K key, out V value);

		bool Remove(K key);

		void Clear();
	}
}
