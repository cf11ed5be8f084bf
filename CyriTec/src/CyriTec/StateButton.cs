/*
 * A button that switches its parent state machine to a configured state when pressed. It
 * highlights itself while that state, or any listed child state, is current. Highlighting changes
 * the button's colour block, activates a selection object, or does both. Awake finds the machine
 * and subscribes to its switches, and start catches up with a state that was already current.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HeavyDutyInspector;

namespace CyriTec
{
    public class StateButton : UIButton
    {
        public enum HighlightType
        {
            ColorChange,
            ObjectActivation,
            Both,
        }

        [SerializeField]
        HighlightType highlightType = HighlightType.ColorChange;
        
        //Will only be displayed if highlight type is ColorChange or Both.
        [SerializeField]
        [HideConditional("highlightType", (int)HighlightType.ColorChange, (int)HighlightType.Both)]
        Color normalColor;
        [SerializeField]
        [HideConditional("highlightType", (int)HighlightType.ColorChange, (int)HighlightType.Both)]
        Color selectedColor;
        //Will only be displayed if highlight type is ObjectActivation or Both.
        [SerializeField]
        [HideConditional("highlightType", (int)HighlightType.ObjectActivation, (int)HighlightType.Both)]
        GameObject selectionObject;

        [SerializeField]
        protected BasicMenuState.Type switchToState;
        [SerializeField]
        List<BasicMenuState.Type> childStates;
        /// <summary>
        /// Found in the parents during awake and used there without a null check, so the button
        /// expects a BasicMenuStateMachine above it.
        /// </summary>
        BasicMenuStateMachine stateMachine = null;
        protected bool isSelected = false;
        protected override void onAwake()
        {
            base.onAwake();
            stateMachine = getComponentInParents<BasicMenuStateMachine>();
            if(highlightType != HighlightType.ObjectActivation)
            {
                setColor(normalColor);
            }
            if (selectionObject)
            {
                selectionObject.SetActive(false);
            }
            stateMachine.registerOnStateSwitch(onStateSwitch);
            registerOnInput(onButtonPressed);
        }

        /// <summary>
        /// Covers a state that became current before this button subscribed. Later changes arrive
        /// through onStateSwitch.
        /// </summary>
        protected override void onStart()
        {
            base.onStart();
            if(stateMachine)
            {
                var container = stateMachine.getCurrentStateContainer();
                if (container != null && container.getStateType() == switchToState.Value)
                {
                    changeSelectionState(true);
                }
            }
        }

        /// <summary>
        /// Selects the button when the new state's type equals switchToState or any entry in
        /// childStates, and deselects it otherwise or when there is no state. For example, a button
        /// for an options state that lists an audio state as a child stays highlighted while the
        /// audio state is shown.
        /// </summary>
        protected virtual void onStateSwitch(StateContainer newStateContainer)
        {
            if(newStateContainer == null)
            {
                changeSelectionState(false);
                return;
            }
            if (switchToState.Value != newStateContainer.getStateType())
            {
                foreach (var currStateType in childStates)
                {
                    if (currStateType.Value == newStateContainer.getStateType())
                    {
                        changeSelectionState(true);
                        return;
                    }
                }
                changeSelectionState(false);
            }
            else
            {
                changeSelectionState(true);
            }
        }

        /// <summary>
        /// The parameter hides the field, hence this.isSelected. The early return skips reapplying
        /// a highlight that has not changed.
        /// </summary>
        void changeSelectionState(bool isSelected)
        {
            if(this.isSelected == isSelected)
            {
                return;
            }
            this.isSelected = isSelected;

            if (highlightType != HighlightType.ObjectActivation)
            {
                setColor(!isSelected ? normalColor : selectedColor);
            }

            if (highlightType != HighlightType.ColorChange)
            {
                if(selectionObject != null)
                {
                    selectionObject.SetActive(isSelected);
                }
            }
        }

        /// <summary>
        /// Sets the normal and highlighted colours to the same value, so hovering does not change
        /// the look. Other colour-block entries are left as they are.
        /// </summary>
        public void setColor(Color newColor)
        {
            ColorBlock cb = Element.colors;
            cb.normalColor = newColor;        
            cb.highlightedColor = newColor;
            Element.colors = cb;
        }

        /// <summary>
        /// Reapplies the colour that matches the current selection.
        /// </summary>
        public void resetColor()
        {
            if(isSelected)
            {
                setColor(selectedColor);
            }
            else
            {
                setColor(normalColor);
            }
        }

        /// <summary>
        /// The pressed value is ignored. Nothing happens when the target type does not resolve, and
        /// the machine can still refuse the switch through allowTransitionTo.
        /// </summary>
        protected virtual void onButtonPressed(byte value)
        {
            if (switchToState != null && switchToState.Value != null && stateMachine != null)
            {
                stateMachine.switchToState(switchToState.Value);
            }
        }
    }
}
