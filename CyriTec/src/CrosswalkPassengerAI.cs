/*
 * Holds NPCs at a crosswalk until it has stayed safe to cross for a while. Each NPC keeps a
 * countdown that the crosswalk lowers while crossing is safe and resets while it is not. When the
 * countdown reaches zero, the NPC is registered as crossing with its stored direction and
 * executeOn returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrosswalkPassengerAI : Behavior
{
	public const float defaultWaitingTimeBeforeCross = 0.5f;

	private SmartCrosswalk _crossWalk;
	private Dictionary<Puppet,Data> _targetData = new Dictionary<Puppet, Data>();

	public CrosswalkPassengerAI(SmartCrosswalk crossWalk) : base(0)
	{
		_crossWalk = crossWalk;
	}

	public void setCrossDir(Puppet pup, Vector3 crossDir)
	{
		Data d;

		if (_targetData.TryGetValue(pup, out d))
		{
			// crossDir stays zero until SmartCrosswalk passes it in, shortly after adding this
			// behaviour.
			d.crossDir = crossDir;
		}
		else
		{
			Debug.LogWarning("Puppet not found in data of CrosswalkPassengerAI!",pup);
		}
	}

	public override bool isInputBehavior()
	{
		return false;
	}

	public override void addedToPuppet(Puppet pup)
	{
		CharacterNPC c = pup as CharacterNPC;

		if (c == null)
		{
			return;
		}

		Data d = new Data();
			
		d.waitTimeBeforeCross  = defaultWaitingTimeBeforeCross;

		_targetData[c] = d;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		Data d;

		if (!_targetData.TryGetValue(pup, out d))
		{
			return;
		}

		_targetData.Remove(pup);
	}

	public override sealed bool executeOn(Puppet pup, float dt)
	{
		base.executeOn(pup, dt);
			
		CharacterNPC c = pup as CharacterNPC;

		if (c == null)
		{
			return false;
		}

		c.tempDenyDoingNothing();

		Data data = _targetData[c];
		
		if (data.waitTimeBeforeCross > 0f)
		{
			_crossWalk.isSafeToCross(ref data.waitTimeBeforeCross, dt);
		}

		// Until then, the NPC faces along the crossing axis times minus its side, so it looks
		// toward the far curb.
		if (data.waitTimeBeforeCross <= 0f)
		{
			_crossWalk.setNpcCrossing(c, data.crossDir);

			return false;
		}
		else
		{
			// standing at the crosswalk
			c.setForwardDirection(_crossWalk.getCrossDir() * (float)-_crossWalk.getSideOf(c.getPosition()), true);
			c.followPath(false);
		}
			
		return true;
	}

	private class Data
	{
		public float waitTimeBeforeCross;
		public Vector3 crossDir          = Vector3.zero;
	}
}
