/*
 * Owns one instance of each dialogue panel and opens them for callers anywhere in the game. Each
 * open method marks the panel as active through setBackgroundForDialogue, activates it, and
 * registers both the caller's callback and a private handler that hides and unmarks the panel when
 * it reports a result. The shared background stays visible while any panel is marked. Finished-job
 * dialogues for several jobs are shown one after another by a coroutine that polls a flag set by
 * their close handler. Update switches two overlays every frame from Company and SteamManager
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

/**
* A manager class for easy and intuitive global usage of dialogues.
*/
public class DialogueManager : GARRETRASingleton<DialogueManager>, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend {
  [SerializeField]
  private GameObject _background;

  [SerializeField]
  private DriverSelectionDialogue _driverSelectionDialogue;

  [SerializeField]
  private CreateJobOfferDialogue _createJobOfferDialogue;

  [SerializeField]
  private DriveDialogue _driveDialogue;

  [SerializeField]
  private PreferredControllerDialogue _preferredControllerDialogue;

  [SerializeField]
  private GeneralDialogue _generalDialogue;

  [SerializeField]
  private GeneralInputDialogue _generalInputDialogue;

  [SerializeField]
  private JobFinishedDialogue _jobFinishedDialogue;

  [SerializeField]
  private BusRaceCompletedDialogue _busRaceCompletedDialogue;

  [SerializeField]
  private TickCompletedDialogue _tickCompletedDialogue;

  [SerializeField]
  private ParcourDriveCompletedDialogue _parcourDriveCompletedDialogue;

  [SerializeField]
  private ConnectionIssueDialogue _connectionIssueDialogue;

  [SerializeField]
  private AcquireLockOverlay _acquireLockOverlay;

  [SerializeField]
  private JoiningCompanyOverlay _joiningCompanyOverlay;
  #region Dialogue Banner Sprites
  [Header("Dialogue Banner Sprites")]
  public Sprite tutorialBanner;
  public Sprite shareholderJoinedBanner;
  public Sprite driverLevelUpBanner;
  public Sprite bigAccidentBanner;
  #endregion

  /// <summary>
  /// Set by jobFinishedDialogueClosed, then polled and reset by openJobFinishedDialoguesSequence to
  /// move on to the next job.
  /// </summary>
  private bool _showNextJobFinishedDialogue;

  /// <summary>
  /// Dialogues currently counted as open. A set, so a double activation cannot inflate the count
  /// that decides background visibility.
  /// </summary>
  private HashSet<BasicDialogue> _activeDialogues = new HashSet<BasicDialogue>();

  /// <summary>
  /// Null if the background has no Image; sprite and colour are then never set.
  /// </summary>
  private Image _bgImage;

  /// <summary>
  /// Replaced in onAwake by the Image's inspector colour, and used whenever no colour is passed.
  /// </summary>
  private Color _defaultBGColor = Color.white;

  /// <summary>
  /// Only the most recent reference returned by openGeneralDialogue; each call replaces it.
  /// </summary>
  private DialogueReference _curReference;

  /// <summary>
  /// True from openConnectionIssueDialogue until onCloseConnectionIssueDialogue runs; while set,
  /// further opens only add callbacks.
  /// </summary>
  private bool _isConnIssueDlgShowing;

  /// <summary>
  /// Copied from allowAutoClose on the first open and read by autocloseConnectionIssueDialogue.
  /// </summary>
  private bool _autoCloseConnectionIssueDialogue;

  /// <summary>
  /// True from openJobCompleteDialogues until the last job dialogue of the sequence is closed.
  /// </summary>
  private bool _areJobOfferDialoguesShowing;

  /// <summary>
  /// True while at least one dialogue is marked active by setBackgroundForDialogue.
  /// </summary>
  public bool isDialogActive() {
    return _activeDialogues.Count > 0;
  }

  public bool isConnectionIssueDialogueShowing() {
    return _isConnIssueDlgShowing;
  }

  public bool areJobOfferCompletedDialoguesShowing() {
    return _areJobOfferDialoguesShowing;
  }

  /**
     * Refreshes the leaderboards of the tick completed dialogue borrowing the already created leaderboard entries.
     */
  public void refreshTickCompleteDialogueLeaderboardEntries() {
    _tickCompletedDialogue.refreshLeaderboardEntries();
  }

  protected override void onAwake() {
    base.onAwake();
    _bgImage = _background.GetComponent<Image>();
    if (_bgImage != null) {
      _defaultBGColor = _bgImage.color;
    }
  }

