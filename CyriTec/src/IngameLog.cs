/*
 * Shows a short list of localized notification lines that appears with each new line and fades out
 * after a pause. addLine creates a pooled line, trims the list to the newest maxLinesCount
 * entries, makes the canvas group opaque and restarts fadingRoutineCo. enableVisuals and clear
 * hide the group and stop that fade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Protocoll for user notifications.
/// </summary>
public class IngameLog : GARRETRASingleton<IngameLog> {
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private RectTransform loglinesContainer;

    [SerializeField]
    private GameObject loglinePrefab;

    [SerializeField]
    private int maxLinesCount = 7;

    [SerializeField]
    private float fadeoutCooldown = 5f;

    [SerializeField]
    private float fadeoutFactor = 5f;

    private List<GameObject> _loglinesGO = new List<GameObject>();

    private IEnumerator _fadingRoutine;

    private bool _visualEnabled = true;

    public void enableVisuals(bool enable) {
        if(this._visualEnabled == enable) {
            return;
        }

        // Enabling again does not show the group. It stays at alpha 0 until the next addLine,
        // while lines keep being collected in the meantime.
        this._visualEnabled = enable;
        if(!this._visualEnabled) {
            this.canvasGroup.alpha = 0.0f;
            if(this._fadingRoutine != null) {
                StopCoroutine(this._fadingRoutine);
            }
        }
    }

    public void clear() {
        foreach (GameObject go in this._loglinesGO) {
            Destroy(go);
        }
        this._loglinesGO.Clear();

        this.canvasGroup.alpha = 0.0f;

        if (this._fadingRoutine != null) {
            StopCoroutine(this._fadingRoutine);
        }
    }

    protected override void onAwake() {
        base.onAwake();

        this.canvasGroup.alpha = 0.0f;
    }

    private void OnDriveSessionStart() {
        this.clear();
    }

    public void addLine(GARRETRALocaKey lineLoca) {
        // The demo version collects no lines at all.
        if(Config.data.isDemoVersion) {
            return;
        }

        GameObject loglineGO = ObjectPoolController.Instantiate(this.loglinePrefab);

        loglineGO.transform.SetParent(this.loglinesContainer, false);

        IngameLogLine logline = loglineGO.GetComponent<IngameLogLine>();

        logline.setText(lineLoca);

        this._loglinesGO.Add(loglineGO);

        //Make sure we only have the n latest
        while(this._loglinesGO.Count > this.maxLinesCount) {
            // The oldest line is removed first. With the default of 7, adding an eighth line drops
            // index 0.
            ObjectPoolController.Destroy(this._loglinesGO[0]);
            this._loglinesGO.RemoveAt(0);
        }

        // Hidden visuals still keep the line, but leave the group transparent and start no fade.
        if(this._visualEnabled == false) {
            return;
        }

        this.canvasGroup.alpha = 1.0f;

        if (this._fadingRoutine != null) {
            StopCoroutine(this._fadingRoutine);
        }

        this._fadingRoutine = this.fadingRoutineCo();

        StartCoroutine(this._fadingRoutine);
    }

    private IEnumerator fadingRoutineCo() {
        yield return WaitForSecondsRT(this.fadeoutCooldown);

        // Alpha falls by fadeoutFactor per unscaled second. With the default of 5 it goes from 1
        // to 0.1 in about 0.18 s, then snaps to 0.
        while(this.canvasGroup.alpha > 0.1f) {
            this.canvasGroup.alpha -= Time.unscaledDeltaTime * this.fadeoutFactor;

            yield return new WaitForEndOfFrame();
        }

        this.canvasGroup.alpha = 0;
    }
}
