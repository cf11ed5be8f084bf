using System;
using UnityEngine;

/**
* @brief Rigidbody with an optional effect attached. Torn off for certains gamestates.
*/
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("selrolix-studios/Utility/Tearable Object")]
public class TearableObject : GARRETRAMonoBehaviour {
	/**
	* @brief If true, a collision with a creature can also break this TearableObject off.
	*
	**/
	public bool breakOnCreatureCollision = false;

	/**
	* @brief The effect GameObject instantiated and played when the gameobject tears away (and gets activated).
	*
	**/
	public GameObject effectPrefab = null;

	/**
	* @brief The apart init speed.
	*
	**/
	public float tearApartInitSpeed = 3f;

	/**
	* @brief The minimal impact force on collision with the environment to break off (negative: never break)
	*
	**/
	public float minImpulseOnCollisionToBreak = 2000;

	/**
	* @brief The local play position for the effect.
	*
	**/
	public Vector3 effectLocalPosition = Vector.Zero;

	/**
	* @brief If true the TearableObject will be unparented when torn away, if false the object will just play an effect and set kinematic to false. Useful for stuff
	* parented to a moving object position, like a character parented to a boardingplatform.
	**/
	public bool unparentOnTearAway = true;

	private Rigidbody _rb;

	private bool _tornAway = false;

	private Action<TearableObject> _tearAwayCallback;

	private Vector3 _initPosition;

	private Quaternion _initRotation;

	private Transform _initParent;

	public void registerTearAwayCallback(Action<TearableObject> c) {
		_tearAwayCallback += c;
	}
	
	public void unregisterTearAwayCallback(Action<TearableObject> c) {
		_tearAwayCallback -= c;
	}

	/**
	* @brief Pass if its already torn away or wasn't yet.
	*
	* @return True it got pushed off, false if not
	**/
	public bool isTornAway() {
		// A non-kinematic body counts as torn away even if tearAway never ran.
		return _tornAway || !_rb.isKinematic;
	}

	protected override void onAwake() {
		_rb = GetComponent<Rigidbody>();
		if (_rb != null) {
			this.init();
		} else {
			// Without a Rigidbody the component removes itself.
			Destroy(this);
		}
	}

	protected virtual void init() {
		_tornAway = false;
		_rb.isKinematic = true;

		// The pose is stored relative to the parent at this moment. reset restores this parent
		// before reapplying it.
		_initParent = this.transform.parent;
		_initPosition = this.transform.localPosition;
		_initRotation = this.transform.localRotation;
	}

	public void reset() {
		// The parent is restored first so local position and rotation land in the original
		// parent's space.
		this.transform.parent = _initParent;
		this.transform.localPosition = _initPosition;
		this.transform.localRotation = _initRotation;
		this.init();
	}

	protected void OnDriveSessionStart() {
		this.reset();
	}
	
	public virtual void tearAway() {
		if (_tornAway) {
			return;
		}

		// Set before the callbacks and the child recursion so that re-entrant calls return early.
		_tornAway = true;
		if (_tearAwayCallback != null) {
			_tearAwayCallback(this);
		}
		
		// The results include this component itself, hence the self check. Children tear before
		// this object is unparented.
		TearableObject[] childTearables = GetComponentsInChildren<TearableObject>();
		if (childTearables != null) {
			foreach (TearableObject child in childTearables) {
				if (child != this) {
					child.tearAway();	
				}
			}
		}

		// Captured before unparenting so the push points away from the former parent. For example,
		// with the centre of mass 2 units above the parent and speed 3, the velocity is (0, 3, 0).
		Transform parent = this.transform.parent;

		if (unparentOnTearAway) {
			this.transform.parent = null;
		}
		_rb.isKinematic = false;
		if (parent != null) {
			_rb.velocity = Vector3.Normalize(_rb.worldCenterOfMass - parent.position) * this.tearApartInitSpeed;
		}
		_rb.WakeUp();

		if (effectPrefab != null) {
			GameObject effect = ObjectPoolController.Instantiate(effectPrefab);
			effect.transform.parent = this.gameObject.transform;
			effect.transform.localPosition = effectLocalPosition;
		}

		this.enabled = false;
	}

	private void OnCollisionEnter(Collision coll) {
		// Hits from colliders without a Rigidbody never count.
		if (coll.collider.attachedRigidbody != null) {
			registerCollision(coll.collider.attachedRigidbody, coll.relativeVelocity);
		}
	}

	/// <summary>
	/// Tears the object away if the impulse of the impact exceeds the configured minimum
	/// </summary>
	public void registerCollision(Rigidbody rb, Vector3 impactVelocity) {
		if (isTornAway()) {
			return;
		}

		// A negative threshold disables breaking by collision, but tearAway can still be called
		// directly.
		if (this.minImpulseOnCollisionToBreak < 0) {
			return;
		}

		if (!this.breakOnCreatureCollision && rb.GetComponent<Character>() != null) {
			return;
		}

		// Mass times relative speed, compared strictly. A 1000 kg body at 2.5 m/s gives 2500 and
		// breaks a 2000 threshold; at 2 m/s it gives exactly 2000 and does not.
		float force = impactVelocity.magnitude * rb.mass;
		if (this.minImpulseOnCollisionToBreak < force) {
			tearAway();
		}
	}
}
