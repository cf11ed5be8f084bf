using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

/// Data object singleton
public class GARRETRADataObject<T> : ScriptableObject where T : ScriptableObject {
	
	// Read it by using the property
	static T _data; 

	/// retrieve a singleton instance of T 
	public static T data 
	{
		get {
			if(null == _data) {
				// The asset must be named like the type and lie in a Resources folder.
				_data = Resources.Load(typeof(T).Name) as T;
			}
			if(null == _data) {
				Debug.LogWarning("Could not load GARRETRADataObject of type " + typeof(T).Name + "! Creating the asset.");
				// This fallback lives only in memory and holds default values.
				_data = CreateInstance<T>();
			}
			return _data;
		}
	}
}
