/*
 * One button entry of the quick menu. It shows an action label and, when clicked, reports itself
 * to its controller, which looks up and runs the matching interaction.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;


public class QuickMenuItem : GARRETRAMonoBehaviour {
	[SerializeField] private Text itemLabel;
	[SerializeField] private UIButton uiButton;

	private QuickMenuController _itemController;
    /// <summary>
    /// Position in the menu list, set by fillList; -1 until assigned.
    /// </summary>
    private int _itemIndex = -1;

    public UIButton getButton() {
        return uiButton;
    }

	public void setItemIndex(int index) {
		this._itemIndex = index;
	}

    public int getItemIndex()
    {
        return this._itemIndex;
    }

    internal void setItemController(QuickMenuController quickMenuController) {
        _itemController = quickMenuController;
    }

    public void fillText(string labelText) {
        itemLabel.text = labelText;
    }

    protected override void onAwake() {
        base.onAwake();
        uiButton.registerOnInput(handleItemClicked);
    }

    void handleItemClicked(byte value)
    {
        // Requires setItemController to have been called first, as fillList does right after
        // spawning.
        _itemController.notifyClicked(this);
    }

    protected override void onDestroy() {
        base.onDestroy();
        uiButton.unregisterOnInput(handleItemClicked);
    }

}
