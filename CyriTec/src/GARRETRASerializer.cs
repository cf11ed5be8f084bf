/*
 * Thin static front end to UnitySerializer from the Serialization library, covering binary, JSON
 * and compressed binary round trips. The static constructor sets the library's global Verbose flag
 * to true. The binary Serialize and Deserialize calls switch it to the caller's choice for one
 * call and then set it back to true. The nested classes are subclasses of the library's
 * serialization attributes under this class's names. The compressed variants feed the binary form
 * through GARRETRACompressor.
 */
using UnityEngine;
using Serialization;

public static class GARRETRASerializer
{

	static GARRETRASerializer ()
	{
		// Set to true to show warnings about the serialization process, normal output is minimal
		UnitySerializer.Verbose = true;
	}

	/// <summary>
	/// Subclasses of the library's attribute types. Whether the serializer recognises them rests on
	/// how the library matches attributes, which may include subclasses.
	/// </summary>
	public class SerializeField : Serialization.SerializeThis
	{
		public SerializeField () : base ()
		{
		}
	}

	public class SerializeAllFields : Serialization.SerializeAll
	{
		public SerializeAllFields () : base ()
		{
		}
	}

	public class DoNotSerializeField : Serialization.DoNotSerialize
	{
		public DoNotSerializeField () : base ()
		{
		}
	}

	public class DoNotSerializePublicFields : Serialization.DoNotSerializePublic
	{
		public DoNotSerializePublicFields () : base ()
		{
		}
	}

	/// <summary>
	/// Serialize to a byte array
	/// </summary>
	/// <param name="obj">The object you want to store, also has to be an inspector variable</param>
	/// <returns>Byte array of the object</returns>
	public static byte[] Serialize (object obj, bool verbose = true)
	{
		UnitySerializer.Verbose = verbose;

		var bytes = UnitySerializer.Serialize (obj);

		// Resets Verbose to true, not to the previous value, whatever the caller passed.
		UnitySerializer.Verbose = true;

		return bytes;
	}

	public static string SerializeToJSON (object obj)
	{
		return UnitySerializer.JSONSerialize (obj);
	}

	public static T Deserialize<T> (byte[] data, bool verbose = true) where T : class
	{
		// The as cast yields null when the data deserializes to some other type, rather than
		// throwing.
		return Deserialize (data, verbose) as T;
	}

	public static object Deserialize (byte[] data, bool verbose = true)
	{
		object returnData = null;

		// The failure is logged and rethrown unchanged. finally restores Verbose on both the
		// success and the failure path.
		try {
			UnitySerializer.Verbose = verbose;
			returnData = UnitySerializer.Deserialize (data);
		} catch {
			Debug.LogWarning ("GARRETRASerializer: Deserialize failed!");
			throw;
		} finally {
			UnitySerializer.Verbose = true;
		}

		return returnData;
	}

	public static T Deserialize<T> (string data) where T : class
	{
		return Deserialize (data) as T;
	}

	public static object Deserialize (string data)
	{
		return UnitySerializer.JSONDeserialize (data);
	}

	/// <summary>
	/// Uses Serialize's default verbose = true. DeserializeCompressed reverses the steps:
	/// decompress first, then binary Deserialize.
	/// </summary>
	public static byte[] SerializeAndCompress (object obj)
	{
		return GARRETRACompressor.Compress (Serialize (obj));
	}

	public static T DeserializeCompressed<T> (byte[] compressedData) where T : class
	{
		return DeserializeCompressed (compressedData) as T;
	}

	public static object DeserializeCompressed (byte[] compressedData)
	{
		return Deserialize (GARRETRACompressor.Decompress (compressedData));
	}
}