  /// <summary>
  /// Only these two panels are deactivated here.
  /// </summary>
  protected override void onStart() {
    base.onStart();
    _background.SetActive(false);
    _driverSelectionDialogue.gameObject.SetActive(false);
    _createJobOfferDialogue.gameObject.SetActive(false);
  }

  /**
     * Sets the new value of the background's active state.
     * @param dialogue the dialogue that is trying to set the background.
     * @param activate whether to activate or deactivate the background.
     * @param bgColor the color to set, null to use the default color.
     */
  public void setBackgroundForDialogue(BasicDialogue dialogue, bool activate, Sprite sprite = null, Color? bgColor = null) {
    // Activating an already active dialogue, or deactivating one that is not active, only logs a
    // warning and leaves the set unchanged. Example: open A and B (count 2), then close A (count
    // 1), and the background stays visible.
    if (activate) {
      if (_activeDialogues.Add(dialogue)) {
        Debug.Log($"Activated {dialogue}");
      } else {
        Debug.LogWarning($"{dialogue} was activated more than once!");
      }
    } else {
      if (!_activeDialogues.Remove(dialogue)) {
        Debug.LogWarning($"Dialogue {dialogue} should be deactivated, but was not active!");
      } else {
        Debug.Log($"Deactivated {dialogue}");
      }
    }

    _background.SetActive(_activeDialogues.Count > 0);

    // Sprite and colour are written on every call, deactivation included. Closing one dialogue
    // therefore resets them to the passed values (null sprite, default colour) even while another
    // dialogue stays open.
    if (_bgImage) {
      _bgImage.sprite = sprite;
      _bgImage.color = bgColor == null ? _defaultBGColor : (Color)bgColor;
    }
  }

  /// <summary>
  /// Each requestClose runs the dialogue's close handling whether or not it is open. Dialogues with
  /// allowExternalClose off return false and stay, and the results are ignored. The two overlays
  /// are not touched.
  /// </summary>
  public void closeAllDialogues() {
    _generalDialogue.requestClose();
    _driverSelectionDialogue.requestClose();
    _createJobOfferDialogue.requestClose();
    _driveDialogue.requestClose();
    _preferredControllerDialogue.requestClose();
    _generalInputDialogue.requestClose();
    _jobFinishedDialogue.requestClose();
    _busRaceCompletedDialogue.requestClose();
    _tickCompletedDialogue.requestClose();
    _parcourDriveCompletedDialogue.requestClose();
    _connectionIssueDialogue.requestClose();
  }

  /// <summary>
  /// The caller's callback is registered before the cleanup handler.
  /// </summary>
  public void openDriverSelection(Action<int> onResult) {
    setBackgroundForDialogue(_driverSelectionDialogue, true);
    _driverSelectionDialogue.gameObject.SetActive(true);
    _driverSelectionDialogue.registerOnResult(onResult);
    _driverSelectionDialogue.registerOnResult(onFinishedDriverSelectionDialogue);
  }

  public void openCreateJobOffer(Action<NetworkManager.CreateJobOfferRequest> onResult, int selectionIndex) {
    setBackgroundForDialogue(_createJobOfferDialogue, true);
    _createJobOfferDialogue.gameObject.SetActive(true);
    _createJobOfferDialogue.setCurrentSelectionIndex(selectionIndex);
    _createJobOfferDialogue.registerOnResult(onResult);
    _createJobOfferDialogue.registerOnResult(onFinishedJobCreationDialogue);
  }

  [SuppressMessage("ReSharper", "LocalVariableHidesMember")]
  public DialogueReference openGeneralDialogue([CanBeNull] Action<DialogueResult> onResult, GeneralDialogue.DialogueMode dialogueMode, string titleText, string contentText, Sprite image = null, int width = 600) {
    // Shows the strings exactly as given. The returned reference lets the caller check isShown or
    // request a close.
    _curReference = new DialogueReference(_generalDialogue);
    setBackgroundForDialogue(_generalDialogue, true);
    _generalDialogue.show();
    _generalDialogue.setup(dialogueMode, titleText, contentText, image, width);
    _generalDialogue.registerOnResult(onResult);
    _generalDialogue.registerOnResult(onFinishedGeneralDialogue);
    return _curReference;
  }

  public GeneralDialogueReference openGeneralDialogue([CanBeNull] Action<DialogueResult> onResult, GeneralDialogue.DialogueMode dialogueMode, GARRETRALocaKey titleID, GARRETRALocaKey textID, Sprite image = null, int width = 600) {
    // Passes the default colour and no background sprite.
    return openGeneralDialogue(onResult, dialogueMode, titleID, textID, image, _defaultBGColor, null, width);
  }

