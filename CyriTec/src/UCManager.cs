using UnityEngine;
using System;


/// <summary>
/// This class is the manager of the whole uCutscene system.
/// </summary>
public class UCManager : GARRETRASingleton<UCManager>
{


	/// <summary>
	/// If a camera index is found within this mask it will be ignored when activating a uCutscene.
	/// </summary>
	public LayerMask ignoreCamerasOnLayer = 0;

	/// <summary>
	/// This is a delegate that gets invoked everytime a cutcene finshes execution.
	/// </summary>
	private Action<UCItem> _cutsceneFinishedCallback;
	public void registerCutsceneFinishedCallback (Action<UCItem> c)
	{
		_cutsceneFinishedCallback += c;
	}
	public void unregisterCutsceneFinishedCallback (Action<UCItem> c)
	{
		_cutsceneFinishedCallback -= c;
	}


	/// <summary>
	/// This list holds all sequences when the game is running.
	/// </summary>
	protected System.Collections.Generic.Dictionary<string, UCItem> _sequences = new System.Collections.Generic.Dictionary<string, UCItem> ();



    /// <summary>
    /// This reference points to the most recently played cutscene.
    /// </summary>
    protected UCItem _lastSequencePlayed = null;
	public UCItem getLastPlayedSequence()
	{
		return _lastSequencePlayed;
	}
	

    // --------------------------------
    // > P U B L I C
    // --------------------------------

    /// <summary>
    /// This property indicates if there is currently a cutscene playing or not.
    /// </summary>
    public bool isCutsceneActive()
    {
        return (_lastSequencePlayed != null && _lastSequencePlayed.isPlaying());
    }

	/// <summary>
	/// The time at which the most recent cutscene started playing.
	/// </summary>
	float _lastCutsceneStartTime = -1.0f;
	public float getLastCutsceneStartTime()
	{
		return _lastCutsceneStartTime;
	}

    public bool isCutscenePaused()
    {
        return _pauseCutscene;
    }

    public bool existsCutscene(string cutsceneName)
    {
        return _sequences.ContainsKey(cutsceneName);
    }

    public UCCutsceneProperties getLastCutsceneProperties()
    {
        return _lastSequenceProperties;
    }

    
    /// <summary>
	/// Initialization (search for cutscene items)...
	/// </summary>
	protected override void onAwake ()
	{
		base.onAwake ();


        _lastSequencePlayed = null;
        _lastSequenceProperties = null;

		
		// Only root items are registered, keyed by GameObject name. A later item with the same
		// name replaces the earlier one.
		UCItem[] items = FindObjectsOfType (typeof(UCItem)) as UCItem[];
		foreach (UCItem i in items) {
		
			// we only want root items
			if (i.transform.parent != null && i.transform.parent.GetComponent<UCItem>() != null) {
                continue;
			}
			
			_sequences[i.name] = i;
		}


	}


    /// <summary>
    /// The listener not on a camera is the one switched off during cutscenes. If several qualify,
    /// the last one found is used.
    /// </summary>
    protected override void onStart()
    {
        // determine if there is an audio listener.
        _audioListener = null;
        AudioListener[] listeners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
        foreach (AudioListener l in listeners)
        {
            if (l.GetComponent<Camera>() == null)
            {
                if (_audioListener != null)
                {
                    Debug.LogError("Found multiple qualifying audiolistener: " + l.name, l.gameObject);
                }

                _audioListener = l;
            }
        }
    }

	protected override void onDestroy ()
	{
        // Restores the pre-cutscene cameras if the manager goes away mid-cutscene.
        enableCutsceneCameras(false);
        _cutsceneStarted = false;
		base.onDestroy ();
	}
	
	/// <summary>
	/// Updating any played sequence...
	/// </summary>
	protected virtual void Update ()
	{
		
		// While paused, the cutscene receives no time at all.
		if (_lastSequencePlayed != null && _lastSequencePlayed.isPlaying () && !isCutscenePaused()) {
            // update last played scene
			_lastSequencePlayed.updateItem (Time.deltaTime);
		}
	}



    /// <summary>
    /// This function receives a cutscene name and starts playing it.
    /// </summary>
    /// <param name="name"></param>
    public void playCutscene(string name)
    {

        UCItem scene = null;
        if (_sequences.TryGetValue(name, out scene) == true)
        {
            playCutscene(scene);
        }
        else
        {
            Debug.LogError("CutsceneManager: The received sequence does not exist and could not be played: " + name);
        }
    }
	



    protected UCCutsceneProperties _lastSequenceProperties;




    protected AudioListener _audioListener;

    /// <summary>
    /// This function plays back a uCutscene by modifying camera settings,
    /// enabling the cutscene cameras and the audio listener.
    /// <param name="item"></param>
    /// </summary>
    public virtual void playCutscene(UCItem item)
    {

        // if there is no camera configured then we leave
        if (item == null)
        {
            return;
        }

        // if it's the same scene we leave
        if (isCutsceneActive())
        {
            return;
        }

        // This flag covers the frame between starting the coroutine and the actual play, when
        // isCutsceneActive is still false.
        if (_cutsceneStarted)
            return;

        _cutsceneStarted = true;



        _playCutsceneRoutine = StartCoroutine(playCutsceneCo(item));

    }


