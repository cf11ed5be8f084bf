/*
 * Exposes the serialized main-body collider transform and, on awake, hides the driver silhouette
 * object if one is assigned.
 */
using UnityEngine;

public class ParkedCar : GARRETRAMonoBehaviour
{
    [SerializeField]
    private Transform mainBodyColliderTransform;
    [SerializeField]
    private Transform driverSilhouette;

    public Transform getMainBodyColliderTrans()
    {
        return mainBodyColliderTransform;
    }

    protected override void onAwake()
    {
        base.onAwake();

        if (driverSilhouette != null)
            driverSilhouette.gameObject.SetActive(false);
    }
}
