/*
 * Steers an NPC passenger to one target point: on attach it sets a 0.2 stopping distance, on each
 * execute it makes roads walkable and calls tempDenyDoingNothing before the idle base logic, and
 * findNewTarget returns the target until the puppet is within 0.3 units.
 */
using UnityEngine;

/**
* @brief Special AI which so simple goes to the set target.
*
**/
public class TutorialGoToTargetAI : PassengerIdleAI {
	private Vector3 _target;

	public TutorialGoToTargetAI(Vector3 target) : base(-1000) {
		_target = target;
	}

	public override void addedToPuppet(Puppet pup) {
		CharacterNPC c = pup as CharacterNPC;
		if (c != null) {
			c.setStoppingDistance(0.2f);
		}
		base.addedToPuppet(pup);
	}

	public override bool executeOn(Puppet pup, float dt) {
		CharacterNPC c = pup as CharacterNPC;
		if (c != null) {
			c.setRoadWalkable();
			c.tempDenyDoingNothing(1f);
		}
		return base.executeOn(pup, dt);
	}

	protected override bool findNewTarget(Puppet pup, PassengerInfo info, out Vector3 target) { 
		target = _target;
		// 0.09 is 0.3 squared, so comparing sqrMagnitude avoids a square root.
		if ((pup.getPosition() - _target).sqrMagnitude < 0.09f) {
			return false;
		}
		return true;
	}

	public void setTarget(CharacterNPC c, Vector3 target) {
		Debug.Log("new target: " + target);
		_target = target;
	}
}
