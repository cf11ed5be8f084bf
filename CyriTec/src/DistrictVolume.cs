/*
 * On a repeating call scheduled in onEnable, tests whether the player lies inside this object's
 * local box and, if so, stores its district in a static field that all volumes share.
 */
using UnityEngine;

public class DistrictVolume : GARRETRAMonoBehaviour
{
    public District district;

    private Transform _trans;
    private static District _playerDistrict;

    public static District getPlayerDistrict()
    {
        return _playerDistrict;
    }

    protected override void onAwake()
    {
        base.onAwake();
        _trans = transform;
    }

    protected override void onEnable()
    {
        InvokeRepeating(slowUpdate, 5.0f);
    }

    private void slowUpdate()
    {
        Vector3 relToThis = _trans.InverseTransformPoint(Registry.player.getPosition());

        // Inside means every local coordinate is strictly between -1 and 1. Where volumes overlap,
        // the last one to run its check wins.
        if (HelperFunctions.abs(relToThis.x) < 1.0f
            && HelperFunctions.abs(relToThis.y) < 1.0f
            && HelperFunctions.abs(relToThis.z) < 1.0f)
            _playerDistrict = district;
    }
}
