/*
 * Graphics page of the settings menu. onEnter fills the controls from the current screen, the
 * quality level and CustomSettings.data, then registers the handlers. Each handler writes straight
 * to Screen, QualitySettings or CustomSettings.data. Choosing a quality level also applies a
 * preset for view distance, SSAO, car flares and anti-aliasing. onLeave saves CustomSettings and
 * unregisters the same handlers, so each enter and leave pair leaves no handler behind.
 */
using CyriTec;
using UnityEngine;

public class SettingsMenuGraphicsState : BasicMenuState {
	[SerializeField]
	private UIResolutionDropdown resolutionDropdown;
	[SerializeField]
	private UILocalizedDropdown displayModeDropdown;
	[SerializeField]
	private UILocalizedDropdown qualitySettingsDropdown;
	[SerializeField]
	private UIToggle ssaoToggle;
	[SerializeField]
	private UIToggle antiAliasingToggle;
	[SerializeField]
	private UIToggle bloomToggle;
	[SerializeField]
	private UIToggle carFlaresToggle;
	[SerializeField]
	private UIToggle alwaysUpdateMirrorsToggle;
	[SerializeField]
	private UISlider viewDistanceSlider;

	protected override void onEnter() {
		// Only width and height are set, which matches what setSelection is given to find the
		// current entry.
		Resolution currentScreenResolution = new Resolution { width = Screen.width, height = Screen.height };
		resolutionDropdown.setSelection(currentScreenResolution);
		// Index 1 means fullscreen and 0 means windowed, which is the same mapping
		// onDisplayModeChange uses.
		displayModeDropdown.setSelectionIndex(Screen.fullScreen ? 1 : 0);
		qualitySettingsDropdown.setSelectionIndex(QualitySettings.GetQualityLevel());
		ssaoToggle.setSelected(CustomSettings.data.usePSESSAO);
		bloomToggle.setSelected(CustomSettings.data.usePSEBloomAndLensFlares);
		antiAliasingToggle.setSelected(CustomSettings.data.usePSEAntiAliasing);
		carFlaresToggle.setSelected(CustomSettings.data.enableCarFlares);
		alwaysUpdateMirrorsToggle.setSelected(CustomSettings.data.alwaysUpdateVehicleMirrors);
		viewDistanceSlider.setValue(CustomSettings.data.viewDistance);

		resolutionDropdown.registerOnInput(onResolutionChange);
		displayModeDropdown.registerOnIndexChange(onDisplayModeChange);
		qualitySettingsDropdown.registerOnIndexChange(onQualitySettingsChange);
		ssaoToggle.registerOnInput(onSSAOChange);
		bloomToggle.registerOnInput(onBloomChange);
		antiAliasingToggle.registerOnInput(onAntiAliasingChange);
		carFlaresToggle.registerOnInput(onCarFlaresChange);
		alwaysUpdateMirrorsToggle.registerOnInput(onUpdateMirrorChange);
		viewDistanceSlider.registerOnInput(onViewDistanceChange);
	}

	private void onResolutionChange(UIResolutionDropdownElement element) {
		var res = element.Value;
		// The current fullscreen state is kept, so changing resolution does not switch the display
		// mode.
		Screen.SetResolution(res.width, element.Value.height, Screen.fullScreen);
	}

	private void onDisplayModeChange(int newIndex) {
		Screen.fullScreen = newIndex == 1;
	}

	private void onQualitySettingsChange(int newIndex) {
		// Each preset array below has five entries, so newIndex must be 0 to 4. A larger quality
		// index throws when the arrays are indexed.
		QualitySettings.SetQualityLevel(newIndex);

		// For example, index 2 gives a view distance of 275 with SSAO on, car flares off and
		// anti-aliasing off. Index 3 turns all three on with a view distance of 350.
		int[] viewDists = new int[] { 110, 180, 275, 350, 400 };
		CustomSettings.data.viewDistance = viewDists[newIndex];
		viewDistanceSlider.setValue(CustomSettings.data.viewDistance);

		bool[] ssaoVals = new bool[] { false, false, true, true, true };
		ssaoToggle.setSelected(ssaoVals[newIndex]);
		// The toggle is updated and then the handler is called directly, so the setting is written
		// whether or not setSelected raises the input event. Bloom is not part of the preset.
		onSSAOChange(ssaoVals[newIndex]);

		bool[] carFlareVals = new bool[] { false, false, false, true, true };
		carFlaresToggle.setSelected(carFlareVals[newIndex]);
		onCarFlaresChange(carFlareVals[newIndex]);

		bool[] antiAliasingVals = new bool[] { false, false, false, true, true };
		antiAliasingToggle.setSelected(antiAliasingVals[newIndex]);
		onAntiAliasingChange(antiAliasingVals[newIndex]);
	}

	private void onSSAOChange(bool value) {
		CustomSettings.data.usePSESSAO = value;
	}

	private void onAntiAliasingChange(bool value) {
		CustomSettings.data.usePSEAntiAliasing = value;
	}

	private void onBloomChange(bool value) {
		CustomSettings.data.usePSEBloomAndLensFlares = value;
	}

	private void onCarFlaresChange(bool value) {
		CustomSettings.data.enableCarFlares = value;
	}

	private void onUpdateMirrorChange(bool value) {
		CustomSettings.data.alwaysUpdateVehicleMirrors = value;
	}
	
	private void onViewDistanceChange(float value) {
		CustomSettings.data.viewDistance = value;
	}

	protected override void onLeave() {
		// The save happens on leave, so every change made while the page was open is written at
		// once.
		CustomSettings.save();
		resolutionDropdown.unregisterOnInput(onResolutionChange);
		displayModeDropdown.unregisterOnIndexChange(onDisplayModeChange);
		qualitySettingsDropdown.unregisterOnIndexChange(onQualitySettingsChange);
		ssaoToggle.unregisterOnInput(onSSAOChange);
		bloomToggle.unregisterOnInput(onBloomChange);
		antiAliasingToggle.unregisterOnInput(onAntiAliasingChange);
		carFlaresToggle.unregisterOnInput(onCarFlaresChange);
		alwaysUpdateMirrorsToggle.unregisterOnInput(onUpdateMirrorChange);
		viewDistanceSlider.unregisterOnInput(onViewDistanceChange);
	}
}
