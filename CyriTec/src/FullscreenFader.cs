using UnityEngine;
using System.Collections;

/// <summary>
/// Provides capabilities to fade out current worldview plus audio volume to darken the screen.
/// </summary>
public class FullscreenFader : GARRETRASingleton<FullscreenFader>
{
    private System.Action _fadingFinishedCallback;

    // Animation data
    private float _currentFadeTime = 0;     // This is indeed not related to GARRETRATime. 
    // FullscreenFader screen must be non-scalable and independent of all GARRETRAEvironments.
    private bool _isFading = false;
    private AnimationCurve _fadeCurve = AnimationCurve.Linear(0, 0, 1, 1);
    private Color _fadeColor = Color.black;                                     // Fading towards black would be correct in most cases.
    
    private IEnumerator _fadingCo = null;

    // Blend images
    private UnityEngine.UI.Image _blendImage;

    private string _volumeFactorKey = "FullscreenFaderVolumeFactor";

    // On false, fading will be accelerated by other plugins, but doesn't affect audio
    private bool _enableAudioFade = true;

    public void unregisterFadingFinishedCallback(System.Action proc)
    {
        _fadingFinishedCallback -= proc;
    }

    /// <summary>
    /// Hides an inherited member with the same name.
    /// </summary>
    public new bool isFading
    {
        get { return _isFading; }
    }

    public float currentFadeTime
    {
        get { return _currentFadeTime; }
    }

    public void enableAudioFade(bool e) {
        this._enableAudioFade = e;
    }

    /// <summary>
    /// onAwake by GARRETRASingleton
    /// </summary>
    protected override void onAwake()
    {
        base.onAwake();

        _blendImage = GetComponent<UnityEngine.UI.Image>();
    }

    /// <summary>
    /// Starts the actual fading.
    /// </summary>
    public void startFade(FadeState reqFadeOp, float fadeInOutTime)
    {
        // A running fade is replaced. The new one restarts at time 0, so the quad jumps to the
        // start value of the new direction.
        if(_fadingCo!=null && _isFading) {
            StopCoroutine(_fadingCo);
        }

        _fadingCo = fullScreenFadingProcess(reqFadeOp, fadeInOutTime);
        StartCoroutine(_fadingCo);
    }

    private IEnumerator fullScreenFadingProcess(FadeState requestedFadeOperation, float fadeInOutTime)
    {
        // With a time of 0 or less nothing is drawn, and only the state is reset and the callbacks
        // fire.
        if (fadeInOutTime > 0)
        {
            float goalFactor = 0f;

            switch (requestedFadeOperation)
            {
                case FadeState.FADE_IN: goalFactor = 0f; break;
                case FadeState.FADE_OUT: goalFactor = 1f; break;
            }

            _currentFadeTime = 0;
            _isFading = true;

            // Audio smoothing starts from the current volume factor, so an interrupted fade
            // continues from the present volume.
            Smoother.Value<float> audioVolume = new Smoother.Value<float>(QuadaTixListener.getVolumeModifier(this._volumeFactorKey), false);

            // fade for at least one frame before stopping
            while (_currentFadeTime <= fadeInOutTime)
            {
                yield return new WaitForEndOfFrame();

                fadeInOutTime = fadeInOutTime > 0.0f ? fadeInOutTime : 0.0001f;

                // determine fading factor (0..1) from current state
                float factor = 0.0f;

                // Fade-out rises from 0 to 1 and fade-in falls from 1 to 0. For example, 0.5 s
                // into a 2 s fade-out gives 0.25 before the curve.
                if (requestedFadeOperation == FadeState.FADE_OUT)
                {
                    if (_currentFadeTime < fadeInOutTime)
                        factor = Mathf.Clamp01(_currentFadeTime / fadeInOutTime);
                }
                else
                {
                    factor = Mathf.Clamp01((fadeInOutTime - _currentFadeTime) / fadeInOutTime);
                }

                factor = _fadeCurve.Evaluate(factor);

                // fading
                _drawQuad(_fadeColor, factor);

                // audio
                if (this._enableAudioFade) {
                    // Target volume is 1 - goalFactor: full after fade-in, silent after fade-out.
                    QuadaTixListener.setVolumeModifier(this._volumeFactorKey, Smoother.linear(ref audioVolume, 1f - goalFactor, fadeInOutTime, false));
                }

                // update timer
                _currentFadeTime += Time.unscaledDeltaTime;
            }

            // Sets the exact goal, since the loop's last step can stop short of it.
            _drawQuad(_fadeColor, goalFactor);

            if (this._enableAudioFade) {
                QuadaTixListener.setVolumeModifier(this._volumeFactorKey, Mathf.Clamp01(1f - goalFactor));
            }

            yield return null;
        }

        // Reset state
        _currentFadeTime = 0;
        _isFading = false;

        // Callbacks are not cleared here and stay registered until
        // unregisterFadingFinishedCallback.
        if (_fadingFinishedCallback != null)
            GARRETRADelegateExecutor.Execute(_fadingFinishedCallback);
    }

    public void setFadeFactor(float alpha)
    {
        _drawQuad(_fadeColor, alpha);
    }

    private void _drawQuad(Color col, float alpha)
    {
        // The given alpha replaces the color's own alpha.
        col.a = alpha;
        _blendImage.color = col;
    }

    public void registerFadingFinishedCallback(System.Action proc)
	{
		// Only a warning. The callback is still added and fires when the current fade ends.
		if(_isFading)
        {
            Debug.LogWarning("We are already fading! You should register fading finished callbacks before calling startFade()!");
        }

        _fadingFinishedCallback += proc;
	}

    public void setFadeColor(Color fadeColor) {
        this._fadeColor = fadeColor;
    }

    public void resetFadeColor() {
        this._fadeColor = Color.black;
    }
}
