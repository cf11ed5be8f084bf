/*
 * Once enabled, repeatedly calls slowUpdate. That method shows each listed object when the
 * CustomSettings camera mode equals the chosen mode and hides it otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIActiveInCameraMode : GARRETRAMonoBehaviour {
    [SerializeField]
    private CustomSettings.Settings.CameraMode _desiredCameraMode;
    [SerializeField]
    private List<GameObject> _changeActivenessFor = new List<GameObject>();

    protected override void onEnable() {
        InvokeRepeating(slowUpdate, 0.2f);
    }

    private void slowUpdate() {
        foreach (var goObj in _changeActivenessFor) {
            goObj.SetActive(CustomSettings.data.cameraMode == _desiredCameraMode);
        }
    }

}
