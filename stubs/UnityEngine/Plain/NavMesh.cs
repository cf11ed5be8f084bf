// Stand-in for UnityEngine navigation (engine stand-in, Unity 5.x names in UnityEngine): agents and obstacles keep their settings; the
// city's ground counts as open, so a path is the straight way to its target; agents do not move (Host.arrive walks one to its path's end).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }
	public enum NavMeshObstacleShape { Capsule, Box }

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public static class NavMesh
	{
		static readonly List<string> s_areas = new List<string> { "Walkable", "Not Walkable", "Jump" };

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path) { path.corners = new[] { sourcePosition, targetPosition }; return true; }
		// Built-in areas keep their indices; other names get the next free index on first request.
		public static int GetAreaFromName(string areaName)
		{
			if (!s_areas.Contains(areaName)) s_areas.Add(areaName);
			return s_areas.IndexOf(areaName);
		}
	}

	public class NavMeshAgent : Behaviour
	{
		NavMeshPath _path = new NavMeshPath();
		public float speed = 3.5f, stoppingDistance, radius = 0.5f, height = 2f;
		public bool autoBraking = true, updatePosition = true, updateRotation = true;
		public int areaMask = -1, avoidancePriority = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

		public NavMeshPath path { get { return _path; } set { SetPath(value); } }
		public bool hasPath { get { return _path.corners.Length > 0; } }
		public bool pathPending { get { return false; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, _path.corners[_path.corners.Length - 1]) : Mathf.Infinity; } }

		public bool SetDestination(Vector3 target) { return NavMesh.CalculatePath(transform.position, target, areaMask, _path); }
		public bool SetPath(NavMeshPath path) { _path = new NavMeshPath { corners = (Vector3[])path.corners.Clone() }; return hasPath; }
		public void ResetPath() { _path = new NavMeshPath(); }
		public void Resume() { }
	}

	public class NavMeshObstacle : Behaviour
	{
		public NavMeshObstacleShape shape = NavMeshObstacleShape.Capsule;
		public Vector3 center, size = Vector3.one;
		public float radius = 0.5f, height = 2f;
		public bool carving;
	}
}
