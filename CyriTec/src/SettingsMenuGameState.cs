/*
 * Binds the game settings page's toggles and sliders to fields of CustomSettings.data. onEnter
 * copies the stored values into the widgets and then registers a handler per widget that writes
 * each change straight back. onLeave saves the settings and unregisters the same seven handlers,
 * so an enter and leave pair leaves no handler behind.
 */
using UnityEngine.UI;
using Rewired;
using UnityEngine;
using UnityEngine.Serialization;
using CyriTec;

public class SettingsMenuGameState : BasicMenuState
{
    [SerializeField] private UIToggle
        subtitlesToggle,
        driveHelperToggle,
        forceFeedbackToggle,
        interactorsToggle;
    
    [SerializeField] private UISlider
        pedestriansSlider;
        
    /// <summary>
    /// FormerlySerializedAs keeps references saved under the old field name fovSlider.
    /// </summary>
    [SerializeField, FormerlySerializedAs("fovSlider")]
    private UISlider firstPersonFovSlider;
    
    [SerializeField]
    private UISlider thirdPersonFovSlider; 

    protected override void onAwake()
    {
        base.onAwake();
        // First-person field of view is capped at 90 and third-person at 85.
        firstPersonFovSlider.Element.maxValue = 90;
        thirdPersonFovSlider.Element.maxValue = 85;
    }

    protected override void onEnter()
    {
        // Widgets are filled before the handlers are registered below, so this initial fill cannot
        // reach those handlers.
        subtitlesToggle.setSelected(CustomSettings.data.showSubtitles, true);
        driveHelperToggle.setSelected(!CustomSettings.data.realisticDriveMode, true);
        forceFeedbackToggle.setSelected(CustomSettings.data.forceFeedbackEnabled, true);
        interactorsToggle.setSelected(CustomSettings.data.highlightInteractors, true);
        pedestriansSlider.setValue( CustomSettings.data.pedestrianCount );
        firstPersonFovSlider.setValue( CustomSettings.data.firstPersonFoV );
        thirdPersonFovSlider.setValue( CustomSettings.data.thirdPersonFoV );

        subtitlesToggle.registerOnInput(onSubtitlesChanged);
        driveHelperToggle.registerOnInput(onDriveHelperChanged);
        forceFeedbackToggle.registerOnInput(onForceFeedbackChanged);
        interactorsToggle.registerOnInput(onInteractorsChanged);
        pedestriansSlider.registerOnInput(onPedestrianChanged);
        firstPersonFovSlider.registerOnInput(onFirstPersonFOVChanged);
        thirdPersonFovSlider.registerOnInput(onThirdPersonFOVChanged);
    }

    private void onSubtitlesChanged(bool value)
    {
        CustomSettings.data.showSubtitles = value;
    }

    private void onDriveHelperChanged(bool value)
    {
        // Inverted: the toggle on means the drive helper is on, stored as realistic drive mode
        // off.
        CustomSettings.data.realisticDriveMode = !value;
    }

    private void onForceFeedbackChanged(bool value)
    {
        CustomSettings.data.forceFeedbackEnabled = value;
    }

    private void onInteractorsChanged(bool value)
    {
        CustomSettings.data.highlightInteractors = value;
    }

    private void onPedestrianChanged(float value)
    {
        CustomSettings.data.pedestrianCount = value;
    }

    private void onFirstPersonFOVChanged(float value)
    {
        CustomSettings.data.firstPersonFoV = value;
    }

    private void onThirdPersonFOVChanged(float value)
    {
        CustomSettings.data.thirdPersonFoV = value;
    }

    protected override void onLeave()
    {
        // Saved before unregistering; every handler registered in onEnter is removed here.
        CustomSettings.save();
        subtitlesToggle.unregisterOnInput(onSubtitlesChanged);
        driveHelperToggle.unregisterOnInput(onDriveHelperChanged);
        forceFeedbackToggle.unregisterOnInput(onForceFeedbackChanged);
        pedestriansSlider.unregisterOnInput(onPedestrianChanged);
        interactorsToggle.unregisterOnInput(onInteractorsChanged);
        firstPersonFovSlider.unregisterOnInput(onFirstPersonFOVChanged);
        thirdPersonFovSlider.unregisterOnInput(onThirdPersonFOVChanged);
    }
}
