using UnityEngine;


/// <summary>
/// This UCItem-implementation will do object activation (enable scene elements or disable them) when a uCutscene is played. 
/// </summary>
[AddComponentMenu("selrolix-studios/uCutscene/UC Activator")]
public class UCActivator : UCItem
{


    /// <summary>
    /// Use this field to specify the game object you want to activate (or deactivate).
    /// </summary>
    public GameObject subject;

    /// <summary>
    /// Use this field to specify if the skopt object should be enabled or disabled, when this activator-item is played.
    /// </summary>
    public bool activate = true;

    /// <summary>
    /// If this variable is checked, the scene object will stay activated/deactivated, after the cutscene has finished.
    /// </summary>
    public bool persistentActivator = true;

    private bool _startActiveState = false;


    public override string getItemName()
    {
        return "Activator";
    }
	
	public override Color getColor()
	{
        return new Color(0.4f, 0.8f, 0.4f, 1);
	}
	
	public override bool isResizable()
	{
		return false;
	}
	
	protected override void onPlay()
	{
        // The state before toggling is stored so an editor preview can undo it. With no subject,
        // the opposite of activate is stored.
        _startActiveState = (subject != null ? subject.activeSelf : !activate);

        // The callback is registered on every play and removes itself when the cutscene finishes.
        GARRETRASingleton<UCManager>.inst.registerCutsceneFinishedCallback(onCutsceneFinished);
	   
	   performActivation(activate);
	}
    
    
    protected override void onAbort()
    {
        // When the cutscene is aborted before this item was reached, a persistent activator still
        // applies its state, matching a full playthrough. This happens only in play mode.
        if (!hasFired() && persistentActivator && Application.isPlaying)
        {
            performActivation(activate);
        }
    }


   protected void performActivation(bool act)
   {
        if (subject == null)
        {
           return;
        }
        
        subject.SetActive(act);
   }


    /// <summary>
    /// Gets called when a cutscene has finished playback.
    /// </summary>
    /// <param name="scene"></param>
    protected void onCutsceneFinished(UCItem scene)
    {
        // The old state is restored only outside play mode, and only if this item actually fired.
        if (!Application.isPlaying && hasFired())
        {
            performActivation(_startActiveState);
        }

        GARRETRASingleton<UCManager>.inst.unregisterCutsceneFinishedCallback(onCutsceneFinished);
    }

}
