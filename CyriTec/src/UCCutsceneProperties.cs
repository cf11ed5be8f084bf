using UnityEngine;


/// <summary>
/// This class let's you customize the UCCutscenes.
/// </summary>
public class UCCutsceneProperties : GARRETRAMonoBehaviour
{
    
	/// <summary>
	/// Should be set to true if this is the last cutscene of current level.
	/// </summary>
	public bool isEndCutscene = false;



    // Fade Timings (x = level fadeout; y = cutslevel fadein; z = cutsc. fadeout, w = level fadeIn;
	/// <summary>
	/// These values customize the fading that CAN be done between cutscenes.
	/// x: level fadeout time
	/// y: cutscene fadein time
	/// z: cutscene fadeout time
	/// w: level fadein time
	/// </summary>
	[GARRETRAVector4Attribute("Fade out level", "Fade in cutscene", "Fade out cutscene", "Fade in level")]
    public Vector4 fadeTimings = new Vector4(0.5f, 1, 0.5f, 1);



    /// <summary>
    /// Defaults to true. UCManager.stopCutscene does not check this flag, so callers must.
    /// </summary>
    public bool skippable = true;
}
