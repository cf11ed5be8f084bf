/// <summary>
/// The action an audio trigger takes: start or halt playback.
/// </summary>
public enum AudioTriggerActions
{
	Play,
	Stop
}
