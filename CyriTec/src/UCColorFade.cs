/*
 * Fades the screen to and from a solid color over the item's duration by drawing a full-screen GL
 * quad whose alpha follows a curve. A coroutine started in onPlay waits for the end of each frame,
 * computes a 0 to 1 factor from elapsed time, maps it through fadeCurve and draws. onAbort stops
 * that coroutine. The material is static, so all instances share the one built from the first
 * shader used.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("selrolix-studios/uCutscene/UC Color Fade")]
public class UCColorFade : UCItem {

	[SerializeField]
	Shader fadingShader;
	
	static Material _fadeMaterial;
	
	public AnimationCurve fadeCurve;
	public Color fadeColor = Color.black;
	
	public bool fadeOut = true;
	public bool fadeIn = true;


    private System.Collections.IEnumerator _fadingProcess;




    public UCColorFade()
    {
    	fadeCurve = AnimationCurve.Linear(0,0, 1,1);
    } 
    
	public override string getItemName() {
		return "ColorFade";
	}
	
	public override Color getColor() {
		return new Color(0, 0.3f, 0.8f, 1);
	}
	
	public override bool isResizable() {
		return true;
	}
	

	
	protected override void onAwake()
	{
		initMaterial();
	}
	
	
	private void initMaterial()
	{
		if (_fadeMaterial == null)
		{

            _fadeMaterial = new Material(fadingShader);
		}
	}
	


    protected override void onPlay()
    {
		initMaterial();


        _fadingProcess = fadingProcess();
        StartCoroutine(_fadingProcess);
    }

    protected override void onAbort()
    {
        if (_fadingProcess != null)
            StopCoroutine(_fadingProcess);
    }
	



	private System.Collections.IEnumerator fadingProcess()
	{
		float factor = 0.0f;
		// With both fades on, each fade gets half the duration; for example, a selfDuration of 2
		// gives 1 second to rise and 1 second to fall.
		float fadeTime = (fadeIn && fadeOut ? selfDuration*0.5f : selfDuration);
		while (getTimePassed() <= selfDuration)
		{
			yield return new WaitForEndOfFrame();


			if (fadeOut && getTimePassed() < fadeTime)
			{
				factor = Mathf.Clamp01(getTimePassed()/fadeTime);
			}
			else {
				// On the falling side, at t 1.5 of 2 the factor is (2 - 1.5) / 1 = 0.5.
				factor = Mathf.Clamp01((selfDuration - getTimePassed())/fadeTime);
			}
			

			factor = fadeCurve.Evaluate(factor);
			
			drawQuad(fadeColor, Mathf.Clamp01(factor));


		}
	}
	
	
	

    public static void drawQuad(Color col, float alpha)
    {

        col.a = alpha;

        _fadeMaterial.SetPass(0);
        GL.PushMatrix();
        GL.LoadOrtho();

        GL.Begin(GL.QUADS);
        GL.Color(col);
        GL.Vertex3(0, 0, -1);
        GL.Vertex3(0, 1, -1);
        GL.Vertex3(1, 1, -1);
        GL.Vertex3(1, 0, -1);
        GL.End();
        GL.PopMatrix();
    }
}
