/*
 * Base card in the company carousel. A click on its button reports the card to the controller.
 * setSelected swaps the button colors and animates the card's scale between 1 and minScale. The
 * controller assigns the item index and its own reference after instantiating the card.
 */
using UnityEngine;
using System.Collections;
using CyriTec;
using UnityEngine.UI;

public class CompanyEntry : GARRETRAMonoBehaviour {

    [SerializeField]
    private UIButton cardButton;

    protected CompanyEntriesController entriesController;
    protected int itemIndex;

    private RectTransform _rectTrans;
    private Coroutine scalingRoutine;
    /// <summary>
    /// The button's colors are captured on awake and restored when the card is deselected.
    /// </summary>
    private ColorBlock _normalColorBlock;

    [Header("General settings")]
    public float minScale = 0.8f;
    public float scaleSpeed = 5f;

    [SerializeField]
    [Header("Active colors")]
    private ColorBlock _activeColorBlock = ColorBlock.defaultColorBlock;

    protected bool selected = true;

    protected override void onAwake() {
        this.cardButton.registerOnInput(cardButtonClicked);
        this._normalColorBlock = this.cardButton.Element.colors;
        this._rectTrans = this.transform as RectTransform;
    }

    /// <summary>
    /// Any running scale coroutine is stopped first, so two animations never fight over the scale.
    /// </summary>
    public virtual void setSelected(bool selected) {
        if(this.scalingRoutine != null) {
           this.StopCoroutine(this.scalingRoutine);
        }
        if(selected) {
            this.cardButton.Element.colors = this._activeColorBlock;
        }
        else {
            this.cardButton.Element.colors = this._normalColorBlock;
        }
        this.scalingRoutine = this.StartCoroutine(scaleItem(selected));

        this.selected = selected;
    }

    public void setEntriesController(CompanyEntriesController entriesController) {
        this.entriesController = entriesController;
    }

    /// <summary>
    /// The button's input value is not used; the click is forwarded to the controller, which
    /// handles the selection.
    /// </summary>
    protected virtual void cardButtonClicked(byte value) {
        this.entriesController.notifyClicked(this);
    }

    protected override void onDestroy() {
        this.cardButton.unregisterOnInput(cardButtonClicked);
    }

    public void setItemIndex(int itemIndex) {
        this.itemIndex = itemIndex;
    }

    public int getItemIndex() {
        return this.itemIndex;
    }

    /// <summary>
    /// Steps the scale by scaleSpeed times frame time until it is within one step of the goal, then
    /// snaps. From 1 to 0.8 with speed 5 and 0.016 s frames, the scale goes 1, 0.92, 0.84, then
    /// snaps to 0.8.
    /// </summary>
    private IEnumerator scaleItem(bool selected) {
        float scale = this._rectTrans.localScale.x;
        float goalScale = selected ? 1f : this.minScale;
        while (Mathf.Abs(goalScale - scale) >= this.scaleSpeed * Time.deltaTime) {
            if (scale > goalScale) {
                scale -= this.scaleSpeed * Time.deltaTime;
            } else {
                scale += this.scaleSpeed * Time.deltaTime;
            }
            this._rectTrans.localScale = Vector.One * scale;
            yield return new WaitForEndOfFrame();
        }
        this._rectTrans.localScale = Vector.One * goalScale;
    }

    protected Color getSelectedColor() {
        return this._activeColorBlock.normalColor;
    }

    protected Color getUnSelectedColor() {
        return this._normalColorBlock.normalColor;
    }
}
