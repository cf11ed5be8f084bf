using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// This manages localization strings for text in the UI.
/// Attach this to any prefab that needs translating.
/// </summary>
[RequireComponent(typeof(Text))]
public class UILocalizationRandom: UILocalization {

	// The random localization key indicates one of the localized strings to choose randomly from.
	[SerializeField]
	protected List<GARRETRALocaKey> _randomLocaKeys;
	
	protected override void onEnable()
	{
		base.onEnable();
		// This runs after the base starts polling, and setKey localizes at once. An empty list
		// keeps the serialized key.
		if(_randomLocaKeys.Count > 0) setKey(HelperFunctions.getRandom(_randomLocaKeys));
	}
}
