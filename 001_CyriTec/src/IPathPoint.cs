using UnityEngine;

/// A timed point of a path that PathInterpolator runs through.
public interface IPathPoint
{
	Vector3 getPosition();
	Vector3 getForwardVector();
	float getTimeOffset();
}
