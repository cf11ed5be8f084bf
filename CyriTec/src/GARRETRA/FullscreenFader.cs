/*
 * Fades the screen toward fadeColor by drawing a full-screen GL quad after every frame. fade runs
 * a coroutine that moves a linear alpha over real time. setAlpha maps that value through fadeCurve
 * to the alpha actually drawn, and the overlay loop draws with it. A failsafe aborts any fade
 * still running two seconds after its planned end.
 */
using System.Collections;
using UnityEngine;

namespace GARRETRA
{
    /**
     * A fullscreen quad for fading between the scene image and a background color.
     * Use with an available FadingCamera to make it work best.
     */
    public class FullscreenFader : GARRETRAMonoBehaviour
    {
        [SerializeField]
        protected Shader fadingShader;

        [SerializeField]
        protected AnimationCurve fadeCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        [SerializeField]
        protected Color fadeColor = Color.black;

        private Material __material;
        private float _currLinAlpha;
        private float _realAlpha;
        private IEnumerator _fadingProcess;

        private Material _fadeMaterial
        {
            get
            {
                if (__material == null)
                {
                    // Created from fadingShader on the first draw and reused afterwards.
                    __material = new Material(fadingShader);
                }
                return __material;
            }
        }

        public bool isFading() { return _fadingProcess != null; }

        private void setAlpha(float a)
        {
            _currLinAlpha = a;
            // The linear value is kept so the next fade starts from it; only the curved, clamped
            // value reaches drawQuad. For example, 0.5 stays 0.5 with the default linear curve.
            _realAlpha = Mathf.Clamp01(fadeCurve.Evaluate(_currLinAlpha));
        }

        public void fade(float targetAlpha, float duration)
        {
            if (_fadingProcess != null) { StopCoroutine(_fadingProcess); }
            _fadingProcess = fadingProcess(targetAlpha, duration);
            StartCoroutine(_fadingProcess);

            // Cancelling first means only the latest fade's deadline counts: fade(1, 3)
            // reschedules the failsafe to 5 seconds from now.
            CancelInvoke("failsafeAbort");
            Invoke("failsafeAbort", duration + 2.0f);
        }

        public void fadeIn(float duration)
        {
            fade(    1.0f, duration);
        }

        public void fadeOut(float duration)
        {
            fade(0.0f, duration);
        }

        public void abortFade()
        {
            if (_fadingProcess != null) { StopCoroutine(_fadingProcess); }
            _fadingProcess = null;
            // Resets the linear alpha to 0; with the default curve the overlay stops drawing on
            // the next frame.
            setAlpha(0.0f);
        }

        private void failsafeAbort()
        {
            if (isFading())
            {
                Debug.LogError("The failsafe abort for the FullScreenFader has been triggered! Something went wrong somewhere!", gameObject);
                abortFade();
            }
        }

        protected override void onEnable() // Keep in coroutine to order execution.
        {
            base.onEnable();
            StartCoroutine(overlayCo());
        }

        protected IEnumerator overlayCo()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (_realAlpha > 0.001f)
                {
                    drawQuad(fadeColor, _realAlpha);
                }
            }
        }

        private IEnumerator fadingProcess(float alphaTarget, float duration)
        {
            float startAlpha = _currLinAlpha;
            float startTime = Time.realtimeSinceStartup;
            // Real time is used, so Time.timeScale does not affect the fade. With a duration of 0
            // the loop is skipped and the target is set at once. Fading from 0 to 1 over 2 seconds
            // gives 0.25 after 0.5 seconds.
            while(startTime + duration > Time.realtimeSinceStartup)
            {
                setAlpha(Mathf.Lerp(startAlpha, alphaTarget, Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration)));
                yield return null;
            }
            setAlpha(alphaTarget);
            // Clearing the handle is what makes isFading report false and makes the failsafe do
            // nothing.
            _fadingProcess = null;
        }

        private void drawQuad(Color col, float alpha)
        {
            col.a *= alpha;

            _fadeMaterial.SetPass(0);

            GL.PushMatrix();
            // LoadOrtho maps 0 to 1 onto the screen, so the four vertices below cover the whole
            // view.
            GL.LoadOrtho();

            GL.Begin(GL.QUADS);
            GL.Color(col);
            GL.Vertex3(0.0f, 0.0f, -1.0f);
            GL.Vertex3(0.0f, 1.0f, -1.0f);
            GL.Vertex3(1.0f, 1.0f, -1.0f);
            GL.Vertex3(1.0f, 0.0f, -1.0f);
            GL.End();

            GL.PopMatrix();
        }
    }
}
