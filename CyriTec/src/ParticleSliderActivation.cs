/*
 * Starts the first five particle systems in fxList one after another as targetSlider rises past
 * 0.19, 0.39, 0.59, 0.79 and 0.98. Enabling the component stops and deactivates every listed
 * system and resets progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParticleSliderActivation : GARRETRAMonoBehaviour {
	public List<ParticleSystem>	fxList = new List<ParticleSystem>();
	public Slider				targetSlider;

	private int	_currentFX;

	protected override void onEnable() {
		_currentFX = 0;
		foreach(ParticleSystem ps in fxList) {
			ps.Stop(true);
			ps.gameObject.SetActive(false);
		}
	}

	private void Update() {
		if(_currentFX < fxList.Count) {
			// _currentFX is the index of the next effect to start, so at most one effect starts
			// per frame, and a sudden jump to 1 takes several frames.
			if(targetSlider.value > 0.98f && _currentFX == 4) {
				fxList[4].gameObject.SetActive(true);
				fxList[4].Play(true);
				_currentFX = 5;
			}
			else if(targetSlider.value > 0.79f && _currentFX == 3) {
				fxList[3].gameObject.SetActive(true);
				fxList[3].Play(true);
				_currentFX = 4;
			}
			else if(targetSlider.value > 0.59f && _currentFX == 2) {
				fxList[2].gameObject.SetActive(true);
				fxList[2].Play(true);
				_currentFX = 3;
			}
			else if(targetSlider.value > 0.39f && _currentFX == 1) {
				fxList[1].gameObject.SetActive(true);
				fxList[1].Play(true);
				_currentFX = 2;
			}
			else if(targetSlider.value > 0.19f && _currentFX == 0) {
				fxList[0].gameObject.SetActive(true);
				fxList[0].Play(true);
				_currentFX = 1;
			}
		}
	}
}
