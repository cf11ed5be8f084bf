// Stand-in for UnityEngine navigation (engine stand-in, Unity 5.x names in UnityEngine): agents and obstacles keep their settings; there is no baked mesh, so no path is found and agents do not move.
namespace UnityEngine
{
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }
	public enum NavMeshObstacleShape { Capsule, Box }
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public struct NavMeshHit
	{
		public Vector3 position, normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
		public void ClearCorners() { corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		static readonly string[] s_areas = { "Walkable", "Not Walkable", "Jump" };
		static readonly System.Collections.Generic.List<string> s_userAreas = new System.Collections.Generic.List<string>();

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path) { path.ClearCorners(); return false; }
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) { hit = default(NavMeshHit); return false; }
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask) { hit = default(NavMeshHit); return false; }
		// Built-in areas keep their indices; other names get the next free index on first request.
		public static int GetAreaFromName(string areaName)
		{
			int i = System.Array.IndexOf(s_areas, areaName);
			if (i >= 0) return i;
			if (!s_userAreas.Contains(areaName)) s_userAreas.Add(areaName);
			return s_areas.Length + s_userAreas.IndexOf(areaName);
		}
	}

	public class NavMeshAgent : Behaviour
	{
		NavMeshPath _path = new NavMeshPath();
		public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
		public bool autoBraking = true, autoRepath = true, updatePosition = true, updateRotation = true;
		public int areaMask = NavMesh.AllAreas, avoidancePriority = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public Vector3 velocity;
		public bool isStopped { get; private set; }
		public Vector3 destination { get; private set; }

		public NavMeshPath path { get { return _path; } set { SetPath(value); } }
		public bool hasPath { get { return _path.corners.Length > 0; } }
		public bool pathPending { get { return false; } }
		public bool isOnNavMesh { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return _path.status; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, _path.corners[_path.corners.Length - 1]) : Mathf.Infinity; } }
		public Vector3 nextPosition { get { return transform.position; } set { } }

		public bool SetDestination(Vector3 target) { destination = target; return CalculatePath(target, _path); }
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path); }
		public bool SetPath(NavMeshPath path) { _path = new NavMeshPath { corners = (Vector3[])path.corners.Clone(), status = path.status }; return hasPath; }
		public void ResetPath() { _path = new NavMeshPath(); }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; return false; }
	}

	public class NavMeshObstacle : Behaviour
	{
		public NavMeshObstacleShape shape = NavMeshObstacleShape.Capsule;
		public Vector3 center, size = Vector3.one;
		public float radius = 0.5f, height = 2f;
		public bool carving, carveOnlyStationary = true;
		public Vector3 velocity;
	}
}
