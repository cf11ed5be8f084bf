using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base class for all puppets, i.e. the player character, npmcs and vehicles.
/// A puppet has a number of behaviors which are executed each frame, which determine
/// how the puppet acts, walks, drives and moves.
/// </summary>
[SelectionBaseAttribute]
public abstract class Puppet: GARRETRAMonoBehaviour {
	//position: along with up vector in derived classes useful
	protected Transform _trans;

	private List<Behavior> _behavior = new List<Behavior>();
	private Vector2 _moveInput = Vector.Zero2;
	private Queue<Pair<Behavior, bool>> _behaviorAddRemove = new Queue<Pair<Behavior, bool>>(16);


	public bool moveIndependentCamera = true;

	public int getBehaviorCount() {
		return _behavior.Count;
	}

	/// <summary>
	/// Has this puppet a behavior of the specified behavior type
	/// </summary>
	/// <returns>Does it have such a behavior</returns>
	public bool hasBehavior<T>() where T : Behavior {
		return hasBehavior(typeof(T));
	}
	/// <summary>
	/// Has this puppet a behavior of the specified behavior type
	/// </summary>
	/// <returns>Does it have such a behavior</returns>
	public bool hasBehavior(Type T) {
		// Matches the type or any subclass, while removeBehaviors matches the exact type only.
		return HelperFunctions.Contains(_behavior, x => x != null && (x.GetType() == T || x.GetType().IsSubclassOf(T)));
	}

	public Behavior getBehavior(int i) {
		return _behavior[i];
	}

	public Behavior getFirstBehavior() {
		return _behavior.Count > 0 ? _behavior[0] : null;
	}	

	/// <summary>
	/// Queues the given behavior for removal
	/// </summary>
	public void removeBehavior(Behavior b) {
		if(b == null) {
			return;
		}
		// Takes effect only at the next updateBehaviorList, so the list is never changed while
		// behaviors execute.
		_behaviorAddRemove.Enqueue(new Pair<Behavior, bool>(b, false));
	}

	/// <summary>
	/// Removes all behaviors of the specified type
	/// </summary>
	/// <returns>Was a behavior of such a type found</returns>
	public bool removeBehaviors(Type T) {
		List<Behavior> behaviors = _behavior.FindAll(x => x != null &&  x.GetType() == T);
		foreach(Behavior b in behaviors) {
			removeBehavior(b);
		}
		return behaviors.Count > 0;
	}

	/// <summary>
	/// Adds a behavior to this puppet. They are maintained in a sorted list, with the highest priority being first
	/// </summary>
	public void addBehavior(Behavior b) {
		if(b == null) {
			return;
		}
		// Queued like removals; addedToPuppet runs when the queue is flushed, and the list is
		// re-sorted then.
		_behaviorAddRemove.Enqueue(new Pair<Behavior, bool>(b, true));
	}

	public Vector3 getPosition() {
		return _trans.position;
	}
	public Vector3 getForwardDirection() {
		return _trans.forward;
	}
	public Vector3 getStrafeDirection() {
		return _trans.right;
	}
	public abstract Vector3 getCameraPivotPosition();

	public virtual Vector3 getCameraPivotDirection() {
		return getForwardDirection();
	}
	public abstract Vector3 getVelocity();

	public float getForwardSpeed() {
		return Vector3.Dot(getVelocity(), getForwardDirection());
	}

	public float getMinDistToStop() {
		// Grows with speed squared: speed 10 gives 100 times sqrVelToBrakeDistanceFactor, whatever
		// the direction.
		return HelperFunctions.squared(getForwardSpeed()) * Config.data.sqrVelToBrakeDistanceFactor;
	}

	/// <summary>
	/// Returns this puppet's up vector
	/// </summary>
	public Vector3 getUpVector() {
		return _trans.up;
	}	

	public abstract void setForwardDirection(Vector3 forward);
	public abstract void setPosition(Vector3 pos);

	protected override void onAwake() {
		 _trans = transform;
	}

	protected override void onDestroy() {
		foreach(Behavior b in _behavior) {
			if(b != null) {
				b.removedFromPuppet(this);
			}
		}
		_behavior.Clear();
	}

	private void applyBehavior() {
		// Runs in descending priority, dropping null entries. A behavior returning true stops all
		// lower ones for this step.
		for(int i = 0; i < _behavior.Count; i++) {
			if(_behavior[i] == null) {
				_behavior.RemoveAt(i);
				i--;
				continue;
			}
			bool executedOnlyThisBehavior = _behavior[i].executeOn(this, Time.fixedDeltaTime);
			if(executedOnlyThisBehavior) {
				break;
			}
		}
	}

	protected virtual void FixedUpdate() {
		// Changes queued by behaviors during execution are applied right after, so the next step
		// sees them.
		updateBehaviorList();
		applyBehavior();
		updateBehaviorList();
	}

	private void updateBehaviorList() {
		while(_behaviorAddRemove.Count > 0) {
			Pair<Behavior, bool> b = _behaviorAddRemove.Dequeue();
			if(b == null) {
				continue;
			}
			Behavior beh = b.first;
			if(beh == null) {
				continue;
			}
			if(b.second) {
				_behavior.Add(beh);
                beh.addedToPuppet(this);
			}
			else {
				_behavior.Remove(beh);
				beh.removedFromPuppet(this);
			}
		}
		//sort behaviors in descending priority
		_behavior.Sort((aa, bb) => bb.getPriority() - aa.getPriority());
	}

	public void setForwardInput(float fwd) {
		// x holds forward and y holds strafe, both kept in [-1, 1].
		_moveInput.x = Mathf.Clamp(fwd, -1f, 1f);
	}
	public void setStrafeInput(float strafe) {
		_moveInput.y = Mathf.Clamp(strafe, -1f, 1f);
	}
	public float getForwardInput() {
		return _moveInput.x;
	}
	public float getStrafeInput() {
		return _moveInput.y;
	}
	public void parentTo(Transform platform) {
		_trans.parent = platform;
	}
}
