/*
 * Plays UI sounds in response to pointer, drag and scroll events on this element. Each
 * EventSystems handler maps its event to a UITrigger and passes it to triggerSound. triggerSound
 * plays, through UISoundController, every configured entry whose trigger matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


public class UISound : GARRETRAMonoBehaviour, IScrollHandler, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler,
                       IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler,
                       GARRETRAFriendSingleton<UISoundController>.Friend
{
    //> Triggering Event

    public enum UITrigger
    {
        MouseEnter,
        MouseExit,
        MouseClickDown,
        MouseClickUp,
        MouseClick,
        DragBegin,
        DragEnd,
        Scroll
    }

    /// <summary>
    /// Maps one UI event to one sound event. The list may hold several entries for the same
    /// trigger.
    /// </summary>
    [Serializable]
    public class SoundTrigger
    {
        public StringSerializedEnum      uiEvent          = new StringSerializedEnum(typeof (UITrigger));
        public StringSerializedEnum      soundEvent       = new StringSerializedEnum(typeof(UISoundEvent));
    }

    [SerializeField]
    private List<SoundTrigger>           sounds = new List<SoundTrigger>();


    /// <summary>
    /// Iterate through all sound triggers and play sound if they are matching the event type
    /// </summary>
    public void triggerSound(UITrigger uiEvent)
    {
        // All matching entries are played in list order. UISoundController.play stops the sound it
        // started previously, so a later match that is not a stop entry can cut off an earlier
        // one.
        foreach (SoundTrigger s in sounds)
        {
            if ((UITrigger)s.uiEvent.enumValue == uiEvent)
            {
                // The controller is reached through the friend singleton, with this component
                // passed as the friend.
                GARRETRAFriendSingleton<UISoundController>.instance(this).play((UISoundEvent)s.soundEvent.enumValue);
            }
        }
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        triggerSound(UITrigger.MouseEnter);
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        triggerSound(UITrigger.MouseExit);
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        triggerSound(UITrigger.MouseClickDown);
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        triggerSound(UITrigger.MouseClickUp);
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        triggerSound(UITrigger.MouseClick);
    }

    #region Untested
    public void OnBeginDrag(PointerEventData eventData)
    {
        triggerSound(UITrigger.DragBegin);
    }


    public void OnEndDrag(PointerEventData eventData)
    {
        triggerSound(UITrigger.DragEnd);
    }


    public void OnScroll(PointerEventData eventData)
    {
        triggerSound(UITrigger.Scroll);
    }
    #endregion
}
