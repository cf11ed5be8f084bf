/*
 * Base for timed cutscene items arranged as a transform tree, where the direct child objects that
 * carry a UCItem are the item's children. Each child starts when the parent's clock crosses the
 * child's timeOffset. A run resets the tree with init, starts the root with play, and advances it
 * with repeated updateItem calls. Each call runs onUpdate, then starts, advances or finishes
 * children, and raises onFinished(true) once elapsed time exceeds the total duration. abort raises
 * onFinished(false) and stops the whole subtree.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



/// <summary>
/// This class gets derived by every UC item. UC items are cutscene units that are 'captuering' the main timeline properties of the cutscene. 
/// On initialization of a uCutscene all UCItems will be registered automaically.
/// </summary>
public abstract class UCItem : GARRETRAMonoBehaviour, IUCItemInfo
{
	public float timeOffset;
	public float selfDuration;
	
	private float _durationCached = -1.0f;
	
	private UCItem _parent;
	private List<UCItem> _children;
	
	[HideInInspector]
	public float timeScale = 1.0f;

	/// <summary>
	/// Holds children that were started and are still running; children with zero duration are
	/// never added.
	/// </summary>
	private HashSet<UCItem> _activeChildren = new HashSet<UCItem>(); //Child items which are currently playing...

	protected float _passedTime;
	
	private bool _playing = false;
	private bool _hasFired = false;
	
	
	private Action<bool> _onFinished;
	

	public void registerOnFinished(Action<bool> c)
	{
		_onFinished += c;
	}

	public void unregisterOnFinished(Action<bool> c)
	{
		_onFinished -= c;
	}


	public abstract bool isResizable();
	public abstract string getItemName();

	public virtual Color getColor()
	{
		return Color.white;
	}
	
	public bool isPlaying()
	{
		return _playing;
	}
	
	
	public UCItem getParent()
	{
		return _parent;
	}
	
	
	public float getTimePassed()
	{
		return _passedTime;
	}
	
	
	public bool hasFired()
	{
		return _hasFired;
	}


    /// <summary>
    /// Gets the overall item duration. It iterates over all children items to calculate a total duration number.
    /// </summary>
    /// <returns></returns>
    public float getDuration()
    {
        // While playing, the duration is computed once; outside play mode it is rebuilt on every
        // call so that edits show up.
        if (_durationCached < 0.0f || !Application.isPlaying)
        {
            List<UCItem> childItems = getAllChildItems();
            _durationCached = 0;

            foreach (var item in childItems)
            {
                float d = item.timeOffset + item.getDuration();
                if (_durationCached < d)
                {
                    _durationCached = d;
                }
            }

            _durationCached = Mathf.Max(selfDuration, _durationCached);
            // For example, a selfDuration of 2 with one child at offset 1 lasting 3 gives max(2,
            // 4) = 4, which becomes 2 for a timeScale of 2.
            _durationCached /= timeScale;
        }
        return _durationCached;
    }




    /// <summary>
    /// Returns all UCItem children.
    /// </summary>
    /// <returns></returns>
    public List<UCItem> getAllChildItems()
    {

        // Only direct child transforms are scanned, taking the first UCItem on each; the list is
        // cached in play mode.
        if (_children == null || !Application.isPlaying)
        {
            if (_children == null)
            {
                _children = new List<UCItem>();
            }
            else {
                _children.Clear();
            }


            foreach (Transform t in transform)
            {
                UCItem i = t.GetComponent<UCItem>();
                if (i != null)
                {
                    _children.Add(i);
                }
            }
        }

        return _children;

    }
	
	
	protected override void onAwake()
	{

        getAllChildItems();
        getDuration();
        
	}


    public void init()
    {
        _passedTime = 0;
        _playing = false;
        _hasFired = false;

        _activeChildren.Clear();

        onInit();


        List<UCItem> childItems = getAllChildItems();

        foreach (var c in childItems)
        {
            c.init();
        }
    }

    protected virtual void onInit()
    { }



    public void play(UCItem parent)
    {
        _parent = parent;

        _passedTime = 0;

        _playing = true;
        // hasFired stays true until the next init, which lets subclasses tell an item that was
        // started from one that never ran.
        _hasFired = true;
        _activeChildren.Clear();
        onPlay();
    }

    protected virtual void onPlay() { }

    public void abort()
    {
        // Subclass cleanup runs first, then listeners receive false, then children abort
        // recursively whether or not they were playing.
        onAbort();

        if (_onFinished != null)
        {
            _onFinished(false);
        }

        List<UCItem> childItems = getAllChildItems();

        foreach (var c in childItems)
        {
            c.abort();
        }
        _playing = false;
    }

    protected virtual void onAbort() { }



    public void skipToLastFrame()
    {
        // The small extra puts the time strictly past the duration, which updateItem needs in
        // order to end the item.
        skipToTime(getDuration() + 0.001f);
    }


    public void skipToTime(float time)
    {
        // The difference is divided by timeScale because updateItem multiplies it back, so the
        // item's time lands on the target.
        updateItem((time-_passedTime) / timeScale);
    }


    public void updateItem(float dt)
    {
        if (!_playing)
        {
            return;
        }

        dt *= timeScale;


        // An exception from onUpdate is logged, and the children are still updated.
        try
        {
            // process item update
            onUpdate(dt);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }



        List<UCItem> childItems = getAllChildItems();
        foreach (var c in childItems)
        {
            // update all children here


            float childDur = c.getDuration();

            // child is alread fired, update children
            if (_activeChildren.Contains(c))
            {
                // child duration reached, abort
                if (_passedTime + dt > c.timeOffset + childDur)
                {
                    try
                    {
                        // The final step gives the child only the time left to its end plus a
                        // margin, so its clock passes its duration and it raises its own finish.
                        c.updateItem((c.timeOffset + childDur) - _passedTime + 0.001f);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    _activeChildren.Remove(c);

                }
                else {

                    try
                    {
                        c.updateItem(dt);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
            else {


                // time now triggers the child
                if (_passedTime <= c.timeOffset && _passedTime + dt > c.timeOffset)
                {
                    try
                    {
                        // The child starts when this step crosses its offset, and its first update
                        // covers only the part after the offset; for example, at 0.9 with dt 0.2
                        // and offset 1.0 the child gets 0.1.
                        c.play(this);

                        c.updateItem(dt + _passedTime - c.timeOffset);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }

                    // A zero-length child only gets the start step above and is not tracked after
                    // that.
                    if (childDur > 0.0f)
                    {
                        _activeChildren.Add(c);
                    }
                }
            }

        }



        // Time advances after the children so that their checks use the time at the start of this
        // step.
        _passedTime += dt;

        // check if it's the end of this item
        if (_passedTime > getDuration())
        {
            _playing = false;

            if (_onFinished != null)
            {
                _onFinished(true);
            }
        }
    }

    protected virtual void onUpdate(float dt)
    { }



    
	
	

}