  public GeneralDialogueReference openGeneralDialogue([CanBeNull] Action<DialogueResult> onResult, GeneralDialogue.DialogueMode dialogueMode, GARRETRALocaKey titleID, GARRETRALocaKey textID, Sprite image, Color dialogBGColor, Sprite dialogBGImage = null, int width = 600) {
    // The constructor registers the reference's own result recorder on the dialogue before the
    // caller's callback and the cleanup handler are added.
    _curReference = new GeneralDialogueReference(_generalDialogue);
    setBackgroundForDialogue(_generalDialogue, true, dialogBGImage, dialogBGColor);
    _generalDialogue.show();
    _generalDialogue.setup(dialogueMode, Language.Get(titleID), Language.Get(textID), image, width);
    _generalDialogue.registerOnResult(onResult);
    _generalDialogue.registerOnResult(onFinishedGeneralDialogue);
    // The cast cannot fail because _curReference was assigned a GeneralDialogueReference above.
    return (GeneralDialogueReference)_curReference;
  }

  public void openGeneralInputDialogue(Action<DialogueResult, string> onResult, GARRETRALocaKey titleID, GARRETRALocaKey textID, string initialInputFieldText) {
    setBackgroundForDialogue(_generalInputDialogue, true);
    _generalInputDialogue.show();
    _generalInputDialogue.setup(Language.Get(titleID), Language.Get(textID), initialInputFieldText);
    _generalInputDialogue.registerOnResult(onResult);
    _generalInputDialogue.registerOnResult(onFinishedGeneralInputDialogue);
  }

  /// <summary>
  /// The leaderboards are requested before any callback is registered. The cleanup handler goes in
  /// before onClose, so it runs first in the multicast.
  /// </summary>
  public void openBusRaceCompletedDialogue(Action onClose) {
    setBackgroundForDialogue(_busRaceCompletedDialogue, true);
    _busRaceCompletedDialogue.gameObject.SetActive(true);
    _busRaceCompletedDialogue.updateLeaderboardLists();
    _busRaceCompletedDialogue.registerOnResult(onCloseBusRaceCompletedDialogue);
    _busRaceCompletedDialogue.registerOnResult(onClose);
  }

  public void openParcourDriveCompletedDialogue(Action onClose) {
    setBackgroundForDialogue(_parcourDriveCompletedDialogue, true);
    _parcourDriveCompletedDialogue.gameObject.SetActive(true);
    _parcourDriveCompletedDialogue.updateLeaderboardLists();
    _parcourDriveCompletedDialogue.registerOnResult(onCloseParcourDriveCompletedDialogue);
    _parcourDriveCompletedDialogue.registerOnResult(onClose);
  }

  public void openConnectionIssueDialogue(Action<ConnectionIssueDialogue.DialogueResult> onClose, GARRETRALocaKey titleID, GARRETRALocaKey textID, bool allowAutoClose = false) {
    // A second request while the dialogue is open only adds its callback, so both callers get the
    // same single result. The first call's texts and auto-close setting are kept.
    if (isConnectionIssueDialogueShowing()) {
      Debug.LogWarning("ConnectionIssueDialogue already showing!");
      _connectionIssueDialogue.registerOnResult(onClose);
      return;
    }

    setBackgroundForDialogue(_connectionIssueDialogue, true);
    _isConnIssueDlgShowing = true;
    _autoCloseConnectionIssueDialogue = allowAutoClose;
    _connectionIssueDialogue.gameObject.SetActive(true);
    // The localized retry and close-company labels are passed to Language.Get together with
    // textID, so the content text can refer to the button names.
    _connectionIssueDialogue.setup(Language.Get(titleID), Language.Get(textID, Language.Get(BUSLocaKeys.dlg_connectionIssue_retry), Language.Get(BUSLocaKeys.dlg_connectionIssue_closeCompany)));
    // Registered before onClose, so the flags are cleared and the panel is hidden before the
    // caller reacts to the result.
    _connectionIssueDialogue.registerOnResult(onCloseConnectionIssueDialogue);
    _connectionIssueDialogue.registerOnResult(onClose);
  }

  /// <summary>
  /// Only acts if the open dialogue was requested with allowAutoClose. It reports Retry exactly as
  /// a retry click would.
  /// </summary>
  public void autocloseConnectionIssueDialogue() {
    if (_isConnIssueDlgShowing && _autoCloseConnectionIssueDialogue) {
      _connectionIssueDialogue.retryButtonClicked(0);
    }
  }

  /// <summary>
  /// Resets the flag before starting the coroutine, so a stale close from an earlier sequence
  /// cannot skip the first job.
  /// </summary>
  public void openJobCompleteDialogues(List<NetworkManager.OnlineJobOffer> finishedJobs) {
    _showNextJobFinishedDialogue = false;
    _areJobOfferDialoguesShowing = true;
    StartCoroutine(openJobFinishedDialoguesSequence(finishedJobs));
  }

