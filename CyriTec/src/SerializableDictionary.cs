/*
 * Dictionary that Unity's serializer can store, even though Unity cannot serialize Dictionary
 * itself. Before serialization every entry is copied into the serialized keyValuePairs list as a
 * Pair. After deserialization the dictionary is rebuilt from that list. The list is only a
 * transfer buffer: between these callbacks it can be stale, and the dictionary itself holds the
 * live data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	/// <summary>
	/// Filled only in OnBeforeSerialize and read only in OnAfterDeserialize. Edits made to it at
	/// other times are lost.
	/// </summary>
	[SerializeField] private List<Pair<TKey, TValue>> keyValuePairs;

	public SerializableDictionary ()
	{
	}

	public SerializableDictionary (IEqualityComparer<TKey> comparer) : base (comparer)
	{
	}

	public SerializableDictionary ([NotNull] IDictionary<TKey, TValue> dictionary) : base (dictionary)
	{
	}

	public SerializableDictionary (int capacity) : base (capacity)
	{
	}

	public SerializableDictionary ([NotNull] IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer) : base (dictionary, comparer)
	{
	}

	public SerializableDictionary (int capacity, IEqualityComparer<TKey> comparer) : base (capacity, comparer)
	{
	}

	/// <summary>
	/// Supports .NET's ISerializable-based deserialization, which is separate from Unity's callback
	/// path.
	/// </summary>
	protected SerializableDictionary (SerializationInfo info, StreamingContext context) : base (info, context)
	{
	}

	#region ISerializationCallbackReceiver implementation

	public void OnAfterDeserialize ()
	{
		// Assigning through the indexer lets a later duplicate key overwrite an earlier one
		// instead of throwing. Entries already present but absent from the list are dropped.
		Clear ();
		foreach (var pair in keyValuePairs) {
			this [pair.first] = pair.second;
		}
	}

	public void OnBeforeSerialize ()
	{
		if (keyValuePairs == null) {
			// On the first serialization the list is sized to the current entry count. Later
			// passes reuse the same list after clearing it.
			keyValuePairs = new List<Pair<TKey, TValue>> (Count);
		} else {
			keyValuePairs.Clear ();
		}

		// Copies every key and value in the dictionary's enumeration order.
		foreach (var keyValuePair in this) {
			keyValuePairs.Add (new Pair<TKey, TValue> (keyValuePair.Key, keyValuePair.Value));
		}
	}

	#endregion
}
