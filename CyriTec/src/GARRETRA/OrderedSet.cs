/*
 * Keeps unique items in insertion order by pairing a list with a dictionary that maps each item to
 * its list index. Membership tests and IndexOf are dictionary lookups, while enumeration,
 * indexing, copying and conversion all read the list. Every mutator updates both collections
 * together so the stored indices keep matching list positions. Only the last element can be
 * removed, so no stored index ever needs renumbering; other removals log an error and leave the
 * set unchanged.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace GARRETRA
{
public class OrderedSet<T> : IEnumerable, IEnumerable<T>
{
	private List<T> _list;
	private Dictionary<T, int> _set;

	public Int32 Count { get { return _set.Count; } }
	public Boolean IsReadOnly { get { return false; } }

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public OrderedSet()
	{
		_list = new List<T>();
		_set = new Dictionary<T, int>();
	}

	public OrderedSet(int capacity)
	{
		_list = new List<T>(capacity);
		_set = new Dictionary<T, int>(capacity);
	}

	public OrderedSet(IEnumerable<T> list) : this()
	{
		foreach (T item in list)
		{
			Add(item);
		}
	}

	/// <summary>
	/// Returns the item's index whether it was just appended or already present; adding b to [a, b,
	/// c] changes nothing and returns 1.
	/// </summary>
	public int TryAdd(T item)
	{
		int i;
		if (!_set.TryGetValue (item, out i)) {
			i = _list.Count;
			_set[item] = i;
			_list.Add(item);
		}
		return i;
	}

	public void Add(T item)
	{
		if (!_set.ContainsKey(item))
		{
			_set[item] = _list.Count;
			_list.Add(item);
		}
	}

	public void AddRange(IEnumerable<T> items) {
		foreach (T item in items){
			Add (item);
		}
	}

	public void Clear()
	{
		_set.Clear();
		_list.Clear();
	}

	public bool Contains(T item)
	{
		return _set.ContainsKey(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		_list.CopyTo(array, arrayIndex);
	}

	public bool Remove(T item)
	{
		int key;
		if (_set.TryGetValue (item, out key)) {
			if (key == _list.Count - 1) {
				_set.Remove(item);
				// The item is unique in the list, so this removes the tail entry that the index
				// check just confirmed.
				_list.Remove(item);
				return true;
			} else {
				Debug.LogError("Can only remove the last element of the set!");
				return false;
			}
		} else {
			return false;
		}
	}

	public int IndexOf(T item)
	{
		int i;
		if (!_set.TryGetValue(item, out i))
		{
			return -1;
		}
		return i;
	}

	public void RemoveAt(int index)
	{
		if (index >= 0) {
			if (index == _list.Count - 1) {
				PopLast ();
				return;
			} else if (index < _list.Count) {
				Debug.LogError("Can only remove the last element of the set!");
				return;
			}
		}
		// Reached for negative indices and for indices at or past Count, which includes every
		// index on an empty set.
		throw new ArgumentOutOfRangeException("index");
	}

	public T PopLast() {
		var lastElem = _list.last ();
		_set.Remove (lastElem);
		_list.RemoveAt (_list.Count - 1);
		return lastElem;
	}

	public T this[int index]
	{
		get { return _list[index]; }

		set {
			T element = _list[index];
			// Swapping in a value that is already present, including the same element, would give
			// two slots one dictionary entry, so that case only warns.
			if (!_set.ContainsKey(value)) {
				_set.Remove(element);
				// The old element's entry is dropped first so its index can be taken over by the
				// new value.
				_set[value] = index;
				_list[index] = value;
			} else {
				Debug.LogWarning("An element that was already present in the Set should have been set via index access, thus nothing is added/removed. Note that the list might not look like expected!");
			}
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		return _list.GetEnumerator();
	}

	public T[] ToArray()
	{
		return _list.ToArray();
	}

	public List<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter)
	{
		return _list.ConvertAll(converter);
	}
}
}
