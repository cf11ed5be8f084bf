/*
 * Runs the loading screen by switching audio mixers to a loading snapshot and starting either a
 * scene load or continued city loading. While the progress bar fills from the city loader's
 * progress, game time is held nearly still and input is blocked. It then restores audio and fades
 * out. When the fade finishes, it flags loading as done, waits until the company stops loading,
 * destroys itself and fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SceneLoader : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend {

	[SerializeField]
	private Slider progressBar;
	[SerializeField]
	[Tooltip("If this is true, no new Scene is loaded, and instead the city loading continues.")]
	private bool continueCityLoading = false;

	[SerializeField]
	private List<AudioMixer> audioMixers = new List<AudioMixer>();
	[SerializeField]
	private string loadingSnapshot = "LoadingScreen";
	[SerializeField]
	private string defaultSnapshot = "Normal";

	protected override void onAwake() {
		// Kept across scene loads so the coroutine keeps running after the new scene replaces the
		// current one.
		DontDestroyOnLoad(this.gameObject);
		this.StartCoroutine(this.loadingProcess());
	}

	private IEnumerator loadingProcess() {
		Registry.sceneLoaderDone = false;

		foreach (var mixer in this.audioMixers) {
			if (mixer != null) {
				var snapshot = mixer.FindSnapshot(this.loadingSnapshot);
				if (snapshot != null) {
					snapshot.TransitionTo(0.1f);
				}
			}
		}

		yield return new WaitForSeconds(1f);

		Application.backgroundLoadingPriority = ThreadPriority.Low;

		if (!this.continueCityLoading) {
			var levelName = GARRETRASingleton<LevelSwitcher>.inst.getSceneToLoad();
			// An empty scene name is logged and the routine stops, which leaves sceneLoaderDone
			// false and the loader alive.
			if (levelName != string.Empty) {
				Application.LoadLevel(levelName);
			} else {
				Debug.LogError("SceneLoader: level switcher did not provide which scene should be loaded!");
				yield break;
			}
		} else {
			var cityLoader = FindObjectOfType<CityLoader>();
			if (cityLoader != null) {
				cityLoader.loadCity(false);
			} else {
				// Without a city loader, the loader flags loading as done and removes itself at
				// once.
				Debug.LogWarning("CityLoader was not found!");
				
				Registry.sceneLoaderDone = true;
				Destroy(this.gameObject);
				yield break;	
			}
			
		}

		GARRETRATime.setTimescaleModifier(nameof(SceneLoader), 0.001f);
		InputSetup.blockAllInputs(true);
		yield return null;
		yield return null;
		
		// The time scale modifier and input block are reapplied every frame until progress reaches
		// 1.
		do {
			GARRETRATime.setTimescaleModifier(nameof(SceneLoader), 0.001f);
			InputSetup.blockAllInputs(true);
			this.progressBar.value = CityLoader.getProgress();
			yield return null;
		} while (this.progressBar.value < 1f);

		GARRETRATime.setTimescaleModifier(nameof(SceneLoader), 1f);
		yield return new WaitForSeconds(0.5f);

		foreach (var mixer in this.audioMixers) {
			if (mixer != null) {
				var snapshot = mixer.FindSnapshot(this.defaultSnapshot);
				if (snapshot != null) {
					snapshot.TransitionTo(0.1f);
				}
			}
		}

		yield return new WaitForSeconds(.5f);

		// destroyMe runs once the fade-out has finished.
		GARRETRASingleton<FullscreenFader>.inst.registerFadingFinishedCallback(this.destroyMe);
		GARRETRASingleton<FullscreenFader>.inst.enableAudioFade(false);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_OUT, 1f);

		Resources.UnloadUnusedAssets();

		InputSetup.blockAllInputs(false);
	}

	private void destroyMe() {
		GARRETRASingleton<FullscreenFader>.inst.unregisterFadingFinishedCallback(this.destroyMe);
		// sceneLoaderDone is set when the fade-out ends, before the company has finished loading.
		this.StartCoroutine(this.waitForCompanyLoadingAndProceed());
		Registry.sceneLoaderDone = true;
	}

	private IEnumerator waitForCompanyLoadingAndProceed() {
		while (GARRETRAFriendSingleton<Company>.instance<SceneLoader>(this).isCurrentlyLoading()) {
			yield return null;
		}

		Destroy(this.gameObject);
		GARRETRASingleton<FullscreenFader>.inst.startFade(FadeState.FADE_IN, 1f);
		GARRETRASingleton<FullscreenFader>.inst.enableAudioFade(true);
	}
}
