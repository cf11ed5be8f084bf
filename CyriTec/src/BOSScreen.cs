/*
 * Plays the movie on a RawImage once the first part of the city has loaded, then fades it out,
 * keeping Registry.bosScreenPlaying true in the meantime. Any tablet menu state switch cuts the
 * movie short.
 */
using UnityEngine;
using System.Collections;
using CyriTec;
using UnityEngine.UI;

public class BOSScreen : GARRETRAMonoBehaviour
{
   [SerializeField]
   RawImage movieImage;

   MovieTexture _movieTexture;
   [SerializeField] private float fadeSpeed = 5f;

   protected override void onAwake()
   {
      Debug.Log("BOS Screen awakes!");
      base.onAwake();
      movieImage.enabled = false;
      Debug.Log("BOS Screen init phase!");
      StartCoroutine(playMovieAndFadeInMenu());
   }

   IEnumerator playMovieAndFadeInMenu()
   {
      while (!Registry.loadedFirstPartOfCity)
      {
         yield return WaitForSecondsRT(0.2f);
      }

      movieImage.enabled = true;
      Registry.bosScreenPlaying = true;
      Debug.Log("Setting up BOS Screen");
      SingletonMenuStateMachine<TabletMenuStateMachine>.inst.registerOnStateSwitch(exitVideo);
      // A null texture aborts playback and undoes the setup done just above.
      _movieTexture = (MovieTexture)movieImage.texture;
      if (_movieTexture == null)
      {
         Debug.Log("MovieTexture was not found", gameObject);
         SingletonMenuStateMachine<TabletMenuStateMachine>.inst.unregisterOnStateSwitch(exitVideo);
         movieImage.enabled = false;
         Registry.bosScreenPlaying = false;
         yield break;
      }

      Debug.Log("Play BOS Screen");
      _movieTexture.Play();

      while (_movieTexture.isPlaying)
      {
         yield return WaitForSecondsRT(0.1f);
      }

      Color fadeColor = movieImage.color;
      // Alpha drops by unscaled frame time times fadeSpeed, so a fully opaque image at the default
      // of 5 fades in about 0.2 seconds. The loop stops below 0.02, and the alpha is then forced
      // to zero.
      while (movieImage.color.a > 0.02f)
      {
         fadeColor.a -= Time.unscaledDeltaTime*fadeSpeed;
         movieImage.color = fadeColor;
         yield return new WaitForEndOfFrame();
      }

      fadeColor.a = 0.0f;
      movieImage.color = fadeColor;
      
      movieImage.enabled = false;
      Registry.bosScreenPlaying = false;
      Debug.Log("BOS Screen done.");
   }

   /// <summary>
   /// Unregisters itself so it acts only once. Stopping the movie ends the isPlaying wait, after
   /// which the coroutine finishes the fade and clears bosScreenPlaying.
   /// </summary>
   void exitVideo(StateContainer container)
   {
      SingletonMenuStateMachine<TabletMenuStateMachine>.inst.unregisterOnStateSwitch(exitVideo);
      _movieTexture.Stop();
      movieImage.enabled = false;
   }
}