  public void openTickCompletedDialogue(Action onResult, long totalMoney, int routeMoney, float repPercentage) {
    setBackgroundForDialogue(_tickCompletedDialogue, true);
    _tickCompletedDialogue.gameObject.SetActive(true);
    _tickCompletedDialogue.setupAndLoadLeaderboards(totalMoney, routeMoney, repPercentage);
    _tickCompletedDialogue.registerOnResult(onResult);
    _tickCompletedDialogue.registerOnResult(onClosedTickCompletedDialogue);
  }

  /// <summary>
  /// For each job, the coroutine shows the dialogue with that job's money, deletes the offer,
  /// records the completion in a synced Company operation, then waits for the close. Example with 3
  /// jobs: closing at i = 0 and i = 1 breaks to the next job, and closing at i = 2 clears
  /// _areJobOfferDialoguesShowing and ends.
  /// </summary>
  private IEnumerator openJobFinishedDialoguesSequence(List<NetworkManager.OnlineJobOffer> finishedJobs) {
    for (int i = 0; i < finishedJobs.Count; i++) {
      NetworkManager.OnlineJobOffer finishedJob = finishedJobs[i];
      setBackgroundForDialogue(_jobFinishedDialogue, true);
      _jobFinishedDialogue.gameObject.SetActive(true);
      _jobFinishedDialogue.setup(finishedJob.routeMoney);

      GARRETRAFriendSingleton<NetworkManager>.instance<DialogueManager>(this).deleteJobOffer(finishedJob.jobId);

      // Yielding the started coroutine suspends this sequence until the synced Company operation
      // has finished.
      yield return StartCoroutine(GARRETRAFriendSingleton<Company>.instance<DialogueManager>(this).performSyncedOperation(() => {
        // The route is looked up from a new list built from the job's bus stops.
        Company.CompanyData.RouteInfo routeInfo = GARRETRAFriendSingleton<Company>.instance<DialogueManager>(this).findBusRoute(new List<int>(finishedJob.busStops));
        GARRETRAFriendSingleton<Company>.instance<DialogueManager>(this).jobOfferFinished(routeInfo, finishedJob.routeMoney);
        GARRETRAFriendSingleton<Company>.instance<DialogueManager>(this).addCompletedJobId(finishedJob.jobId);
      }));
      // The close handler is registered only once the synced operation has completed.
      _jobFinishedDialogue.registerOnResult(jobFinishedDialogueClosed);

      while (true) {
        if (_showNextJobFinishedDialogue) {
          _showNextJobFinishedDialogue = false;
          if (i == finishedJobs.Count - 1) {
            _areJobOfferDialoguesShowing = false;
            yield break;
          } else {
            break;
          }
        }

        // Checks the flag once per frame.
        yield return new WaitForEndOfFrame();
      }
    }
  }

  public void openDriveDialogue(bool jobOfferMode = false) {
    setBackgroundForDialogue(_driveDialogue, true);
    _driveDialogue.gameObject.SetActive(true);
    _driveDialogue.registerOnFinished(onDriveDialogueClosed);
    _driveDialogue.setJobOfferMode(jobOfferMode);
  }

  private void onDriveDialogueClosed() {
    setBackgroundForDialogue(_driveDialogue, false);
    _driveDialogue.gameObject.SetActive(false);
    _driveDialogue.unregisterOnFinished(onDriveDialogueClosed);
  }

  public void openPrefControllerDialogue() {
    setBackgroundForDialogue(_preferredControllerDialogue, true);
    _preferredControllerDialogue.gameObject.SetActive(true);
    _preferredControllerDialogue.updateDialogue();
    _preferredControllerDialogue.unregisterOnFinished(onPrefControllerDialogueClosed);
    _preferredControllerDialogue.registerOnFinished(onPrefControllerDialogueClosed);
  }

  /// <summary>
  /// Uses the same handler as the dialogue's own finish event. Calling it while the dialogue is not
  /// open logs the "not active" warning.
  /// </summary>
  public void closePrefControllerDialogue() {
    onPrefControllerDialogueClosed();
  }

