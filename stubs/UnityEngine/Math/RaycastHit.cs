// Stand-in for UnityEngine.RaycastHit (engine stand-in): plain hit data; the physics stand-in finds nothing, so it stays empty unless set.
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Transform transform => collider != null ? collider.transform : null;
	}
}
