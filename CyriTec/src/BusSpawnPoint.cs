/*
 * Snaps the spawn point onto static ground within 3 units below a point one unit above it, lifts
 * it 0.1 above the hit, and levels its forward direction.
 */
using UnityEngine;

public class BusSpawnPoint : GARRETRAMonoBehaviour
{
    protected override void onAwake()
    {
        // ensure the spawn point is on the ground
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector.Up, Vector.Down, out hit, 3.0f, Layers.Start().AddAllStatics()))
        {
            transform.position = hit.point + Vector.Up * 0.1f;
        }
        Vector3 dir = transform.forward;
        dir.y = 0.0f;
        transform.forward = dir.normalized;
    }
}
