using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BusRadio : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<ModManager>.Friend
{
    public class DLCTrackList
    {
        public uint requiredDLC;
        public List<AudioClip> playList = new List<AudioClip>();
    }

	[SerializeField]
	private float maxDistance = 10;
	public List<DLCTrackList> dlcAudioTracks = new List<DLCTrackList>();

	private AudioSource _source;
	private float _defaultVolume = 1;

	private List<AudioClip> _radioTracks = new List<AudioClip>();
	private int _currentPlayingIndex;
	private bool _active = false;
	private IEnumerator _playbackProcess;

	private float _maxDistSqr;
	private Transform _playerTrans;

	private Transform _refRadioTrans;

	protected override void onAwake()
	{
		_source = GetComponent<AudioSource>();
		_maxDistSqr = maxDistance * maxDistance;
        // The inspector volume sets the ceiling for the distance and music-setting scaling.
        _defaultVolume = _source.volume;
    }

	protected override void onStart ()
	{
		if (GetComponentInParent<Bus>())
			_refRadioTrans = GetComponentInParent<Bus>().driverSeatCenter;
		_radioTracks.Clear();
		// A non-empty mod playlist replaces the default and DLC tracks entirely.
		if (GARRETRAFriendSingleton<ModManager>.instance(this).ModPlaylist.Count > 0)
		{
			_radioTracks.AddRange(GARRETRAFriendSingleton<ModManager>.instance(this).ModPlaylist);
		}
		else
		{
			_radioTracks.AddRange(Config.data.defaultRadioTracks);
			foreach (var dlc in Config.data.DLCs)
			{
				if (GARRETRASingleton<SteamManager>.inst.ownsGame(dlc.appID))
				{
					_radioTracks.AddRange(dlc.tracks);
				}
			}
		}
	}

	private IEnumerator radioPlayback()
	{
		while (true)
		{
			if (_radioTracks.Count > 0)
			{
				_source.PlayOneShot(_radioTracks[_currentPlayingIndex]);
			}
			// Waits out the clip's length before advancing, then wraps to the first track after
			// the last.
			yield return WaitForSecondsRT(_radioTracks[_currentPlayingIndex].length);
			_currentPlayingIndex++;
			_currentPlayingIndex %= _radioTracks.Count;
		}
	}

	private void Update()
	{
		if (!_active)
			return;
		if (_playerTrans == null)
			_playerTrans = Registry.player.transform;
		float sqrDistToPlayer = (_refRadioTrans.position - _playerTrans.position).sqrMagnitude;
		// Falloff is linear in squared distance and is silent at maxDistance or beyond. With
		// maxDistance 10, a player 5 away gives 1 - 25/100 = 0.75.
		_source.volume = (1-Mathf.Clamp01(sqrDistToPlayer / _maxDistSqr)) * CustomSettings.data.audioMusicVolume * _defaultVolume;
    }

	public void setPlaying(bool playing)
	{
		// Ignoring a repeated state keeps a second playback coroutine from starting.
		if (playing == _active)
			return;
		_active = playing;
		if (!playing)
		{
			_source.Stop();
			if (_playbackProcess != null)
				StopCoroutine(_playbackProcess);
		}
		else
		{
			_playbackProcess = radioPlayback();
			StartCoroutine(_playbackProcess);
		}
	}

	public void togglePlaying()
	{
		if (_active)
			setPlaying(false);
		else
			setPlaying(true);
	}

	public void skipSong()
	{
		if (!_active)
		   return;

		// Stopping and restarting cuts the current track and starts the next one from its
		// beginning.
		setPlaying(false);
		_currentPlayingIndex++;
		_currentPlayingIndex %= _radioTracks.Count;
		setPlaying(true);
        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusRadioSongSkipped, gameObject);
    }
}
