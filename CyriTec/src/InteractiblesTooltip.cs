/*
 * Shows the action text of the interactible focused by the player's leading input behaviour,
 * placed at the mouse, and fades it in and out. Update rebuilds the text every frame while ingame.
 * It compares whether the text is empty with the previous frame, kept in _lastFrameVisible, so
 * startFade runs only on a change. fadeGroup then smooths _alpha toward the target.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InteractiblesTooltip : GARRETRAMonoBehaviour {
	[SerializeField]
	private Text toolTipText;

	[SerializeField]
	private CanvasGroup fadingGroup;

	public float fadeDuration = 1f;

	private Smoother.Value<float> _alpha;

	private IEnumerator _fadingCo;

	// Avoids creation of string garbage
	private StringBuilder _tmpStringBuilder = new StringBuilder(128);

	private bool _lastFrameVisible = true;

	protected override void onStart() {
		this._alpha = new Smoother.Value<float>(0f);
		this.fadingGroup.alpha = 0f;
		// Starting at alpha 0 and marked not visible means the first focused interactible triggers
		// a fade in.
		this._lastFrameVisible = false;
	}

	protected void Update() {
		if(GameSessionManager.inst.isIngame() == false) {
			return;
		}

		PlayerController playerController = GameSessionManager.inst.getIngameController();

		// The builder is reused each frame, so it is emptied first.
		this._tmpStringBuilder.Remove(0, this._tmpStringBuilder.Length);

		InputBehavior io = playerController.getLeadingInputBehavior();

		if(io != null && io.getFocusedInteractible() != null) {
			this._tmpStringBuilder.Append(io.getFocusedInteractible().getActionString(Registry.player));
			// The hotkey in brackets is added only while the player is driving and the
			// interactible names a hotkey action.
			if(io.getFocusedInteractible().getHotkeyAction() != string.Empty && Registry.player.isDriving()) {
				this._tmpStringBuilder.Append(" [");
				this._tmpStringBuilder.Append(InputSetup.getAssignedButton(io.getFocusedInteractible().getHotkeyAction()));
				this._tmpStringBuilder.Append("]");
			}

			RectTransform rt = this.transform as RectTransform;
			//Viewport anchors mean 0..1, no pixel coordinates
			Vector2 anchors = GARRETRACamera.main.ScreenToViewportPoint(Input.mousePosition);
			// Setting both anchors to the same point pins the tooltip to the mouse position.
			rt.anchorMin = rt.anchorMax = anchors;
		}

		this.toolTipText.text = this._tmpStringBuilder.ToString();

		//If we should generally be visible but were not last frame, fade in
		if(toolTipText.text.Length > 0 && !this._lastFrameVisible) {
			this.startFade(1f);

		//If we should generally be invisible but were visible triggered last frame, fade out
		} else if(toolTipText.text.Length <= 0 && this._lastFrameVisible) {
			this.startFade(0f);
		}


		this._lastFrameVisible = toolTipText.text.Length > 0;
	}

	private void startFade(float target) {
		// Stopping the running fade lets the new target continue from the current smoothed alpha.
		if(this._fadingCo != null) {
			StopCoroutine(this._fadingCo);
		}

		this._fadingCo = this.fadeGroup(target);
		StartCoroutine(this._fadingCo);
	}

	private IEnumerator fadeGroup(float target) {
		// Loops one frame at a time until the smoothed value is within 0.01 of the target, then
		// sets the exact target.
		while(HelperFunctions.abs(this._alpha.curr - target) > 0.01f) {
			this.fadingGroup.alpha = Smoother.exponential(ref this._alpha, target, 0.2f);
			yield return null;
		}

		this.fadingGroup.alpha = target;
	}
}
