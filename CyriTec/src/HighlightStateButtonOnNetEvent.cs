/*
 * Flashes the StateButton on the same GameObject when the network delivers the configured event
 * code. onAwake registers this component as a network listener and makes any button input reset
 * the colour. OnEvent restarts the blink coroutine, which leaves the highlight on at its end until
 * input clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CyriTec;

public class HighlightStateButtonOnNetEvent : GARRETRAMonoBehaviour, INetworkListener, GARRETRAFriendSingleton<NetworkManager>.Friend {
    [SerializeField]
    private NetworkManager.EventCode netEvent;

    [SerializeField]
    private Color highlightColor = Color.yellow;

    private StateButton _button;

    private IEnumerator _highlightAnimation;

    protected override void onAwake() {
        base.onAwake();

        this._button = this.GetComponent<StateButton>();

        // Without a StateButton the component warns and returns here, so it never registers as a
        // listener.
        if (this._button == null) {
            Debug.LogWarning("This component only works with a state button on the same GameObject", this.gameObject);
            return;
        }

        this.instance<HighlightStateButtonOnNetEvent>().addListener(this);

        this._button.registerOnInput( x => {
            this._button.resetColor();
        });
    }
    
    protected override void onDestroy() {
        base.onDestroy();

        this.instance<HighlightStateButtonOnNetEvent>().removeListener(this);
    }

    public void OnEvent(byte eventCode, Dictionary<byte, object> eventData) {
        if(eventCode == (byte)this.netEvent) {
            // Stopping the running blink first keeps two coroutines from setting the colour at
            // once when events arrive quickly.
            if(this._highlightAnimation != null) {
                this.StopCoroutine(this._highlightAnimation);
            }
            this._highlightAnimation = this.highlightAnimation();
            this.StartCoroutine(this._highlightAnimation);
        }
    }

    private IEnumerator highlightAnimation() {
        // Two blinks of 0.5 s highlight and 0.3 s normal colour, 1.6 s in all, come before the
        // final highlight.
        for(int i = 0; i < 2; i++) {
            this._button.setColor(this.highlightColor);
            yield return WaitForSecondsRT(0.5f);
            this._button.resetColor();
            yield return WaitForSecondsRT(0.3f);
        }
        this._button.setColor(this.highlightColor);
    }
}
