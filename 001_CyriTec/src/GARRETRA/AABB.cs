using UnityEngine;

namespace GARRETRA
{
	/// Axis-aligned box between min and max.
	public struct AABB
	{
		public Vector3 min;
		public Vector3 max;

		public AABB(Vector3 min, Vector3 max)
		{
			this.min = min;
			this.max = max;
		}

		/// Points on the faces count as inside.
		public bool contains(Vector3 p)
		{
			return p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x <= max.x && p.y <= max.y && p.z <= max.z;
		}
	}
}
