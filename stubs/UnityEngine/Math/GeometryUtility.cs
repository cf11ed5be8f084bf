// Stand-in for UnityEngine.GeometryUtility (engine stand-in): real frustum planes from a camera's view and projection, and the box test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 view = Matrix4x4.TRS(camera.transform.position, camera.transform.rotation, new Vector3(1f, 1f, -1f)).inverse;
			Matrix4x4 m = Matrix4x4.Perspective(camera.fieldOfView, camera.aspect, camera.nearClipPlane, camera.farClipPlane) * view;
			return new[] { plane(m, 0, 1f), plane(m, 0, -1f), plane(m, 1, 1f), plane(m, 1, -1f), plane(m, 2, 1f), plane(m, 2, -1f) };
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

		// Row 3 plus or minus row r of the matrix, as a plane (Gribb-Hartmann).
		static Plane plane(Matrix4x4 m, int r, float sign)
		{
			var n = new Vector3(m[3, 0] + sign * m[r, 0], m[3, 1] + sign * m[r, 1], m[3, 2] + sign * m[r, 2]);
			return new Plane(n, (m[3, 3] + sign * m[r, 3]) / n.magnitude);
		}
	}
}
