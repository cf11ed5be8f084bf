/*
 * Displays one localized log line and sizes its layout element to the wrapped text, at 20 units
 * per line.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameLogLine : GARRETRAMonoBehaviour {
    
    [SerializeField]
    private Text logText;

    private LayoutElement _layoutElem;

    protected override void onAwake() {
        this._layoutElem = this.GetComponent<LayoutElement>();
    }

    public void setText(GARRETRALocaKey logLoca) {
        this.logText.text = Language.Get(logLoca);

        // Forcing a canvas update lets cachedTextGenerator report the line count of the new text.
        // For example, 3 lines give a height of 60.
        Canvas.ForceUpdateCanvases();

        this._layoutElem.preferredHeight = this.logText.cachedTextGenerator.lineCount * 20f;
    }
}
