using UnityEngine;

/// <summary>
/// Takes the forces meant for a kinematic rigidbody.
/// </summary>
public interface KinematicRigidbodyForceHandler
{
	void AddForce(Vector3 force, ForceMode mode);
}
