/*
 * Keeps an enum value as two strings, its type name and its member name, so Unity can serialize
 * it. The Enum is rebuilt after deserialization or on first read. Setting enumValue writes both
 * strings. A non-empty _tmpType, filled by the constructors and the setter, replaces the
 * serialized _type before parsing. Type.GetType with a name lacking an assembly only searches the
 * calling assembly and mscorlib.
 */
using UnityEngine;
using System;
using UnityEngine.Serialization;

[Serializable]
public class StringSerializedEnum : ISerializationCallbackReceiver
{
	public enum NotInitialized { NotInitialized };

	#region Variables
	private Enum _enumValue;

	private string _tmpType;
	
	[SerializeField, FormerlySerializedAs("serializedString")]
	string _serializedString;

	[SerializeField, FormerlySerializedAs("type")]
	string _type = NotInitialized.NotInitialized.ToString();

	#endregion

	#region Public Interface
	/// <summary>
	/// Sets only the type; with no member name stored, enumValue reads as null.
	/// </summary>
	public StringSerializedEnum(Type T) {
		_tmpType = _type = T.ToString();
	}

	public StringSerializedEnum(Enum val) {
		this.enumValue = val;
	}

	public Enum enumValue {
		get {
			if (_enumValue == null) {
				parseEnumValueFromString ();
			}
			return _enumValue;
		}
		set {
			_enumValue = value;
			_serializedString = (value == null) ? string.Empty : value.ToString ();
			if (value != null) {
				_tmpType = _type = value.GetType().ToString();
			}
		}
	}

	/// <summary>
	/// Returns the cached field without parsing, unlike the enumValue getter, and throws
	/// NullReferenceException when sse is null.
	/// </summary>
	public static implicit operator Enum(StringSerializedEnum sse) {
		return sse._enumValue;
	}
	
	public static implicit operator StringSerializedEnum(Enum val)
	{
		return new StringSerializedEnum(val);
	}
	#endregion
	
	#region ISerializationCallbackReceiver Implementation

	public void OnBeforeSerialize ()
	{
	}

	public void OnAfterDeserialize ()
	{
		parseEnumValueFromString();
	}
	#endregion
	#region Utility Methods
	private void parseEnumValueFromString() {
		if (!string.IsNullOrEmpty (_tmpType)) {
			_type = _tmpType;
		}
		var T = Type.GetType (_type);
		if (T != null && !String.IsNullOrEmpty (_serializedString)) {
			// Enum.Parse throws ArgumentException when the stored name is no longer a member of
			// the type.
			_enumValue = (Enum)Enum.Parse (T, _serializedString);
		} else {
			_enumValue = null;
		}
	}
	#endregion
}
