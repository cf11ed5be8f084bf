using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Key of one localized text entry. The default value is Consts.NotSet; a null and an empty key
/// count as the same key.
/// </summary>
[Serializable]
public struct GARRETRALocaKey
{
	public static class Consts
	{
		public static readonly GARRETRALocaKey NotSet = default(GARRETRALocaKey);
		public static readonly GARRETRALocaKey None = new GARRETRALocaKey("None");
	}

	/// <summary>
	/// Set by the generated key table (BUSLocaKeys) once its keys are filled in.
	/// </summary>
	public static Func<List<string>> staticAllKeyGetter;

	/// <summary>
	/// Kept by Unity's serializer (inspector fields) and the save-data serializer (GARRETRASerializer).
	/// </summary>
	[SerializeField, GARRETRASerializer.SerializeField]
	private string _key;

	public GARRETRALocaKey(string key)
	{
		_key = key;
	}

	public string key { get { return _key ?? string.Empty; } }

	public string getKey()
	{
		return key;
	}

	public string localized { get { return Language.Get(key); } }

	public string localize(params object[] args)
	{
		return string.Format(localized, args);
	}

	public bool equals(GARRETRALocaKey other)
	{
		return key == other.key;
	}

	public static List<GARRETRALocaKey> getKeysStartingWith(string prefix)
	{
		return staticAllKeyGetter().FindAll(x => x.StartsWith(prefix)).ConvertAll(x => new GARRETRALocaKey(x));
	}

	public static bool operator ==(GARRETRALocaKey a, GARRETRALocaKey b) { return a.equals(b); }
	public static bool operator !=(GARRETRALocaKey a, GARRETRALocaKey b) { return !a.equals(b); }
	public override bool Equals(object obj) { return obj is GARRETRALocaKey && equals((GARRETRALocaKey)obj); }
	public override int GetHashCode() { return key.GetHashCode(); }

	/// <summary>
	/// Lets a key go straight into Language.Get(string), and a key string stand for its key.
	/// </summary>
	public static implicit operator string(GARRETRALocaKey k) { return k.key; }
	public static implicit operator GARRETRALocaKey(string key) { return new GARRETRALocaKey(key); }
}
