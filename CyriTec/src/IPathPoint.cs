using UnityEngine;

/// <summary>
/// A timed point of a path that PathInterpolator runs through.
/// </summary>
public interface IPathPoint
{
	Vector3 getPosition();
	Vector3 getForwardVector();
	float getTimeOffset();
}
