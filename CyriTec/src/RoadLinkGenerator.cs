/*
 * Holds spline-connection settings for a road link. It exposes the stored node position and the
 * normalized node tangent as the street's start pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadLinkGenerator : GARRETRAMonoBehaviour
{
    public GSDSplineN connectToNode;
    public float segmentsPerMeter = 0.75f;
    public float uvPerMeter = 0.2f;
    public float tangentScale = 20f;

    [SerializeField] private Vector3 _nodePosition = Vector.Zero;
    [SerializeField] private Vector3 _nodeTangent = Vector.Zero;
    [SerializeField] private List<GameObject> _generatedLinks = new List<GameObject>();

    public Vector3 getStreetStartPosition()
    {
        return _nodePosition;
    }

    public Vector3 getStreetStartForward()
    {
        // For a zero tangent, normalized yields a zero vector.
        return _nodeTangent.normalized;
    }
}
