/*
 * Shows a tooltip next to the mouse for UI elements that implement IUITooltipElement. It hooks
 * every UIBase through global creation, disable and destruction callbacks and listens for pointer
 * enter and exit. Entering finds the tooltip element, sets the text and starts a coroutine that
 * waits fadingDelay seconds of unscaled time. The coroutine then places the panel beside the
 * mouse, pushes it back inside the screen and fades it in. Exiting, or disabling the entered
 * element, stops the coroutine and hides the panel at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UITooltips : GARRETRASingleInstance<UITooltips>
{
    [SerializeField]
    float fadingDelay = 1.0f;
    [SerializeField]
    Text tooltipText;
    [SerializeField]
    Vector2 offsets = new Vector2(32f, -32f);
    [SerializeField]
    CanvasGroup fadingGroup;
    [SerializeField]
    float screenBorderPadding = 10;
    /// <summary>
    /// Values of zero or less leave the text without automatic line breaks.
    /// </summary>
    [SerializeField]
    int maxCharactersPerLine = -1;
    IEnumerator _fadingCo;
    Vector3 _enterMousePosition = Vector.Zero;
    float _alpha;
    /// <summary>
    /// Reset only after a full delay, so time from an interrupted wait carries over. With a delay
    /// of 1 and an exit after 0.7 s, the next tooltip waits only 0.3 s.
    /// </summary>
    float _waitTimeAccu = 0;
    GameObject _lastEnteredGameObject;
    RectTransform _fadingTrans;

    protected override void onAwake()
    {
        base.onAwake();
        // Only the registered single instance subscribes to the global callbacks.
        if (_singleInstance != this)
        {
            return;
        }
        
        CyriTec.UIBase.registerCreationCallback(onCreation);
        CyriTec.UIBase.registerDisableCallback(onDisableUIElement);
        CyriTec.UIBase.registerDestructionCallback(onDestruction);
        _fadingTrans = fadingGroup.transform as RectTransform;
        fadingGroup.alpha = 0.0f;
    }

    protected override void onDestroy()
    {
        CyriTec.UIBase.unregisterCreationCallback(onCreation);
        CyriTec.UIBase.unregisterDisableCallback(onDisableUIElement);
        CyriTec.UIBase.unregisterDestructionCallback(onDestruction);
    }

    void onCreation(CyriTec.UIBase elem)
    {
        elem.registerPointerEventListener(EventTriggerType.PointerEnter, pointerEntered);
        elem.registerPointerEventListener(EventTriggerType.PointerExit, (PointerEventData data) => { pointerExited(); });
    }

    void onDisableUIElement(CyriTec.UIBase elem)
    {
        if(_lastEnteredGameObject == elem.gameObject)
        {
            pointerExited();
        }
    }

    void onDestruction(CyriTec.UIBase elem)
    {
        elem.unregisterPointerEventListener(EventTriggerType.PointerEnter, pointerEntered);
        elem.unregisterPointerEventListener(EventTriggerType.PointerExit, (PointerEventData data) => { pointerExited(); });
    }

    void pointerExited()
    {
        // Unity's comparison treats a destroyed component as null, so a callback that arrives
        // after destruction returns here.
        if(this == null)
        {
            return;
        }
        if(gameObject == null || !isActiveAndEnabled)
        {
            return;
        }

        if(_fadingCo != null)
        {
            StopCoroutine(_fadingCo);
            _fadingCo = null;
        }
        _alpha = 0.0f;
        if (fadingGroup)
        {
            fadingGroup.alpha = _alpha;
        }
    }

    void pointerEntered(PointerEventData eventData)
    {
        var hitInfo = eventData.pointerCurrentRaycast;
        if (hitInfo.gameObject == null)
        {
            return;
        }

        _alpha = 0;
        fadingGroup.alpha = _alpha;
        _enterMousePosition = Vector.Zero;
        _lastEnteredGameObject = eventData.pointerCurrentRaycast.gameObject;
        // Takes the nearest IUIMouseEventProxy at or above the hit object. A tooltip is shown only
        // if that proxy is also an IUITooltipElement, so a nearer proxy without a tooltip hides
        // one further up.
        var comp = _lastEnteredGameObject.GetComponentInParent(typeof(CyriTec.IUIMouseEventProxy));
        var tooltipElem = comp as CyriTec.IUITooltipElement;
        //Is the found component a tooltip element?
        if (tooltipElem == null)
        {
            return;
        }
        _lastEnteredGameObject = comp.gameObject;
        // When nothing is shown, _lastEnteredGameObject still refers to the element, so disabling
        // it still runs pointerExited.
        if (tooltipElem.shouldShowTooltip() && tooltipElem.getTooltip() != string.Empty)
        {
            setToolTipText(tooltipElem.getTooltip());
            _fadingTrans.anchoredPosition = Vector.Zero2;
            _enterMousePosition = Input.mousePosition;
            _alpha = 0;
            fadingGroup.alpha = _alpha;
            startFade();
        }
    }

    void setToolTipText(string text)
    {
        if(maxCharactersPerLine > 0)
        {
            text = HelperFunctions.insertAutomaticNewLines(text, maxCharactersPerLine);
        }
        tooltipText.text = text;
    }

    void startFade()
    {
        if(_fadingCo != null)
        {
            StopCoroutine(_fadingCo);
        }
        _fadingCo = fadeGroup();
        StartCoroutine(_fadingCo);
    }

    IEnumerator fadeGroup()
    {
        while (_waitTimeAccu < fadingDelay)
        {
            _waitTimeAccu += Time.unscaledDeltaTime;
            yield return null;
        }
        _waitTimeAccu = 0;
        // Without a main camera the panel stays invisible.
        if(GARRETRACamera.main == null)
        {
            yield break;
        }

        Vector2 pos = Input.mousePosition + new Vector3(offsets.x, offsets.y, 0.0f);

        _fadingTrans.position = pos;
        if(_enterMousePosition == Vector.Zero)
        {
            yield break;
        }
        // xOverlap is how far the text's right edge, scaled to screen units, passes Screen.width.
        // A negative yOverlap means the bottom edge is below the screen. For example, with the
        // panel at x 1900, a text width of 100 at scale 1 and a screen width of 1920, it moves
        // left by 80 plus the 10 padding, so 90.
        float xOverlap = _fadingTrans.position.x + tooltipText.rectTransform.rect.width * tooltipText.rectTransform.lossyScale.x - Screen.width;
        float yOverlap = _fadingTrans.position.y - tooltipText.rectTransform.rect.height * tooltipText.rectTransform.lossyScale.y;
        if (xOverlap > 0)
        {
            _fadingTrans.position -= new Vector3(xOverlap + screenBorderPadding, 0, 0);
        }
        if (yOverlap < 0)
        {
            _fadingTrans.position += new Vector3(0, HelperFunctions.abs(yOverlap) + screenBorderPadding, 0);
        }
        while (_alpha < 0.99f)
        {
            // At 5 units per second the fade takes about 0.2 s, and alpha is then set to exactly
            // 1.
            float delta = Time.unscaledDeltaTime * 5.0f;
            _alpha += delta;
            fadingGroup.alpha = _alpha;
            yield return null;
        }
        _alpha = 1.0f;
        fadingGroup.alpha = _alpha;
    }
}
