/*
 * Implements one pooled notification popup. It fades in after start, glides toward the slot
 * position its observer assigns, and on destroy fades out before returning to the pool. Fading
 * scales every child CanvasRenderer's alpha against the alpha it had at Awake, so partly
 * transparent parts keep their relative opacity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationMessageUI : GARRETRAMonoBehaviour {


	public float fadeInTime = 1.0f;
    public float fadeOutTime = 1.0f;
    public float moveDuration = 0.5f;

    public Text textField;
    public Image spriteField;
    public Image spriteBackground;

    private bool _destroying = false;

    /// <summary>
    /// Maps each child CanvasRenderer to its alpha captured at Awake; setAlpha multiplies these
    /// base values.
    /// </summary>
    private Dictionary<CanvasRenderer, float> _renderer;
	private Smoother.Value<Vector3> _positionSmoother;
	private Vector3 _posTarget;
	private Transform _trans;

	protected override void onAwake() {
		_trans = transform;
		// Filled only when empty, so the captured base alphas are not overwritten.
		if (_renderer == null)
        {
            _renderer = new Dictionary<CanvasRenderer, float>();
            CanvasRenderer[] allRenderer = GetComponentsInChildren<CanvasRenderer>();
            foreach (CanvasRenderer cr in allRenderer)
            {
                _renderer[cr] = cr.GetColor().a;
            }
        }

		_positionSmoother = new Smoother.Value<Vector3>(Vector.Zero);
		_posTarget = Vector.Zero;
		this.setAlpha(0.0f);
	}

	protected override void onDestroy() {
        base.onDestroy();
        this.setAlpha(0.0f);
	}

	protected override void onStart() {
		StartCoroutine(this.onStartCo());
	}

	private IEnumerator onStartCo() {
        setAlpha(0.0f);
        float startTime = Time.time;

        while (startTime + fadeInTime > Time.time)
        {
            this.setAlpha(Mathf.Clamp01((Time.time - startTime) / this.fadeInTime));
            yield return null;
        }

        this.setAlpha(1.0f);
    }

	private void Update() {
		// Moves the popup toward _posTarget with Smoother.linear, using moveDuration.
		_trans.localPosition = Smoother.linear(ref _positionSmoother, _posTarget, this.moveDuration);
	}

    public void setMessage(NotificationSystem.Notification msg)
    {
        if (this.spriteField)
            this.spriteField.sprite = msg.sprite;
        if (this.textField)
            this.textField.text = msg.text;
        if (this.spriteBackground)
            this.spriteBackground.color = msg.color;
    }

	public void setTargetPosition(Vector3 pos) {
		_posTarget = pos;
	}

    public void destroy()
    {
        // Repeated calls are ignored, so only one fade-out coroutine runs.
        if (this._destroying)
            return;
        this._destroying = true;
        StartCoroutine(this.destroyCo());
    }

    private IEnumerator destroyCo()
    {
        float startTime = Time.time;
        // Fades out over the same fadeInTime duration; for example, 0.5 s into a 1 s fade the
        // factor is 0.5.
        while(startTime + fadeInTime > Time.time)
        {
            this.setAlpha(1.0f - Mathf.Clamp01((Time.time - startTime) / this.fadeInTime));
            yield return null;
        }
        this.setAlpha(0.0f);
        yield return null;

		ObjectPoolController.Destroy(this.gameObject);
    }

    private void setAlpha(float alpha)
    {
        foreach (var entry in _renderer)
        {
            Color col = entry.Key.GetColor();
            // Example: a renderer captured at alpha 0.8 and set with alpha 0.5 ends up at 0.4.
            col.a = entry.Value * alpha;
            entry.Key.SetColor(col);
        }
    }
}
