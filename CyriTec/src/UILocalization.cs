using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// This manages localization strings for text in the UI.
/// Attach this to any prefab that needs translating.
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocalization: GARRETRAMonoBehaviour, ISerializationCallbackReceiver {

	
	// The localization key indicates the localized string.
	// If it is not set, the game object's 
	// name will be taken instead!
	[SerializeField]
	protected GARRETRALocaKey _locaKey;
	
	// The deprecated key field will not be visible, but is still here to
	// load deprecated data. 
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("_key")]
	[HideInInspector]
	private string _deprecatedKey = string.Empty;
	
	// This is set to remember whether the key was set at least once, 
	// and thus contains a valid localized string.
	private bool _localizedOnce = false;
	
	// The language is remembered to detect changes.
	private LanguageCode _language = LanguageCode.None;
	
	
	/// Serialization callbacks, so we can migrate from a string key to a special key.
	
	public void OnBeforeSerialize()
	{
		// Migrate: write contents into the deprecated field, so old saves get loaded right
		_deprecatedKey = _locaKey.getKey();
	}

	/// <summary>
	/// If the key is empty after loading, the old string field is used instead, so data saved
	/// before the key type existed keeps its key.
	/// </summary>
	public void OnAfterDeserialize()
	{
		// Migrate: if this is deserialized for the first time the special key might be empty/null
		if(string.IsNullOrEmpty(_locaKey.getKey()))
		{
			// Migrate: key is not set, but we loaded an old save, which has a set key
			_locaKey = new GARRETRALocaKey(_deprecatedKey);
		}
	}

	public string getLocalizedText()
	{
		// A NotSet key uses the game object's name as the lookup key.
		return Language.Get (_locaKey == GARRETRALocaKey.Consts.NotSet ? gameObject.name : _locaKey.getKey());
	}
	
	public void setKey(string key)
	{
		setKey(new GARRETRALocaKey (key));
	}

	public void setKey(GARRETRALocaKey key)
	{
		_locaKey = key;
		Localize();
	}
	
	protected override void onEnable()
	{
		base.onEnable();
		// The base OnDisable stops all coroutines, so each enable runs exactly one polling loop.
		StartCoroutine(slowUpdateCo());
	}
	
	/// Listens for language changes and keeps the translated text up to date.
	IEnumerator slowUpdateCo()
	{
		while(true)
		{
			// The first pass after enable localizes unless setKey already did, and later passes
			// only act on a language change.
			if(!_localizedOnce || languageChanged())
			{
				Localize ();
			}
			// This polls every 0.2 seconds of real time, so a language switch still shows while
			// Time.timeScale is 0.
			yield return WaitForSecondsRT(0.2f);
		}
	}
	
	
	// Loads and sets the desired localized string.
	public void Localize()
	{
		_localizedOnce = true;
		Text textField = GetComponent<Text>();
		
		string localizedString = getLocalizedText();
		
		if(textField != null)
		{
			textField.text = localizedString;
		}
		// The language is stored after the text is set, so the next poll compares against the
		// language that was shown.
		_language = Language.CurrentLanguage();
	}
	
	// Checks if the language changed since the last check.
	private bool languageChanged()
	{
		return _language != Language.CurrentLanguage();
	}
}
