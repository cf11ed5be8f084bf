/*
 * Drives the alpha of a list of UI graphics from an animation curve in a coroutine, frame by
 * frame, with optional looping and optional real time. play stops any running coroutine and
 * restarts it from time zero, and enabling calls play when playOnEnable is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AnimateUIAlpha : GARRETRAMonoBehaviour
{
    public AnimationCurve alphaAnimation;
    public System.Collections.Generic.List<Graphic> toAnimate = new System.Collections.Generic.List<Graphic>();

    public bool loop;

    public bool playOnEnable = true;
    public bool ignoreTimescale = true;

    IEnumerator _proc;
    float _currTime;

    /// <summary>
    /// Real time keeps the animation running while Time.timeScale is zero, as in a paused menu.
    /// </summary>
    float getTimeStamp()
    {
        return ignoreTimescale ? Time.realtimeSinceStartup : Time.time;
    }

    public float getAnimLength()
    {
        return alphaAnimation.keys[alphaAnimation.length - 1].time;
    }

    protected override void onEnable()
    {
        base.onEnable();
        if(playOnEnable)
        {
            play();
        }
    }

    public void play()
    {
        if(_proc != null)
        {
            StopCoroutine(_proc);
        }
        _currTime = 0;
        _proc = playCo();
        StartCoroutine(_proc);
    }

    IEnumerator playCo()
    {
        float lastFrameTime = getTimeStamp();
        while (true)
        {
            float dt = getTimeStamp() - lastFrameTime;
            lastFrameTime = getTimeStamp();
            _currTime += dt;
            // Wraps the clock back by whole curve lengths. With a length of 2 and a time of 5.3,
            // looping gives 3.3 and then 1.3. Without looping, or with a zero length, the time
            // stays past the end and Evaluate decides the value there.
            while(_currTime > getAnimLength())
            {
                if(!loop || getAnimLength() <= 0)
                {
                    break;
                }
                _currTime -= getAnimLength();
            }
            float alpha = alphaAnimation.Evaluate(_currTime);
            for(int i = 0, c = toAnimate.Count; i < c; ++i)
            {
                // Null entries, such as destroyed graphics, are skipped.
                if(toAnimate[i] == null)
                {
                    continue;
                }
                Color tmpColor = toAnimate[i].color;
                tmpColor.a = alpha;
                toAnimate[i].color = tmpColor;
            }
            yield return null;
        }
    }
}
