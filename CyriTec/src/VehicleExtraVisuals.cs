/*
 * Turns a bus's steering wheel model each frame from a smoothed visual steering angle and lazily
 * builds an IK root with left and right hand targets. The root copies the wheel's transform. The
 * wheel turns by half the force-feedback wheel range times the smoothed value. The IK root turns
 * by steeringWheelIKMax times that value, limited to about ±30 degrees plus a sine sway, so the
 * hand targets do not follow large turns. The targets are created on first access of their
 * properties, which Update triggers.
 */
using UnityEngine;

public class VehicleExtraVisuals : GARRETRAMonoBehaviour
{
	[SerializeField]
	private Transform steeringWheel;

	[SerializeField]
	private int steeringWheelIKMax = 180;

	private Bus _veh;

	private Quaternion _steeringNeutralRotation;

	private float _steerPercentage;

	private Transform _steeringWheelIKRoot;

	private Transform _steeringWheelIKLeftTarget;

	private Transform _steeringWheelIKRightTarget;

	/// <summary>
	/// Created once under the wheel's parent with the wheel's pose, so hand targets can turn apart
	/// from the wheel.
	/// </summary>
	private Transform SteeringWheelIKRoot
	{
		get
		{
			if (_steeringWheelIKRoot == null && steeringWheel != null)
			{
				GameObject gameObject = new GameObject(steeringWheel.name + "_IKRoot");
				_steeringWheelIKRoot = gameObject.transform;
				_steeringWheelIKRoot.parent = steeringWheel.parent;
				_steeringWheelIKRoot.position = steeringWheel.position;
				_steeringWheelIKRoot.rotation = steeringWheel.rotation;
				_steeringWheelIKRoot.localScale = steeringWheel.localScale;
			}
			return _steeringWheelIKRoot;
		}
	}

	public Transform SteeringWheelIKLeftTarget
	{
		get
		{
			if (SteeringWheelIKRoot != null && _steeringWheelIKLeftTarget == null && steeringWheel != null)
			{
				GameObject gameObject = new GameObject(steeringWheel.name + "_IKLeftTarget");
				_steeringWheelIKLeftTarget = gameObject.transform;
				_steeringWheelIKLeftTarget.parent = _steeringWheelIKRoot;
				setInitialIKTargetPositioning(_steeringWheelIKLeftTarget, right: false);
			}
			return _steeringWheelIKLeftTarget;
		}
	}

	public Transform SteeringWheelIKRightTarget
	{
		get
		{
			if (SteeringWheelIKRoot != null && _steeringWheelIKRightTarget == null && steeringWheel != null)
			{
				GameObject gameObject = new GameObject(steeringWheel.name + "_IKRightTarget");
				_steeringWheelIKRightTarget = gameObject.transform;
				_steeringWheelIKRightTarget.parent = _steeringWheelIKRoot;
				setInitialIKTargetPositioning(_steeringWheelIKRightTarget, right: true);
			}
			return _steeringWheelIKRightTarget;
		}
	}

	private void setInitialIKTargetPositioning(Transform target, bool right)
	{
		target.localScale = Vector.One;
		// Fixed hand orientation, mirrored between sides by the sign of the yaw and a different
		// roll.
		target.localRotation = Quaternion.Euler(17.5f, right ? 78.5f : (-78.5f), right ? 230f : 130f);
		float sideSign = (right ? (-1f) : 1f);
		MeshFilter component = steeringWheel.GetComponent<MeshFilter>();
		float sideOffset = 0f;
		float heightOffset = 0f;
		float forwardOffset = 0.1f;
		if (component != null)
		{
			// Places the hand at half the mesh width to one side, at the top of the bounds and 0.1
			// forward. Without a MeshFilter the target stays at the root's origin.
			target.localPosition = new Vector3((component.mesh.bounds.size.x * 0.5f + sideOffset) * sideSign, component.mesh.bounds.size.y + heightOffset, forwardOffset);
		}
	}

	public void setSteeringWheel(Transform w)
	{
		steeringWheel = w;
		if ((bool)steeringWheel)
		{
			// The neutral pose is stored so that each frame rotates from it instead of adding to
			// the last frame's rotation.
			_steeringNeutralRotation = steeringWheel.localRotation;
		}
	}

	public Transform getSteeringWheel()
	{
		return steeringWheel;
	}

	protected override void onStart()
	{
		base.onStart();
		_veh = GetComponent<Bus>();
		setSteeringWheel(steeringWheel);
	}

	protected void Update()
	{
		if (_veh != null)
		{
			// Smoothed with factor 0.25 to avoid jitter from the raw steering value.
			_steerPercentage = HelperFunctions.applyRecursiveFilter(_steerPercentage, _veh.getVisualSteeringWheelAngle(), 0.25f);
			if ((bool)steeringWheel)
			{
				steeringWheel.localRotation = _steeringNeutralRotation;
				// For example, a wheel range of 900 and a smoothed value of 0.5 give 0.5 × 900 ×
				// 0.5 = 225 degrees.
				float wheelAngle = 0.5f * CustomSettings.data.getFfbSetting(CustomSettings.Settings.FFBSettings.WheelRange) * _steerPercentage;
				steeringWheel.Rotate(Vector.Up, wheelAngle, Space.Self);
				if ((bool)SteeringWheelIKRoot && (bool)SteeringWheelIKLeftTarget && (bool)SteeringWheelIKRightTarget)
				{
					SteeringWheelIKRoot.localRotation = _steeringNeutralRotation;
					float ikAngle = steeringWheelIKMax * _steerPercentage;
					float clampedIkAngle = ikAngle;
					int ikLimit = 30;
					if (ikAngle > ikLimit || ikAngle < -ikLimit)
					{
						// For example, with the default max of 180 and a value of 0.5, ikAngle is
						// 90. It is clamped to 30, and sin(4.5) × 10 ≈ -9.8 is added, giving about
						// 20.2 degrees.
						clampedIkAngle = Mathf.Clamp(ikAngle, -ikLimit, ikLimit);
						clampedIkAngle += Mathf.Sin(ikAngle / 20f) * 10f;
					}
					SteeringWheelIKRoot.Rotate(Vector.Up, clampedIkAngle, Space.Self);
				}
			}
		}
	}
}
