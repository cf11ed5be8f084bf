/*
 * Binds five volume sliders to the stored CustomSettings audio levels while this menu state is
 * active. Stored levels are fractions, shown on the sliders as 0 to 100. Each slider change
 * converts back, writes its field and saves at once. Handlers are registered on enter and removed
 * on leave, so each visit adds one of each.
 */
using CyriTec;
using UnityEngine;

public class SettingsMenuAudioState : BasicMenuState
{
    [SerializeField] private UISlider masterVolume;
    [SerializeField] private UISlider musicVolume;
    [SerializeField] private UISlider sfxVolume;
    [SerializeField] private UISlider speechVolume;
    [SerializeField] private UISlider ambientVolume;

    protected override void onEnter()
    {
        var customSettingsData = CustomSettings.data;
        // Values are set before the handlers are registered, so loading them does not write or
        // save settings. The int cast truncates, so a stored 0.755 shows as 75.
        masterVolume.setValue((int) (customSettingsData.audioGlobalVolume * 100));
        musicVolume.setValue((int) (customSettingsData.audioMusicVolume * 100));
        sfxVolume.setValue((int) (customSettingsData.audioFXVolume * 100));
        speechVolume.setValue((int) (customSettingsData.audioSpeechVolume * 100));
        ambientVolume.setValue((int) (customSettingsData.audioAmbientVolume * 100));
        masterVolume.registerOnInput(onMasterVolumeChange);
        musicVolume.registerOnInput(onMusicVolumeChange);
        sfxVolume.registerOnInput(onSFXVolumeChange);
        speechVolume.registerOnInput(onSpeechVolumeChange);
        ambientVolume.registerOnInput(onAmbientVolumeChange);
    }

    private void onMasterVolumeChange(float value)
    {
        // Example: a slider value of 75 stores 0.75.
        CustomSettings.data.audioGlobalVolume = value / 100f;
        CustomSettings.save();
    }

    private void onMusicVolumeChange(float value)
    {
        CustomSettings.data.audioMusicVolume = value / 100f;
        CustomSettings.save();
    }

    private void onSFXVolumeChange(float value)
    {
        CustomSettings.data.audioFXVolume = value / 100f;
        CustomSettings.save();
    }

    private void onSpeechVolumeChange(float value)
    {
        CustomSettings.data.audioSpeechVolume = value / 100f;
        CustomSettings.save();
    }

    private void onAmbientVolumeChange(float value)
    {
        CustomSettings.data.audioAmbientVolume = value / 100f;
        CustomSettings.save();
    }

    protected override void onLeave()
    {
        // Each handler added in onEnter is removed here; the order differs, which does not matter
        // for removal.
        masterVolume.unregisterOnInput(onMasterVolumeChange);
        musicVolume.unregisterOnInput(onMusicVolumeChange);
        speechVolume.unregisterOnInput(onSpeechVolumeChange);
        sfxVolume.unregisterOnInput(onSFXVolumeChange);
        ambientVolume.unregisterOnInput(onAmbientVolumeChange);
    }
}
