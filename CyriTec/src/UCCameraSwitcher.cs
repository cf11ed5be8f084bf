using UnityEngine;

[AddComponentMenu("selrolix-studios/uCutscene/UC Camera Switcher")]
public class UCCameraSwitcher : UCItem {
	
	public Camera cutsceneCamera = null;
	
	/// <summary>
	/// If this value set seized to true all previously activated cameras will be deactivated when this one is activated.
	/// </summary>
	public bool exclusiveMode = true;

	public override bool isResizable ()
	{
        return false;
	}

	public override string getItemName ()
	{
		return "CamSwitch";
	}

	public override Color getColor ()
	{
		return Color.blue;
	}

    /// <summary>
    /// The manager tracks this camera so it is switched off again when the cutscene ends.
    /// </summary>
    protected override void onPlay()
    {
        GARRETRASingleton<UCManager>.inst.activateCutsceneCamera(cutsceneCamera, exclusiveMode);
    }
}
