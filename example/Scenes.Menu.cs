// The start's scene builder, front end: the persistent objects the main menu's jobs rest on (language, settings applier), the main
// menu's changelog, mods list and settings pages, and the credits scene.
using System.Collections.Generic;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		public const string credits = "Credits";

		/// <summary>
		/// Creates the two objects under s_persistent, then gives the applier an fxMixerGroup made
		/// from blank assets, with the group's audioMixer set to a blank mixer before the group is
		/// stored.
		/// </summary>
		static partial void buildFirstParts()
		{
			add<SteamLanguageEnforcer>(obj("SteamLanguageEnforcer", s_persistent));
			BUSSettingsApplier applier = add<BUSSettingsApplier>(obj("BUSSettingsApplier", s_persistent));
			UnityEngine.Audio.AudioMixerGroup fx = blank<UnityEngine.Audio.AudioMixerGroup>();
			fx.audioMixer = blank<UnityEngine.Audio.AudioMixer>();
			set(applier, "fxMixerGroup", fx);
		}

		static partial void buildMainMenuParts()
		{
			add<ChangelogBehavior>(obj("Changelog", s_menuCanvas));

			// The mods list: a row per mod pack, a toggle per mod of the pack.
			ModPackEntriesController packs = field<ModPackEntriesController>(s_menuGo.GetComponentsInChildren<ModMenuState>(true)[0], "entriesController");
			// packs comes from the first ModMenuState under s_menuGo; passing true to
			// GetComponentsInChildren also finds inactive children, and the [0] index throws if
			// there is none.
			refs(packs, "modPackContainer");
			GameObject pack = template("ModPackEntry");
			add<LayoutElement>(pack);
			refs(add<ModPackEntry>(pack), "modPackNameText", "modEntriesContainer", "prioUpButton", "prioDownButton");
			// The mod row template is built before it is set as the pack template's
			// modEntryPrefab, so every pack row created from the pack template carries that mod
			// prefab.
			GameObject mod = template("ModEntry");
			refs(add<ModEntry>(mod), "entryToggle", "modNameText");
			set(pack.GetComponent<ModPackEntry>(), "modEntryPrefab", mod);
			set(packs, "modPackEntryPrefab", pack);
			set(packs, "modPackSeperator", template("ModPackSeparator"));

			// The settings panel's pages, with a tab button each.
			TabletMenuSettingsState settings = s_menuGo.GetComponentsInChildren<TabletMenuSettingsState>(true)[0];
			GameObject pages = field<SettingsMenuStateMachine>(settings, "settingsMenuStateMachine").gameObject;
			// Each button object is named from the page type's short Name, e.g.
			// "SettingsMenuAudioStateButton", while its switchToState _name receives the
			// namespace-qualified FullName of the same type.
			foreach (System.Type page in new[] { typeof(SettingsMenuGameState), typeof(SettingsMenuGraphicsState), typeof(SettingsMenuAudioState), typeof(SettingsMenuControlsState) })
				set(field<BasicMenuState.Type>(add<StateButton>(obj(page.Name + "Button", pages)), "switchToState"), "_name", page.FullName);

			SettingsMenuGameState game = state<SettingsMenuGameState>(pages, "Game");
			refs(game, "subtitlesToggle", "driveHelperToggle", "forceFeedbackToggle", "interactorsToggle", "pedestriansSlider", "firstPersonFovSlider", "thirdPersonFovSlider");

			SettingsMenuGraphicsState graphics = state<SettingsMenuGraphicsState>(pages, "Graphics");
			refs(graphics, "resolutionDropdown", "displayModeDropdown", "qualitySettingsDropdown", "ssaoToggle", "antiAliasingToggle", "bloomToggle", "carFlaresToggle",
				"alwaysUpdateMirrorsToggle", "viewDistanceSlider");
			// The resolution dropdown only gets its element prefab here; the display mode and
			// quality dropdowns below also get a fixed elementList, windowed first and fullscreen
			// second, and quality from minimum up to veryHigh.
			dropdown<UIResolutionDropdownElement>(field<UIResolutionDropdown>(graphics, "resolutionDropdown"));
			set(dropdown<UILocalizedDropdownElement>(field<UILocalizedDropdown>(graphics, "displayModeDropdown")), "elementList",
				new List<GARRETRALocaKey> { BUSLocaKeys.ui_settings_display_windowed, BUSLocaKeys.ui_settings_display_fullscreen });
			set(dropdown<UILocalizedDropdownElement>(field<UILocalizedDropdown>(graphics, "qualitySettingsDropdown")), "elementList",
				new List<GARRETRALocaKey> { BUSLocaKeys.ui_settings_quality_minimum, BUSLocaKeys.ui_settings_quality_low, BUSLocaKeys.ui_settings_quality_medium,
					BUSLocaKeys.ui_settings_quality_high, BUSLocaKeys.ui_settings_quality_veryHigh });
			// View distance runs from 100 to 600; wholeNumbers stays unset here, so the slider
			// allows fractional values.
			Slider viewDistance = field<UISlider>(graphics, "viewDistanceSlider").GetComponent<Slider>();
			viewDistance.minValue = 100;
			viewDistance.maxValue = 600;

			SettingsMenuAudioState audio = state<SettingsMenuAudioState>(pages, "Audio");
			// One array feeds both refs and the loop, so a new volume slider needs only one more
			// name here.
			string[] volumes = { "masterVolume", "musicVolume", "sfxVolume", "speechVolume", "ambientVolume" };
			refs(audio, volumes);
			foreach (string volume in volumes)
			{
				Slider slider = field<UISlider>(audio, volume).GetComponent<Slider>();
				// Each volume slider covers whole numbers up to 100, with minValue left at the
				// Slider default of 0.
				slider.maxValue = 100;
				slider.wholeNumbers = true;
			}

			SettingsMenuControlsState controls = state<SettingsMenuControlsState>(pages, "Controls");
			refs(controls, "controllerDropdown", "resetButton", "entryContainer");
			dropdown<UIStringDropdownElement>(field<UIStringDropdown>(controls, "controllerDropdown"));
			GameObject entry = template("ControlSettingsEntry");
			refs(add<ControlSettingsEntry>(entry), "entryText", "primaryKeyButton", "primaryKeyText", "altKeyButton", "altKeyText");
			GameObject separator = template("ControlSettingsSeparator");
			refs(add<ControlSettingsSeparator>(separator), "separatorText");
			GameObject invert = template("ControlSettingsAxisInvert");
			refs(add<ControlSettingsAxisInvert>(invert), "axisNameText", "axisInvertToggle");
			// This one sensitivity template is stored as both fakeAxSensPrefab and
			// ffbSliderPrefab.
			GameObject sensitivity = template("ControlSettingsSlider");
			refs(add<ControlSettingsFakeAxisSensitivity>(sensitivity), "sensitivitySlider", "axisNameText");
			set(set(set(controls, "entryPrefab", entry.GetComponent<ControlSettingsEntry>()), "separatorPrefab", separator.GetComponent<ControlSettingsSeparator>()),
				"axInvPrefab", invert.GetComponent<ControlSettingsAxisInvert>());
			set(set(controls, "fakeAxSensPrefab", sensitivity.GetComponent<ControlSettingsFakeAxisSensitivity>()), "ffbSliderPrefab", sensitivity.GetComponent<ControlSettingsFakeAxisSensitivity>());
			// The list holds a drive separator, Forward and Backward rows that both name
			// forwardAxis, an invert row for lateralAxis, and horn and menu rows that name no
			// axis.
			controls.ControlList = new List<SettingsMenuControlsState.ControlListEntry>
			{
				control(SettingsMenuControlsState.ControlListEntry.Type.Separator, null, null, BUSLocaKeys.ui_settings_controlSeparator_drive),
				control(SettingsMenuControlsState.ControlListEntry.Type.ControlSetting, "Forward", InputSetup.forwardAxis),
				control(SettingsMenuControlsState.ControlListEntry.Type.ControlSetting, "Backward", InputSetup.forwardAxis),
				control(SettingsMenuControlsState.ControlListEntry.Type.AxisInvertSetting, null, InputSetup.lateralAxis),
				control(SettingsMenuControlsState.ControlListEntry.Type.ControlSetting, InputSetup.soundHorn, null),
				control(SettingsMenuControlsState.ControlListEntry.Type.ControlSetting, InputSetup.menu, null),
			};
		}

		/// <summary>
		/// Every entry gets a fresh EntryOptions, so no two entries share one; rows that are not
		/// separators keep separatorLocaKey at default(GARRETRALocaKey).
		/// </summary>
		static SettingsMenuControlsState.ControlListEntry control(SettingsMenuControlsState.ControlListEntry.Type type, string name, string axis, GARRETRALocaKey separator = default(GARRETRALocaKey))
		{
			return new SettingsMenuControlsState.ControlListEntry { type = type, controlName = name, axisName = axis, separatorLocaKey = separator, controlOptions = new ControlSettingsEntry.EntryOptions() };
		}

		/// <summary>A dropdown with its list (closed), the list's element container and an element prefab.</summary>
		static Component dropdown<E>(Component dropdown) where E : UIBasicDropdownElement
		{
			// These refs run first because the next line reads dropDownListObject back through
			// field.
			refs(dropdown, "selectionText", "dropDownListObject");
			// elementContainer is looked up under the list object's GameObject and not under the
			// dropdown itself.
			refsIn(field<RectTransform>(dropdown, "dropDownListObject").gameObject, dropdown, true, "elementContainer");
			// The element template's name comes from the dropdown object's name: a dropdown named
			// "qualitySettingsDropdown" gives "qualitySettingsDropdownElement".
			GameObject element = template(dropdown.name + "Element");
			refs(add<E>(element), "elementText");
			return set(dropdown, "elementPrefab", element.GetComponent<E>());
		}

		/// <summary>
		/// For any name other than credits this returns at once and leaves built as the caller
		/// passed it; for credits, built is set to true before the scene is built.
		/// </summary>
		static partial void buildOther(string name, ref bool built)
		{
			if (name != credits) return;
			built = true;
			GameObject canvas = root("Credits");
			add<Canvas>(canvas);
			CreditsBehavior behavior = add<CreditsBehavior>(canvas);
			refs(behavior, "creditsContainer", "creditsText", "backButton");
			// The container's height, as the laid-out credits text would give it.
			behavior.creditsContainer.sizeDelta = new Vector2(800, 2000);
			// When the credits end, the scene named by mainMenu is the one set to load next.
			behavior.levelToLoadAfter = mainMenu;
		}
	}
}
