/*
 * Base behavior for NPC dialogue, with fields kept for subclasses. setAnimation turns on the
 * talking or phone-talking flag for the matching state; any other state does nothing.
 */
using UnityEngine;

public class NPCDialogueAI
    : Behavior
{
	public NPCDialogueAI()
		: base( -500 )
	{
	}
    
    protected CharacterNPC _npc;
    protected NPCDialogueDirector _director;
    protected NPCDialogueDirector.DialogueKeys _dialogueKeys;
    protected int _animationIndex;

    protected void setAnimation( NPCDialogueDirector.AnimationState animation, CharacterNPC npc )
    {
        switch( animation )
        {
            case NPCDialogueDirector.AnimationState.Talking:
                npc.setTalking( true );
                break;

            case NPCDialogueDirector.AnimationState.TalkingOnPhone:
                npc.setTalkingOnPhone( true );
                break;
        }
    }
}
