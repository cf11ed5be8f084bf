/*
 * In play mode, each frame this turns a grass patch's renderer on only when its bounding sphere
 * might be seen by some camera. The sphere is drawn as a green or red gizmo showing the current
 * state.
 */
using UnityEngine;
[ExecuteInEditMode]
public class ShrubberySub : MonoBehaviour {
    public Shrubbery.Grass grass; 
    public GameObject goParent;      
    public float maxDistance;

    void Update () {
        if(!Application.isPlaying)
            return;
        // A zero radius skips the test, leaving the renderer's enabled state unchanged.
        if(grass.radius == 0) 
            return;
        bool seen = false;
        foreach(Camera c in Camera.allCameras) {
            Vector3 to_centroid = transform.TransformPoint(grass.centroid) - c.transform.position;
            float distance = to_centroid.magnitude;
            float viewdot = Vector3.Dot(c.transform.forward,to_centroid);
            float outside = distance - grass.radius;
            // Being in front needs the centre's depth along the view direction plus the radius to
            // be positive; being in range needs centre distance minus radius below maxDistance.
            // Any one camera meeting both enables the renderer.
            float inside = viewdot + grass.radius;
            if((inside > 0) && (outside < maxDistance))
                seen = true;
        }

        grass.renderer.enabled = seen;
    }


    void OnDrawGizmos() {
        Gizmos.color = grass.renderer.enabled ? Color.green : Color.red;
        Gizmos.DrawWireSphere(transform.TransformPoint(grass.centroid), grass.radius);
    }
}
