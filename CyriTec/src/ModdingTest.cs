/*
 * Pressing Space starts a coroutine that reads "<main texture name>.png" from the folder above
 * Application.dataPath, checking every 0.2 seconds. It loads the file into a new texture with the
 * same size and name and assigns that as the renderer's main texture.
 */
using System.Collections;
using UnityEngine;

public class ModdingTest : GARRETRAMonoBehaviour
{
	private void Update()
	{
		if (UnityEngine.Input.GetKeyDown(KeyCode.Space))
		{
			loadTextures();
		}
	}

	private void loadTextures()
	{
		StartCoroutine(loadTexturesCo());
	}

	private IEnumerator loadTexturesCo()
	{
		Texture2D tex = base.GetComponent<Renderer>().material.mainTexture as Texture2D;
		UnityEngine.Debug.Log("Start loading texture!");
		WWW loadTex = new WWW("file:///" + Application.dataPath + "/../" + tex.name + ".png");
		while (!loadTex.isDone)
		{
			yield return new WaitForSeconds(0.2f);
		}
		Texture2D newTex = new Texture2D(tex.width, tex.height);
		newTex.name = tex.name;
		loadTex.LoadImageIntoTexture(newTex);
		base.GetComponent<Renderer>().material.mainTexture = newTex;
		UnityEngine.Debug.Log("Done loading texture!");
	}
}
