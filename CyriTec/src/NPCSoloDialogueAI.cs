/*
 * A single NPC plays a list of animated dialogue keys. Attaching stops its path and enqueues every
 * key in one call. Each ended entry plays the next key's animation, and after the last one the
 * behavior removes itself.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class NPCSoloDialogueAI : NPCDialogueAI
{
	#region Methods
	public NPCSoloDialogueAI(NPCDialogueDirector director, NPCDialogueDirector.DialogueKeys dialogueKeys)
	{
		_director = director;
		_dialogueKeys = dialogueKeys;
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
		var infos = _director.enqueue(_npc, null, _dialogueKeys.animatedDialogueKeys);
		foreach(var info in infos)
		{
			info.registerOnEnd(dialogueEnded);
		}
		setAnimation(infos[0].animation, _npc);
	}

	public override bool executeOn(Puppet p, float dt)
	{
		_npc.tempDenyDoingNothing(5f);
		return true;
	}

	public override void removedFromPuppet(Puppet pup)
	{
		_npc.followPath(true);
		_npc.setTalking(false);
		_npc.setTalkingOnPhone(false);
	}

	void dialogueEnded(NPCDialogueDirector.DialogInfo dialogue)
	{
		dialogue.unregisterOnEnd(dialogueEnded);
		_animationIndex++;
		// For example, with 2 keys, the first end plays index 1 and the second end removes the
		// behavior.
		if(_animationIndex <= _dialogueKeys.animatedDialogueKeys.Count - 1)
		{
			setAnimation(_dialogueKeys.animatedDialogueKeys[_animationIndex].animation, _npc);
		}
		else
		{
			_npc.removeBehavior(this);
		}
	}
	#endregion
}
