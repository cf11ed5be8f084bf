// Stand-in for UnityEngine physics (engine stand-in): bodies, colliders and materials keep their values; nothing is simulated, the stand-in moves nothing itself. The scene queries answer from the colliders' shapes: rays (Raycast, RaycastAll, a collider's own Raycast) hit them, CheckCapsule finds one that overlaps the capsule, a wheel is grounded where a ray down from its centre meets one not of its own car (GetGroundHit gives that point); the other queries find nothing. Collider bounds are real (the shape around its transform).
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { RaycastHit hit; return Raycast(origin, direction, out hit, maxDistance, layerMask); }
		// The nearest of RaycastAll's hits.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = RaycastAll(origin, direction, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
			return hitInfo.collider != null;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return RaycastAll(new Ray(origin, direction), maxDistance, layerMask); }
		// Every enabled collider of an active object on the mask's layers (triggers too, as Unity's default) whose shape the ray meets: not
		// wheel colliders (no shapes of the scene) nor a collider the ray starts in.
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new System.Collections.Generic.List<RaycastHit>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				RaycastHit hit;
				if (c.enabled && !(c is WheelCollider) && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance) && !c.bounds.Contains(ray.origin)) hits.Add(hit);
			}
			return hits.ToArray();
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) { hitInfo = default(RaycastHit); return false; }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { hitInfo = default(RaycastHit); return false; }
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }
		// Whether an enabled collider of an active object on the mask's layers (triggers too, as Unity's default; not wheel colliders)
		// overlaps the capsule: its shape comes within the radius of the segment between the capsule's two sphere centres. The
		// distance along the segment is convex, so its nearest point is found by narrowing down thirds.
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || c is WheelCollider || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float a = 0f, b = 1f;
				for (int i = 0; i < 30; i++)
				{
					float t1 = a + (b - a) / 3f, t2 = b - (b - a) / 3f;
					if (c.distance(Vector3.Lerp(start, end, t1)) < c.distance(Vector3.Lerp(start, end, t2))) b = t2; else a = t1;
				}
				if (c.distance(Vector3.Lerp(start, end, (a + b) * 0.5f)) <= radius) return true;
			}
			return false;
		}
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }
		// No layer pair is set to ignore the other (there are no physics settings).
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return false; }
	}

	public class PhysicMaterial : Object { }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool isKinematic, useGravity = true, freezeRotation;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { }
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial sharedMaterial;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		protected virtual Bounds localBounds { get { return default(Bounds); } }
		public Bounds bounds { get { return WorldBounds.of(transform, localBounds); } }
		// The distance from a point to this collider's shape (0 inside it; infinite for a shape without size).
		internal float distance(Vector3 p)
		{
			Bounds b = localBounds;
			return b.size == Vector3.zero ? Mathf.Infinity : Vector3.Distance(p, transform.TransformPoint(b.ClosestPoint(transform.InverseTransformPoint(p))));
		}
		// The ray against this collider's own shape (its local bounds, in its transform): geometry, no simulation. As in Unity, a
		// ray that starts inside the shape does not hit it.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			Bounds b = localBounds;
			if (b.size == Vector3.zero || b.Contains(transform.InverseTransformPoint(ray.origin))) return false;
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float enter = 0f, exit = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < b.min[i] || o[i] > b.max[i]) return false; continue; }
				float t0 = (b.min[i] - o[i]) / d[i], t1 = (b.max[i] - o[i]) / d[i];
				enter = Mathf.Max(enter, Mathf.Min(t0, t1));
				exit = Mathf.Min(exit, Mathf.Max(t0, t1));
			}
			if (enter > exit) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(enter), distance = enter, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		protected override Bounds localBounds { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		protected override Bounds localBounds { get { return new Bounds(Vector3.zero, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		protected override Bounds localBounds { get { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); } }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
		protected override Bounds localBounds { get { return sharedMesh != null ? sharedMesh.bounds : default(Bounds); } }
	}

	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.3f, motorTorque;
		public JointSpring suspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public float sprungMass { get { return 0f; } }
		public bool isGrounded { get { WheelHit hit; return GetGroundHit(out hit); } }
		// An enabled wheel touches the ground where a ray from its centre, down its radius and its suspension's travel, first meets a
		// solid collider that is not its own car's (the colliders below its rigidbody, else below its root).
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = default(WheelHit);
			if (!enabled) return false;
			Transform car = attachedRigidbody != null ? attachedRigidbody.transform : transform.root;
			RaycastHit ground = Physics.RaycastAll(transform.position, -transform.up, radius + suspensionDistance)
				.Where(h => !h.collider.isTrigger && !h.collider.transform.IsChildOf(car)).OrderBy(h => h.distance).FirstOrDefault();
			hit = new WheelHit { point = ground.point };
			return ground.collider != null;
		}
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public Vector3 velocity { get; private set; }
		// Moves without collision: the motion is applied as it is.
		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			transform.position += speed * Time.deltaTime;
			velocity = speed;
			return false;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Vector3 relativeVelocity;
	}
}
