/*
 * Keeps one lazily loaded settings object of type T for each closed generic type, read from and
 * written to a binary file through GARRETRASerializer. Reading data first tries the file and falls
 * back to a new T. save serializes that object and then runs the combined callback of all
 * registered listeners.
 */
using System;
using UnityEngine;

namespace GARRETRA
{
	/// Loads and saves the settings of type T via GARRETRASerializer in a binary file beside the data folder.
	public class CustomSettingsBase<T> where T : class, new()
	{
		/// <summary>
		/// The file named CustomSettings sits in the parent folder of Application.dataPath.
		/// </summary>
		static string _saveIdentifier = Application.dataPath + "/../CustomSettings";

		static T _data = null;

		static Action _onSaveCallback = null;
	    
	    public static T data 
	    {
	        get {
				if(_data == null){
					if(HelperFunctions.fileExists(_saveIdentifier))
					{
						try {
							var bytes = HelperFunctions.readFileBinary(_saveIdentifier);
							_data = GARRETRASerializer.Deserialize<T>(bytes);
						}
						catch(Exception e) {
							Debug.LogException(e);
							Debug.LogError("Exception while loading CustomSettings! Reset to defaults.");
						}
					} 
					// Reached with _data still null when the file is absent, when loading threw,
					// or when the deserializer returned null, so data never returns null.
					if(_data == null) {
						_data = new T();
					}
				} 
				return _data;
	        }
	    }

		public static void save()
		{
			// Goes through the data property, so saving before any read first loads the file or
			// creates defaults.
			HelperFunctions.writeFileBinary(_saveIdentifier, GARRETRASerializer.Serialize(data));
			
			if(_onSaveCallback != null) {
				GARRETRADelegateExecutor.Execute(_onSaveCallback);
			}
		}
		
		public static void registerOnSaveCallback(Action c)
		{
			_onSaveCallback += c;
		}

		public static void unregisterOnSaveCallback(Action c)
		{
			_onSaveCallback -= c;
		}

	}
}
