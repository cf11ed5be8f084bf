/*
 * Plays a configured UISoundEvent through UISoundController whenever the UIButton on the same
 * GameObject reports input. The handler is registered in onAwake and removed in onDestroy. Without
 * a UIButton, an error is logged and nothing is registered.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

/// <summary>
/// Component should be attached to buttons that should trigger a sound when pressed.
/// </summary>
public class UIButtonSound : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend
{
    [SerializeField]
    StringSerializedEnum                        _sndEvent = new StringSerializedEnum(typeof(UISoundEvent));
    [HideInInspector]
    public       float                          volume = 1.0f;

    CyriTec.UIButton                   _button;

    protected override void onAwake()
    {
        _button = GetComponent<CyriTec.UIButton>();
        if (_button == null)
        {
            Debug.LogError("UIButton component is missing");
            return;
        }
        _button.registerOnInput(onButtonClicked);
    }


    /// <summary>
    /// The input value is ignored, so any reported input plays the sound.
    /// </summary>
    private void onButtonClicked(byte value)
    {
        playButtonSound();
    }


    public void playButtonSound()
    {
        // Nothing plays while no sound event is selected.
        if (_sndEvent.enumValue != null)
        {
            GARRETRAFriendSingleton<UISoundController>.instance(this).play((UISoundEvent)_sndEvent.enumValue);
        }
    }


    protected override void onDestroy()
    {
        if (_button != null)
        {
            // Unregistering keeps the button from calling back into a destroyed component.
            _button.unregisterOnInput(onButtonClicked);
        }
    }
}
