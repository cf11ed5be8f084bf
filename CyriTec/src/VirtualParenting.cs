using UnityEngine;

/// <summary>
/// Makes this object follow another transform (in LateUpdate) without becoming its child. With
/// autoDestroy, the object destroys itself once the transform it follows is destroyed.
/// </summary>
public class VirtualParenting : GARRETRAMonoBehaviour
{
	public bool autoDestroy = true;

	Transform _parent;
	bool _attached;
	Vector3 _localPosition;
	Quaternion _localRotation;

	/// <summary>
	/// Null detaches. keepPosition/keepRotation keep the current offset to the parent; otherwise
	/// the object takes the parent's position/rotation.
	/// </summary>
	public void setAttachedTo(Transform parent, bool keepPosition, bool keepRotation)
	{
		_parent = parent;
		_attached = parent != null;
		if (!_attached)
			return;
		_localPosition = keepPosition ? parent.InverseTransformPoint(transform.position) : Vector3.zero;
		_localRotation = keepRotation ? Quaternion.Inverse(parent.rotation) * transform.rotation : Quaternion.identity;
		LateUpdate();
	}

	void LateUpdate()
	{
		if (!_attached)
			return;
		if (_parent == null)
		{
			_attached = false;
			if (autoDestroy)
				Destroy(gameObject);
			return;
		}
		transform.position = _parent.TransformPoint(_localPosition);
		transform.rotation = _parent.rotation * _localRotation;
	}
}
