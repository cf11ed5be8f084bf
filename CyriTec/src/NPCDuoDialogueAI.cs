/*
 * Two NPCs hold a scripted conversation. On attach, the NPC walks to a point just short of the
 * midpoint between itself and its partner. Once it is close to that goal, the instance built with
 * even set enqueues the animated keys with the director, alternating speakers. Each ended line
 * advances _animationIndex and swaps which NPC animates and which idles. After the last line, both
 * NPCs drop their duo behaviors.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class NPCDuoDialogueAI : NPCDialogueAI
{
	#region Fields
	private CharacterNPC _otherNPC;
	private bool _dialogueTriggered;
	bool _even;
	#endregion

	#region Methods
	public NPCDuoDialogueAI(NPCDialogueDirector director, NPCDialogueDirector.DialogueKeys dialogueKeys, CharacterNPC otherNPC, bool even)
	{
		_director = director;
		_dialogueKeys = dialogueKeys;
		_even = even;
		_otherNPC = otherNPC;
	}

	public override void addedToPuppet(Puppet p)
	{
		_npc = p as CharacterNPC;
		if(_npc == null)
		{
			Debug.Log("PassengerTalkingAI was attached to a non-npc!", p.gameObject);
			return;
		}

		_npc.followPath(false);

		Vector3 npcDiff = _otherNPC.getPosition() - _npc.getPosition();
		_npc.clearPath();
		// The goal is half the gap minus 0.5 units. For example, a partner 4 units away gives a
		// goal 1.5 units toward it.
		_npc.createPathTo(_npc.getPosition() + npcDiff * 0.5f - npcDiff.normalized * 0.5f, false, true);
		_npc.followPath(true);
	}

	public override bool executeOn(Puppet p, float dt)
	{
		// A squared distance of 0.2 is about 0.45 units. Until the NPC is that close, it keeps
		// walking and nothing else runs.
		if((_npc.getPathGoal() - _npc.getPosition()).sqrMagnitude > 0.2f )
			return true;

		_npc.tempDenyDoingNothing(5f);

		// The flag keeps the dialogue from being enqueued again on later frames.
		if(!_dialogueTriggered)
		{
			_dialogueTriggered = true;
			// The instance without even never enqueues anything, but it still turns to face its
			// partner below.
			if(_even)
			{
				var infos = new List<NPCDialogueDirector.DialogInfo>(_dialogueKeys.animatedDialogueKeys.Count);
				for(int i = 0; i < _dialogueKeys.animatedDialogueKeys.Count; i++)
				{
					// Even indexes go to this NPC and odd indexes to the partner. This matches the
					// parity checks in dialogueEnded.
					infos.AddRange(i%2 != 0 ?
						_director.enqueue(_otherNPC, _dialogueKeys.animatedDialogueKeys[i], null) :
						_director.enqueue(_npc, _dialogueKeys.animatedDialogueKeys[i], null));
				}
				foreach(var info in infos)
				{
					info.registerOnEnd(dialogueEnded);
				}
				setAnimation(_dialogueKeys.animatedDialogueKeys[0].animation, _npc);
			}

		}

		_npc.setForwardDirection(_otherNPC.getPosition() - _npc.getPosition(), true);

		return true;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		_npc.followPath(true);
		_npc.setTalking(false);
		_npc.setTalkingOnPhone(false);
		_otherNPC.setTalking(false);
		_otherNPC.setTalkingOnPhone(false);
	}

	void dialogueEnded(NPCDialogueDirector.DialogInfo dialogue)
	{
		dialogue.unregisterOnEnd(dialogueEnded);
		// For example, with 3 keys, the third end raises the index to 3, which is above 2, so both
		// behaviors are removed.
		_animationIndex++;
		if(_animationIndex > _dialogueKeys.animatedDialogueKeys.Count - 1)
		{
			_npc.removeBehavior(this);
			_otherNPC.removeBehaviors(typeof(NPCDuoDialogueAI));
		}
		else if(_animationIndex%2 == 0)
		{
			setAnimation(_dialogueKeys.animatedDialogueKeys[_animationIndex].animation, _npc);
			setAnimation(NPCDialogueDirector.AnimationState.Idle, _otherNPC);
		}
		else if(_animationIndex%2 != 0)
		{
			setAnimation(_dialogueKeys.animatedDialogueKeys[_animationIndex].animation, _otherNPC);
			setAnimation(NPCDialogueDirector.AnimationState.Idle, _npc);
		}
	}
	#endregion
}
