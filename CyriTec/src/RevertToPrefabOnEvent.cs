/*
 * Holds settings for when to revert this object to its prefab; revert() itself only logs a warning
 * that reverting is impossible in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("selrolix-studios/Utility/Revert To Prefab On Event")]
public class RevertToPrefabOnEvent : GARRETRAMonoBehaviour
{
    public enum ResetEvent
    {
        None,
        OnEnable,
        OnDisable,
    }

    public ResetEvent resetEvent = ResetEvent.OnEnable;
    public bool revertDisconnected = true;


    public void revert()
    {
        Debug.LogWarning("Cannot revert to prefab in play mode!");
    }
}
