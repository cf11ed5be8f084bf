/*
 * Fits this object's transform to a vehicle's measured box: at start it takes the vehicle from its
 * parents if none is assigned, then sets rotation, scale (width, height, length plus
 * scaleModifier) and position at the vehicle's extents center. For bendy buses the box is split at
 * the bend socket; this object becomes the front part and a clone, parented to the rear section,
 * becomes the rear part.
 */
using HeavyDutyInspector;
using UnityEngine;
using System.Collections.Generic;

public class ScaleToMatchVehicle : GARRETRAMonoBehaviour
{
    public Vehicle veh;
    public bool movePositionToCenter = true;
    public bool matchOrientationAndScale = true;
    [HideConditional("matchOrientationAndScale", true)]
    public Vector3 scaleModifier = Vector.Zero;

    /// <summary>
    /// Holds the rear clones, so their own onStart returns at once instead of splitting again.
    /// </summary>
    private static HashSet<ScaleToMatchVehicle> _createdInstances = new HashSet<ScaleToMatchVehicle>();

    protected override void onStart()
    {
        if (veh == null)
        {
            veh = GetComponentInParent<Vehicle>();
        }
        rescaleToMatchVehicle();
    }

    public void rescaleToMatchVehicle()
    {
        if(_createdInstances.Contains(this))
        {
            return;
        }

        if(veh == null)
        {
            return;
        }

        Vector3 center = veh.getExtentsCenterWorld();
        Quaternion rotation = veh.transform.rotation;
        Vector3 scale = new Vector3(veh.getTotalWidth(), veh.getTotalHeight(), veh.getTotalLength()) + scaleModifier;
        setRotationAndScale(rotation, scale, center);

        //bendy buses require special treatment
        Bus bus = veh as Bus;
        if (bus != null && bus.isBendyBus())
        {
            //do the transform for front section
            float distFront = Vector3.Dot(veh.getForwardDirection(), bus.getBendyBusSocket().position - veh.getExtentsCenterWorld());
            // The front part runs from the socket to the front end, and the rear part takes the
            // rest. Example: length 18 with the socket 1 ahead of center gives front 8 and rear
            // 10, centered at +5 and -4. The length is read back from localScale, so this relies
            // on the first call having set the scale.
            float frontHalf = transform.localScale.z * 0.5f - distFront;
            float rearHalf = transform.localScale.z - frontHalf;

            scale.z = frontHalf + scaleModifier.z * 0.5f;
            setRotationAndScale(transform.rotation, scale, center + veh.getForwardDirection() * (distFront + frontHalf * 0.5f));

            //duplicate for rear
            ScaleToMatchVehicle other = (Instantiate(gameObject) as GameObject).GetComponent<ScaleToMatchVehicle>();
            _createdInstances.Add(other);
            other.transform.parent = bus.getBendyBusRear();

            scale.z = rearHalf + scaleModifier.z * 0.5f;
            other.setRotationAndScale(rotation, scale, center + veh.getForwardDirection() * (distFront - rearHalf * 0.5f));
        }
    }

    public void setRotationAndScale(Quaternion rot, Vector3 scale, Vector3 center)
    {
        Transform trans = transform;
        if (matchOrientationAndScale)
        {
            trans.rotation = rot;
            trans.localScale = scale;
        }

        if (movePositionToCenter)
        {
            trans.position = center;
        }
    }
}