  private void onPrefControllerDialogueClosed() {
    _preferredControllerDialogue.unregisterOnFinished(onPrefControllerDialogueClosed);
    _preferredControllerDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_preferredControllerDialogue, false);
  }

  /// <summary>
  /// Raising the flag lets the waiting coroutine continue. The panel is deactivated here and
  /// reactivated by the next loop iteration.
  /// </summary>
  private void jobFinishedDialogueClosed() {
    _showNextJobFinishedDialogue = true;
    _jobFinishedDialogue.unregisterOnDialogueResult(jobFinishedDialogueClosed);
    setBackgroundForDialogue(_jobFinishedDialogue, false);
    _jobFinishedDialogue.gameObject.SetActive(false);
  }

  /// <summary>
  /// The driver ID is ignored here. clearCallbacks is called on the dialogue after the handler has
  /// unregistered itself.
  /// </summary>
  private void onFinishedDriverSelectionDialogue(int driverID) {
    _driverSelectionDialogue.unregisterOnResult(onFinishedDriverSelectionDialogue);
    _driverSelectionDialogue.clearCallbacks();
    _driverSelectionDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_driverSelectionDialogue, false);
  }

  private void onFinishedJobCreationDialogue(NetworkManager.CreateJobOfferRequest req) {
    _createJobOfferDialogue.unregisterOnResult(onFinishedJobCreationDialogue);
    _createJobOfferDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_createJobOfferDialogue, false);
  }

  /// <summary>
  /// The result is ignored here; this handler only hides the panel and unmarks it.
  /// </summary>
  private void onFinishedGeneralDialogue(DialogueResult res) {
    _generalDialogue.unregisterOnDialogueResult(onFinishedGeneralDialogue);
    _generalDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_generalDialogue, false);
  }

  private void onFinishedGeneralInputDialogue(DialogueResult res, string inputText) {
    _generalInputDialogue.unregisterOnDialogueResult(onFinishedGeneralInputDialogue);
    _generalInputDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_generalInputDialogue, false);
  }

  private void onCloseBusRaceCompletedDialogue() {
    _busRaceCompletedDialogue.unregisterOnResult(onCloseBusRaceCompletedDialogue);
    _busRaceCompletedDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_busRaceCompletedDialogue, false);
  }

  private void onCloseParcourDriveCompletedDialogue() {
    _parcourDriveCompletedDialogue.unregisterOnResult(onCloseParcourDriveCompletedDialogue);
    _parcourDriveCompletedDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_parcourDriveCompletedDialogue, false);
  }

  /// <summary>
  /// Clearing the flag lets a later openConnectionIssueDialogue set the dialogue up again instead
  /// of only adding callbacks.
  /// </summary>
  private void onCloseConnectionIssueDialogue(ConnectionIssueDialogue.DialogueResult res) {
    _connectionIssueDialogue.unregisterOnResult(onCloseConnectionIssueDialogue);
    _isConnIssueDlgShowing = false;
    _connectionIssueDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_connectionIssueDialogue, false);
  }

  private void onClosedTickCompletedDialogue() {
    _tickCompletedDialogue.unregisterOnResult(onClosedTickCompletedDialogue);
    _tickCompletedDialogue.gameObject.SetActive(false);
    setBackgroundForDialogue(_tickCompletedDialogue, false);
  }

  /// <summary>
  /// Runs every frame.
  /// </summary>
  public void Update() {
    // The null check comes first, so the operation query is never made without a Company instance.
    _acquireLockOverlay.gameObject.SetActive(GARRETRAFriendSingleton<Company>.instance<DialogueManager>(this) != null && GARRETRAFriendSingleton<Company>.instance<DialogueManager>(this).isPerformingSyncedOperation());
    // The joining overlay is kept hidden while the duplicate save game dialogue is showing.
    _joiningCompanyOverlay.gameObject.SetActive(!GARRETRASingleton<SteamManager>.inst.isShowingDuplicateSaveGameDialogue() && GARRETRASingleton<SteamManager>.inst.isJoiningCompany());
  }

  /// <summary>
  /// Handle to one dialogue that lets a caller query its visibility and request a close without
  /// holding the dialogue itself.
  /// </summary>
  public class DialogueReference {
    private BasicDialogue dialogue;

    public DialogueReference(BasicDialogue dialogue) {
      this.dialogue = dialogue;
    }

    public bool isShown => dialogue.IsShown;

    public bool requestClose() {
      return dialogue.requestClose();
    }
  }

  /// <summary>
  /// Records the general dialogue's result. getResult stays null until the dialogue reports one,
  /// and a later result overwrites it.
  /// </summary>
  public class GeneralDialogueReference : DialogueReference {
    private DialogueResult? result;

    public GeneralDialogueReference(GeneralDialogue dialogue) : base(dialogue) {
      dialogue.registerOnResult(onResult);
    }

    private void onResult(DialogueResult result) {
      this.result = result;
    }

    public DialogueResult? getResult() {
      return result;
    }
  }
}
