using UnityEngine;

[AddComponentMenu("selrolix-studios/Sound/AudioSource Randomizer")]
[RequireComponent(typeof(AudioSource))]
public class AudioSourceRandomizer : GARRETRAMonoBehaviour
{
    public bool randomizeStartPoint;
    public float randomVolumePercent;
    public float randomPitchPercent;

    private AudioSource _audioSource;

    protected override void onStart()
    {
        _audioSource = GetComponent<AudioSource>();
        // The percent fields are absolute offsets, not relative ones. Volume 0.8 with 10 percent
        // is drawn from 0.7 to 0.9.
        _audioSource.volume = Random.Range(_audioSource.volume - (randomVolumePercent/100f), _audioSource.volume + (randomVolumePercent/100f));
        _audioSource.pitch = Random.Range(_audioSource.pitch - (randomPitchPercent / 100f), _audioSource.pitch + (randomPitchPercent / 100f));
        // The start point can fall anywhere within the clip's length.
        if (randomizeStartPoint)
            _audioSource.time = Random.Range(0, _audioSource.clip.length);
    }
}
