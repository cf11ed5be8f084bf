/*
 * Scales the playback speed of a beacon's child animations against GARRETRATime.timeScale. onAwake
 * gathers every AnimationState from child Animation components. The coroutine started on enable
 * sets each speed to the inverse of the time scale, so a scale of 2 gives a speed of 0.5.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HintBeacon : GARRETRAMonoBehaviour {
    public  Image           beacon;
    public  Image           pulse;
    public  Text            text;
    public  GameObject      textBox;

    private List<AnimationState> _animations = new List<AnimationState>(1);

    protected override void onAwake() {
        Animation [] anims = this.GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims) {
            foreach(AnimationState state in anim) {
                this._animations.Add(state);
            }
        }
    }

    protected override void onEnable() {
        StartCoroutine(this.slowUpdateCo());
    }

    private IEnumerator slowUpdateCo() {
        // A random first delay of up to 0.1 s staggers the updates of beacons that are enabled
        // together.
        yield return WaitForSecondsRT(UnityEngine.Random.Range(0f,0.1f));

        while(true) {
            foreach(AnimationState state in this._animations) {
                state.speed = 1f / GARRETRATime.timeScale;
            }

            yield return WaitForSecondsRT(0.1f);
        }
    }
}
