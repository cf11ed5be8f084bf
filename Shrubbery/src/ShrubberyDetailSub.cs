/*
 * In play mode, each frame this turns a detail's renderer on only when its bounding sphere might
 * be seen by some camera. It shows that choice as a green or red wire sphere.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ShrubberyDetailSub : MonoBehaviour {
    public Shrubbery.Detail detail; 
    public GameObject goParent;       
    public float maxDistance;

    void Update () {
        if(!Application.isPlaying)
            return;
        // A zero radius means there is no sphere to test, so the renderer is left as it is.
        if(detail.radius == 0) 
            return;
        bool seen = false;
        foreach(Camera c in Camera.allCameras) {
            Vector3 to_centroid = transform.TransformPoint(detail.centroid) - c.transform.position;
            float distance = to_centroid.magnitude;
            float viewdot = Vector3.Dot(c.transform.forward,to_centroid);
            float outside = distance - detail.radius;
            // The sphere counts as seen if any part of it is in front of a camera and its nearest
            // surface is within maxDistance. For example, radius 2 with a centre 51 units away and
            // maxDistance 50 gives 49, which is inside the range.
            float inside = viewdot + detail.radius;
            if((inside > 0) && (outside < maxDistance))
                seen = true;
        }

        detail.renderer.enabled = seen;
    }


    void OnDrawGizmos() {
        Gizmos.color = detail.renderer.enabled ? Color.green : Color.red;
        Gizmos.DrawWireSphere(transform.TransformPoint(detail.centroid), detail.radius);
    }
}
