using UnityEngine;

namespace GARRETRA
{
	/// <summary>
	/// Axis-aligned box between min and max.
	/// </summary>
	public struct AABB
	{
		public Vector3 min;
		public Vector3 max;

		public AABB(Vector3 min, Vector3 max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// Points on the faces count as inside.
		/// </summary>
		public bool contains(Vector3 p)
		{
			return p.x >= min.x && p.y >= min.y && p.z >= min.z && p.x <= max.x && p.y <= max.y && p.z <= max.z;
		}
	}
}
