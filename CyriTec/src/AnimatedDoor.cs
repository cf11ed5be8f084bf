/*
 * Drives a door Animator from drive session start and end, and polls it every 0.1 seconds to raise
 * sound events. setDoorOpen writes the opposing "open" and "close" bools. slowUpdateCo pauses the
 * closing animation while the ColliderFinder reports objects, and fires move start and end events
 * as the door leaves or reaches a rest state. _anim and collFinder are fetched in onAwake, so
 * every other member relies on it having run.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ColliderFinder))]
public class AnimatedDoor : GARRETRAMonoBehaviour
{
    public bool openOnStart = false;

    private ColliderFinder collFinder = null;
    private Animator _anim = null;
    private bool _open = false;

    public bool isIdle()
    {
        // True only once the animator's "isIdle" float exceeds 0.9, so values blended part way do
        // not count.
        return _anim.GetFloat("isIdle") > 0.9f;
    }

    protected override void onAwake()
    {
        base.onAwake();
        _anim = GetComponentInChildren<Animator>();
        collFinder = GetComponent<ColliderFinder>();

        StartCoroutine(slowUpdateCo());
    }

    protected void OnDriveSessionStart()
    {
        // Outside the editor and the tutorial, the door stays shut unless openOnStart is set.
        setDoorOpen(openOnStart || Registry.Tutorial.doingTutorial || Application.isEditor);
    }

    protected void OnDriveSessionEnd()
    {
        setDoorOpen(false);
    }

    private IEnumerator slowUpdateCo()
    {
        bool lastFound = false;
        // done starts from the current state, so no sound fires for the rest state the door is
        // already in.
        bool done = _anim.GetCurrentAnimatorStateInfo(0).IsName("closed") || _anim.GetCurrentAnimatorStateInfo(0).IsName("opened");
        while (collFinder != null)
        {
            bool newDone = _anim.GetCurrentAnimatorStateInfo(0).IsName("closed") || _anim.GetCurrentAnimatorStateInfo(0).IsName("opened");

            if (_anim.GetCurrentAnimatorStateInfo(0).IsName("close"))
            {
                // While closing, any object inside the finder freezes the animator at speed 0 so
                // the door halts. lastFound makes each change fire a single sound event.
                bool found = collFinder.foundObjects().Count > 0;

                if (found != lastFound)
                {
                    if (found)
                    {
                        _anim.speed = 0.0f;
                        Messenger<GameObject>.Invoke(SoundEvent.onGarageDoorMoveEnd, gameObject);
                    }
                    else
                    {
                        _anim.speed = 1.0f;
                        Messenger<GameObject>.Invoke(SoundEvent.onGarageDoorMoveStart, gameObject);
                    }
                    lastFound = found;
                }
            }

            if (done != newDone)
            {
                done = newDone;
                Messenger<GameObject>.Invoke(done ? SoundEvent.onGarageDoorMoveEnd : SoundEvent.onGarageDoorMoveStart, gameObject);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void setDoorOpen(bool open)
    {
        _open = open;
        _anim.SetBool("open", _open);
        _anim.SetBool("close", !_open);
    }

    public bool isDoorOpen()
    {
        return _open;
    }
}
