/*
 * Defines the contract LOD systems drive: set a level, report a position, report a box. The
 * abstract MonoBehaviour base adds a per-object level at which implementations hide themselves.
 * When the object is selected in the editor, the base draws its box as a translucent sphere.
 */
using UnityEngine;

public interface ISASLodObject
{
	void	updateObject(int LODLevel);
	Vector3	getPosition();
	Bounds	getAABB();
}

public abstract class GARRETRALodObject : GARRETRAMonoBehaviour, ISASLodObject, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend
{
	//	ISASLodObject
	//-------------------------------------------------------------

	public abstract void	updateObject(int lodLevel);
	public abstract Vector3	getPosition();
	public abstract Bounds	getAABB();

	//-------------------------------------------------------------

	public int deactivateOnLODLevel = 3;

	/// <summary>
	/// The colour is drawn at random once per instance on first use, so each object keeps a stable,
	/// distinct tint.
	/// </summary>
	private Color? _gizmoColor = null;
	private Color  gizmoColor
	{
		get
		{
			if (_gizmoColor == null)
			{
				var rand = Random.onUnitSphere;
				_gizmoColor = new Color(rand.x, rand.y, rand.z, 0.25f);
			}
			return _gizmoColor.Value;
		}
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = gizmoColor;
		var aabb = getAABB();
		// The radius is the half-diagonal of the box, so the sphere encloses the whole AABB.
		Gizmos.DrawSphere(aabb.center, aabb.extents.magnitude);
	}
}
