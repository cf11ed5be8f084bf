using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The sound controller container makes it possible to parse multiple sounds by "reference" (sound item pairs)
/// to the SoundController so each sound can be triggered by an whom knows how too triggered the SoundController, 
/// and not "all around" the code.
/// 
/// A relation is made between a UI sound and a defined trigger event for that sound.
/// 
/// To use this class, make a relation by typing in what sound clip to play, then chose and trigger event.
/// </summary>
public class UISoundController : GARRETRAFriendSingleton<UISoundController>
{
    /// <summary>
    /// sndEvent must exactly match a UISoundEvent name or the pair is ignored. When stop is true,
    /// the triggerEvent sound is stopped instead of played.
    /// </summary>
    [Serializable]
    public class AudioEventItemPair
    {
        [HideInInspector]
        public int triggerAudioCategory     = 0;
        public string sndEvent              = "UnSet";
        [HideInInspector]
        public string triggerEvent          = "UnSet";

        [HideInInspector]
        public bool stop                    = false;
    }

    [HideInInspector]
    public List<AudioEventItemPair>                  audioEventPairs = new List<AudioEventItemPair>();
    Dictionary<UISoundEvent, List<Pair<string,bool>>>     _audioEventDict = new Dictionary<UISoundEvent, List<Pair<string, bool>>>();

    private AudioObject _currPlaying;


    protected override void onAwake()
    {
        base.onAwake();

        // The name check keeps Enum.Parse from throwing on unknown or "UnSet" entries. Pairs for
        // the same event are appended in inspector order.
        List<string> names = new List<string>(Enum.GetNames(typeof(UISoundEvent)));
        foreach (AudioEventItemPair pair in audioEventPairs)
        {
            if (names.IndexOf(pair.sndEvent) < 0)
            {
                continue;
            }

            List<Pair<string,bool>> ls;
            UISoundEvent e = (UISoundEvent)Enum.Parse(typeof(UISoundEvent), pair.sndEvent);
            if (!_audioEventDict.TryGetValue(e, out ls))
            {
                List<Pair<string, bool>> newList = new List<Pair<string, bool>>();
                _audioEventDict[e]               = newList;
                ls                               = newList;
            }

            ls.Add(new Pair<string, bool>(pair.triggerEvent, pair.stop));
        }
    }


    /// <summary>
    /// An event with no pairs does nothing. Each play entry fades out the previous UI sound over
    /// 0.2 s, so only the most recently started UI sound continues. Stop entries stop their sound
    /// by name.
    /// </summary>
    public void play(UISoundEvent sndEvent)
    {
        //  ls might be null
        List<Pair<string, bool>> ls;
        if (_audioEventDict.TryGetValue(sndEvent, out ls))
        {
            if (ls == null)
            {
                return;
            }

            foreach (Pair<string, bool> p in ls)
            {
                if (p.second)
                {
                    AudioController.Stop(p.first);
                }
                else
                {
                    if (_currPlaying)
                    {
                        _currPlaying.Stop(0.2f);
                    }
                    _currPlaying = AudioController.Play(p.first);
                }
            }
        }
    }


    public void stopAllSounds()
    {
        // Every mapped sound name is stopped, whatever its stop flag.
        foreach (UISoundEvent sndEvent in Enum.GetValues(typeof(UISoundEvent)))
        {
            List<Pair<string, bool>> ls;
            if (_audioEventDict.TryGetValue(sndEvent, out ls))
            {
                foreach (Pair<string, bool> p in ls)
                {
                    AudioController.Stop(p.first);
                }
            }
        }
    }
}
