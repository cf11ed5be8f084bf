using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls fun mission overlays.
/// </summary>
public class FunMissionOverlayController : GARRETRAFriendSingleton<FunMissionOverlayController> {
    /// <summary>
    /// Overlay UI for bus race.
    /// </summary>
    [SerializeField]
    private FunMissionOverlay busRaceOverlay;

	/// <summary>
    /// Overlay UI for parcour drive.
    /// </summary>
    [SerializeField]
    private FunMissionOverlay parcourDriveOverlay;

    /// <summary>
    /// At most one overlay is tracked; null means none is shown.
    /// </summary>
    private FunMissionOverlay _currentActiveOverlay;

    protected override void onAwake() {
        base.onAwake();
        // Both overlays start hidden.
        busRaceOverlay.gameObject.SetActive(false);
		parcourDriveOverlay.gameObject.SetActive(false);
        _currentActiveOverlay = null;
    }

    /// <summary>
    /// Checks whether an overlay is currently active.
    /// </summary>
    public bool isOverlayActive() {
        return _currentActiveOverlay != null;
    }

    /// <summary>
    /// Activates bus race overlay or deactivates it.
    /// </summary>
    /// <param name="activate">If set to <c>true</c> activate.</param>
    public void activateBusRaceOverlay(bool activate) {

        // Activation is refused while any overlay is up. Deactivation always goes through and
        // clears _currentActiveOverlay, even for an overlay that is not the active one.
        if(!checkOpenOverlay(activate)) {
            return;
        }

        busRaceOverlay.gameObject.SetActive(activate);
        _currentActiveOverlay = activate ? busRaceOverlay : null;
    }

	/// <summary>
    /// Activates parcour drive overlay or deactivates it.
    /// </summary>
    /// <param name="activate">If set to <c>true</c> activate.</param>
    public void activateParcourDriveOverlay(bool activate) {

        if(!checkOpenOverlay(activate)) {
            return;
        }

        parcourDriveOverlay.gameObject.SetActive(activate);
        _currentActiveOverlay = activate ? parcourDriveOverlay : null;
    }

    /// <summary>
    /// Updates currently active overlay.
    /// </summary>
    /// <param name="updateValues">Update values.</param>
    public void updateOverlay(Dictionary<string, string> updateValues) {

        if(_currentActiveOverlay == null) {
            Debug.Log("There is no overlay active at the moment, activate an overlay prior to updating values!");
            return;
        }

        _currentActiveOverlay.updateWith(updateValues);
    }

    /// <summary>
    /// Checks whether an overlay is open and a new one is requested.
    /// </summary>
    /// <returns><c>true</c>, if no overlay is active and a new ovelay is requested, <c>false</c> otherwise.</returns>
    /// <param name="activate">If set to <c>true</c> activate.</param>
    private bool checkOpenOverlay(bool activate) {
        // False only when activating while an overlay is already shown.
        if(isOverlayActive()) {
            if(activate) {
                Debug.Log("There is already a fun mission active!!");
                return false;
            }
        }

        return true;
    }
}
