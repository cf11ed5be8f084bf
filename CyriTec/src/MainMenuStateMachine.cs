/*
 * Wires the main menu's settings, mods, credits and quit buttons to state switches, a scene load
 * or a quit confirmation. On start it fades in, sets the menu music when a MusicManager exists,
 * and reads the process command line for a Steam lobby invite, joining it at most once. The
 * settings object is shown only by the settings button; leaving for companies or mods hides it
 * again.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuStateMachine : CyriTec.SingletonMenuStateMachine<MainMenuStateMachine>, GARRETRAFriendSingleton<MusicManager>.Friend
{
    #region Variables
    //============================================================================================
    // Variables
    //============================================================================================

    [SerializeField]
    private CyriTec.UIButton settingsButton;
    [SerializeField]
    private CyriTec.UIButton settingsCancelButton;
    [SerializeField]
    private GameObject settingsStateObject;
    [SerializeField]
    CyriTec.UIButton quitButton;

    [SerializeField]
    CyriTec.UIButton modsButton;

    [SerializeField]
    CyriTec.UIButton creditsButton;

    #endregion

    #region Unity Functions
    //============================================================================================
    // Unity Functions
    //============================================================================================

    protected override void onAwake()
    {
        base.onAwake();
        settingsButton.registerOnInput(settingsButtonPressed);
        settingsCancelButton.registerOnInput(settingsCancelButtonPressed);
        quitButton.registerOnInput(quitButtonClicked);
        modsButton.registerOnInput(modsButtonClicked);
        creditsButton.registerOnInput(creditsButtonClicked);
        // The settings panel starts hidden.
        settingsStateObject.SetActive(false);
    }

    private void creditsButtonClicked(byte value)
    {
       // Loads the credits scene directly instead of switching a menu state.
       Application.LoadLevel(GARRETRASingleton<LevelSwitcher>.inst.getCreditsScene());
    }

    protected override void onStart()
    {
        GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 2f);
        // The menu music is set only when the MusicManager lookup converts to true, so a missing
        // manager just skips it.
        if ((bool)GARRETRAFriendSingleton<MusicManager>.instance<MainMenuStateMachine>(this))
        {
            GARRETRAFriendSingleton<MusicManager>.instance<MainMenuStateMachine>(this).setNewState(MusicManager.MusicState.MainMenu);
        }

        Debug.Log("CMD Arguments: " + System.Environment.CommandLine);
        string[] args = System.Environment.GetCommandLineArgs();
        // Example: arguments game.exe +connect_lobby 123 give index 1, and 1 + 1 < 3 lets args[2]
        // be read; a flag that is absent (-1) or comes last is ignored.
        int lobbyArgIndex = HelperFunctions.FindIndexOf<string>(args, "+connect_lobby");
        if (lobbyArgIndex != -1 && lobbyArgIndex + 1 < args.Length)
        {
            Debug.Log("Command line specifies an accepted invite to lobby with ID: " + args[lobbyArgIndex + 1]);
            ulong lobbyId;
            // A lobby ID that doesn't parse as an unsigned 64-bit number is ignored.
            if (ulong.TryParse(args[lobbyArgIndex + 1], out lobbyId))
            {
                Debug.LogWarning("Joining lobby " + lobbyId);
                // The flag is set before joining, so a later start doesn't join the same invite
                // again while the flag stays set.
                if (!Registry.commandLineInvitationHandled)
                {
                    Registry.commandLineInvitationHandled = true;
                    GARRETRASingleton<SteamManager>.inst.manuallyJoinLobby(new CSteamID(lobbyId));
                }
            }
        }
    }

    private void settingsButtonPressed(byte value)
    {
        settingsStateObject.SetActive(true);
        // The panel is shown before the switch to TabletMenuSettingsState.
        CyriTec.SingletonMenuStateMachine<MainMenuStateMachine>.inst.switchToState<TabletMenuSettingsState>();
    }

    private void settingsCancelButtonPressed(byte value)
    {
        settingsStateObject.SetActive(false);
        CyriTec.SingletonMenuStateMachine<MainMenuStateMachine>.inst.switchToState<CompaniesMenuState>();
    }

    private void quitButtonClicked(byte value)
    {
        GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(handleQuitDialogue, GeneralDialogue.DialogueMode.YesNo, BUSLocaKeys.dlg_quitGame_title, BUSLocaKeys.dlg_quitGame_content);
    }

    private void handleQuitDialogue(DialogueResult res)
    {
        if (res == DialogueResult.Yes)
        {
            // Only a Yes answer quits; any other result does nothing.
            Application.Quit();
        }
    }

    private void modsButtonClicked(byte value)
    {
        // Hides the settings panel in case it was open before switching to the mod menu.
        settingsStateObject.SetActive(false);
        CyriTec.SingletonMenuStateMachine<MainMenuStateMachine>.inst.switchToState<ModMenuState>();
    }
    #endregion
}
