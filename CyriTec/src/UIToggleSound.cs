/*
 * Plays a configured UISoundEvent through UISoundController when the UIToggle on the same
 * GameObject reports that it is selected. The handler is registered in onAwake and removed in
 * onDestroy. A missing UIToggle logs an error and registers nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

/// <summary>
/// Component should be attached to toggles that should trigger a sound when selected.
/// </summary>
public class UIToggleSound : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend
{
    [SerializeField]
    StringSerializedEnum                        _sndEvent = new StringSerializedEnum(typeof(UISoundEvent));
    [HideInInspector]
    public float                                volume = 1.0f;

    CyriTec.UIToggle                   _toggle;


    protected override void onAwake()
    {
        _toggle = GetComponent<CyriTec.UIToggle>();
        if (_toggle == null)
        {
            Debug.LogError("UIToggle component is missing");
            return;
        }
        _toggle.registerOnInput(onToggleClicked);
    }



    private void onToggleClicked(bool selected)
    {
        // Deselection is silent. Only calls with selected set to true play the sound.
        if (selected)
        {
            if (_sndEvent.enumValue != null)
            {
                GARRETRAFriendSingleton<UISoundController>.instance(this).play((UISoundEvent)_sndEvent.enumValue);
            }
        }
    }


    protected override void onDestroy()
    {
        if (_toggle != null)
        {
            // Unregistering keeps the toggle from calling back into a destroyed component.
            _toggle.unregisterOnInput(onToggleClicked);
        }
    }
}