    private System.Collections.IEnumerator playCutsceneCo(UCItem item)
    {

        // Cleared before the one-frame wait, so nothing reads the previous sequence or its
        // properties during that frame.
        _lastSequencePlayed = null;
        _lastSequenceProperties = null;
        yield return null;

        // Cameras switched on by the previous cutscene are no longer tracked from here on.
        _cutsceneCameras.Clear();

        enableCutsceneCameras(true);

        _pauseCutscene = false;

        _lastSequencePlayed = item;
        _lastSequencePlayed.registerOnFinished(onPlaybackFinished);

        _lastSequenceProperties = item.GetComponent<UCCutsceneProperties>();



        // Order matters: the properties are known before preCutsceneInit, init runs before
        // preCutsceneStart, and play comes last.
        preCutsceneInit(item);

        _lastSequencePlayed.init();

        preCutsceneStart(item);

		_lastCutsceneStartTime = Time.time;
        _lastSequencePlayed.play(null);


    }


    protected virtual void preCutsceneInit(UCItem item)
    {

    }

    protected virtual void preCutsceneStart(UCItem item)
    {
    }


    protected System.Collections.Generic.List<Camera> _cutsceneCameras = new System.Collections.Generic.List<Camera>();


    protected System.Collections.Generic.List<Camera> _camsActiveBeforePlay = new System.Collections.Generic.List<Camera>();

    private void enableCutsceneCameras(bool enable)
    {
        // audio listener
        if (_audioListener != null)
        {
            _audioListener.enabled = !enable;
        }


        if (enable)
        {

            _camsActiveBeforePlay.Clear();

            foreach (Camera c in Camera.allCameras)
            {
                // if the camera is on a layer masked by ignoreCamerasOnLayer we skip it
                if (((1 << c.gameObject.layer) & ignoreCamerasOnLayer) != 0)
                {
                    continue;
                }

                if (c.gameObject.activeSelf)
                {
                    _camsActiveBeforePlay.Add(c);
                    c.gameObject.SetActive(false);
                }
            }


        }
        else {

            // Cutscene cameras are switched off first. Then the cameras active before play come
            // back, except any that were also used as a cutscene camera.
            foreach (Camera c in _cutsceneCameras)
            {
                if (c != null)
                {
                    c.gameObject.SetActive(false);
                }
            }

            foreach (Camera c in _camsActiveBeforePlay)
            {
                if (c != null && !_cutsceneCameras.Contains(c))
                {
                    c.gameObject.SetActive(true);
                }
            }

        }
    }

    public void activateCutsceneCamera(Camera cam, bool exclusiveMode)
    {
        if (cam == null)
        {
            return;
        }


        // if exclusive mode is specified we deactivate all cutscene cameras currently active
        if (exclusiveMode)
        {
            // Every tracked cutscene camera is switched off, including ones from earlier switches,
            // before the new one goes on.
            foreach (var c in _cutsceneCameras)
            {
                c.gameObject.SetActive(false);
            }
        }

        // if it's currently not in list we add it
        if (!_cutsceneCameras.Contains(cam))
        {
            _cutsceneCameras.Add(cam);
        }

        cam.gameObject.SetActive(true);
    }


    protected bool _pauseCutscene = false;


    protected virtual void onPlaybackFinished(bool aborted)
    {
        // Unregistering keeps a later replay of the same item from calling this twice.
        _lastSequencePlayed.unregisterOnFinished(onPlaybackFinished);

        // restore the cameras...
        if (!Application.isPlaying || _lastSequenceProperties == null ||
                                                   _lastSequenceProperties.isEndCutscene == false)
        {

            enableCutsceneCameras(false);
        }
        else {
            Debug.Log("End-Cutscene found: '" + _lastSequencePlayed.name + "'! Not switching back to player-camera!");
        }
        
        _cutsceneStarted = false;
        
        if (_cutsceneFinishedCallback != null)
            GARRETRADelegateExecutor.Execute(_cutsceneFinishedCallback, _lastSequencePlayed, true);
    }


    private bool _cutsceneStarted = false;

    private Coroutine _playCutsceneRoutine = null;

    public void stopCutscene()
    {
        if (_playCutsceneRoutine != null)
        {
            StopCoroutine(_playCutsceneRoutine);
            _playCutsceneRoutine = null;
        }
        // Reset first, so a later playCutscene is accepted even when nothing is playing.
        _cutsceneStarted = false;
        if (!isCutsceneActive()) {
			return;
		}
		
		// abort raises onFinished(false), and that restores the cameras through
		// onPlaybackFinished.
		_lastSequencePlayed.abort ();
	}
		
	public void pauseCutscene()
	{
		if (!isCutsceneActive()) {
			return;
		}

        // Pausing only stops Update from passing time to the sequence. Cameras and state stay as
        // they are.
        _pauseCutscene = true;
    }
    
    
	public void unpauseCutscene()
	{
		if (!isCutsceneActive()) {
			return;
		}
		
        _pauseCutscene = false;
    }
}
