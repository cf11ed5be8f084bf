/*
 * Defines a rectangular spawn area sized by its transform's x and z scale. On start it attaches to
 * the closest street node, records its distance along and tangent of that street, and registers in
 * a static per-street list read by getAreasOnStreet. getFreePoint drops random spots inside the
 * area onto static geometry and accepts the first with room for a character.
 */
using System.Collections.Generic;

using UnityEngine;

public class PassengerArea : GARRETRAMonoBehaviour, IOnStreetObject {
    private static Dictionary<Street, List<PassengerArea>> _areasOnStreet = new Dictionary<Street, List<PassengerArea>>();
    private Transform _trans;
    private int _capacity;

    private Street _onStreet;
    private float _onStreetDistance;
    private Vector3 _onStreetTangent;

    public bool randomForward = true;



    public int getCapacity() {
        return _capacity;
    }

    public static IList<PassengerArea> getAreasOnStreet(Street street) {
        List<PassengerArea> areas = null;
        if (_areasOnStreet.TryGetValue(street, out areas)) {
            // Returns a read-only view of the live list, so later registrations show up; a street
            // without areas gives null.
            return areas.AsReadOnly();
        }
        return null;
    }

    public Street getOnStreet() {
        return _onStreet;
    }

    public Vector3 getOnStreetTangent() {
        return _onStreetTangent;
    }

    public float getOnStreetDistance() {
        return _onStreetDistance;
    }

    public Vector3 getCenterPos() {
        return _trans.position;
    }

    protected override void onAwake() {
        _trans = transform;
        var scale = new Vector2(_trans.localScale.x, _trans.localScale.z);
        float areaSize = (float)(scale.x * scale.y);
        // Gives one slot per 1.2 × 1.2 units, with a minimum of one. Scale 3 × 4 gives 12 / 1.44 =
        // 8.33, so 8; scale 1 × 1 gives 0, raised to 1.
        _capacity = Mathf.Max(Mathf.FloorToInt(areaSize / 1.2f / 1.2f), 1);
    }

    protected override void onStart() {
        base.onStart();

        // With no node found, the area stays unregistered and keeps default street fields.
        var closestNode = StreetSystem.inst.getClosestStreetNode(_trans.position, false);
        if (closestNode != null) {
            _onStreet = StreetSystem.inst.getStreet(closestNode.streetID);
            if (_onStreet == null) {
                Debug.LogError("No Street found close to this area!");
                return;
            }
            _onStreetDistance = _onStreet.projOntoSpline(_trans.position, closestNode.nodeID);
            _onStreetTangent = _onStreet.getNodeTangent(closestNode.nodeID);

            List<PassengerArea> areas = null;
            if (!_areasOnStreet.TryGetValue(_onStreet, out areas)) {
                var list = new List<PassengerArea>();
                _areasOnStreet[_onStreet] = list;
                areas = list;
            }
            areas.Add(this);
        }
    }

    public bool getFreePoint(out Vector3 pos, out Vector3 forward) {
        pos = Vector.Zero;
        forward = randomForward ? HelperFunctions.RandomVector3OnUnitCircle() : _trans.forward;
		for (int i = 0; i < 25; i++) {
            // Local coordinates from −0.5 to 0.5 span the scaled area. The ray starts 1.5 above
            // and is 3 long, so it reaches 1.5 below.
            pos = _trans.TransformPoint(Random.Range(-0.5f, 0.5f), 0f, Random.Range(-0.5f, 0.5f));
            RaycastHit hit;
            if (Physics.Raycast(pos + new Vector3(0f, 1.5f, 0f), Vector.Down, out hit, 3f, Layers.Start().AddAllStatics())) {
                pos = hit.point;
                // The capsule's bottom sits 0.01 above the hit, so the ground itself never blocks.
                // After 25 failures the method returns false, with pos left at the last sample.
                if (!Physics.CheckCapsule(pos + new Vector3(0f, 0.51f, 0f), pos + new Vector3(0f, 1.5f, 0f), 0.5f, Layers.Start().AddAllStatics().AddCharacters())) {
                    return true;
                }
            }
		}
		return false;
    }
}
