using UnityEngine;

/// <summary>
/// Fun mission trigger, which triggers next goal in given mission.
/// </summary>
public class FunMissionTrigger : GARRETRAMonoBehaviour {

    #region MonoBehaviour
    protected override void onAwake() {
        base.onAwake();
        // The controller is looked up once in the parents, at awake.
        _myController = this.getComponentInParents<FunMissionController>();

        if (_myController == null) {
            Debug.Log("FunMissionController missing in parent objects", gameObject);
        }
    }
    #endregion MonoBehaviour

    private void OnTriggerEnter(Collider col) {
        // Every entering collider is forwarded; the controller does the filtering.
        _myController.notifyTriggered(col);
    }

    private FunMissionController _myController;
}
