/*
 * Base for special events picked by weight: subclasses supply dialog title and text and implement
 * activate against an AIDirector, while deactivate closes any dialogue still open.
 */
using UnityEngine;

public abstract class SpecialEventBase : GARRETRAMonoBehaviour, WeightedSet.IBaseType {

    protected DialogueManager.DialogueReference _dialogue;

    [SerializeField]
    private int selectionWeight = 1;

    public float getDistributionWeight() {
        return selectionWeight;
    }

    public void setSelectionWeight(int w) {
        selectionWeight = w;
    }

    public abstract GARRETRALocaKey getDialogTitle();
    public abstract GARRETRALocaKey getDialogText();

    public abstract bool activate(AIDirector aiDirector);

    public virtual void deactivate() {
        if(_dialogue != null) {
            _dialogue.requestClose();
            // Cleared so a second deactivate does not request a close again.
            _dialogue = null;
        }
    }

}
