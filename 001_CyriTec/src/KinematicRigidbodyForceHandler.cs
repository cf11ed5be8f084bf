using UnityEngine;

/// Takes the forces meant for a kinematic rigidbody.
public interface KinematicRigidbodyForceHandler
{
	void AddForce(Vector3 force, ForceMode mode);
}
