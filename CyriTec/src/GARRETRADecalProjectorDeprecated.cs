/*
 * Stores a decal material and maximum projection angle; it declares no behaviour.
 */
using UnityEngine;

[SelectionBase]
[ExecuteInEditMode]
public class GARRETRADecalProjectorDeprecated : GARRETRAMonoBehaviour
{
    public Material material;
    public float maxProjectionAngle = 45f;
}
