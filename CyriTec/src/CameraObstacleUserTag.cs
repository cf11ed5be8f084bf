using UnityEngine;

/**
 * Autotag this script's host with 'CameraObstacle' on awake.
 */
[ExecuteInEditMode]
public class CameraObstacleUserTag : ObjectTag {
    /**
     * This component sets the gameObject's userTag to 'CameraObstacle' on awake.
     */
    protected override void onAwake()
    {
        // This also runs in edit mode, so the tag is set in the editor too.
        userTag = "CameraObstacle";
    }
}
