/*
 * Shakes a camera during a cutscene item by jittering its forward direction on each update, with
 * the strength taken from an amplitude curve.
 */
using UnityEngine;

public class UCCameraShake : UCItem
{

    public Camera camToShake;

    public AnimationCurve amplitude = AnimationCurve.Linear(0, 0, 1, 0.05f);


   

    Transform _trans;

    protected override void onPlay()
    {
        _trans = camToShake.transform;



    }

    protected override void onUpdate(float dt)
    {
        // The random unit offset is scaled by the curve at elapsed time over selfDuration;
        // renormalizing keeps forward a unit vector.
        _trans.forward = (Vector3.Normalize(_trans.forward + Random.onUnitSphere * amplitude.Evaluate(getTimePassed() / selfDuration)));

    }

    public override bool isResizable()
    {
        return true;
    }

    public override string getItemName()
    {
        return "UCCameraShake";
    }

}
