// Stand-in for UnityEngine.GeometryUtility (engine stand-in): real frustum planes from a camera's view and projection, and the box test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 view = Matrix4x4.TRS(camera.transform.position, camera.transform.rotation, new Vector3(1f, 1f, -1f)).inverse;
			return CalculateFrustumPlanes(Matrix4x4.Perspective(camera.fieldOfView, camera.aspect, camera.nearClipPlane, camera.farClipPlane) * view);
		}

		public static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
		{
			Vector4 r0 = row(m, 0), r1 = row(m, 1), r2 = row(m, 2), r3 = row(m, 3);
			return new[] { plane(r3 + r0), plane(r3 - r0), plane(r3 + r1), plane(r3 - r1), plane(r3 + r2), plane(r3 - r2) };
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}

		static Vector4 row(Matrix4x4 m, int r) { return new Vector4(m[r, 0], m[r, 1], m[r, 2], m[r, 3]); }
		static Plane plane(Vector4 v)
		{
			float l = new Vector3(v.x, v.y, v.z).magnitude;
			return new Plane(new Vector3(v.x, v.y, v.z), v.w / l);
		}
	}
}
