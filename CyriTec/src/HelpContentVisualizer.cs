/*
 * Shows one help content item as either localized text or a sprite, using the first localization
 * and the first image found among its children, and hides the other. It also acts as a layout
 * element so a parent layout can size it. When text is shown, height queries go to the Text
 * component; otherwise it reports the sprite height given at init. All widths and flexible sizes
 * are zero.
 */
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Takes a help section content structure and creates a representation in the UI.
/// </summary>
public class HelpContentVisualizer : GARRETRAMonoBehaviour, ILayoutElement
{
    UILocalization _textLocalization;
    Image _image;
    float _spriteHeight;
    ILayoutElement _layoutElement;

    /// <summary>
    /// Text takes priority: if both a loca key and a sprite are set, only the text is shown. If
    /// neither is set, both children stay active, _layoutElement stays null and the reported height
    /// is 0.
    /// </summary>
    public void init(TabletMenuHelpState.Content content)
    {
        UILocalization[] locaObjs = GetComponentsInChildren<UILocalization>(true);
        _textLocalization = locaObjs[0];

        Image[] images = GetComponentsInChildren<Image>(true);
        _image = images[0];

        // Choose which object to enable.
        if (string.IsNullOrEmpty(content.textLoca) == false)
        {
            _textLocalization.setKey(content.textLoca);
            _layoutElement = _textLocalization.GetComponent<Text>();
            _image.gameObject.SetActive(false);
        }
        // If we dont have a text, we should have a sprite set.
        else if (content.sprite != null)
        {
            _image.sprite = content.sprite;
            _spriteHeight = content.spriteHeight;
            _image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _spriteHeight);
            _textLocalization.gameObject.SetActive(false);
        }
        // No set content?
        else
        {
            Debug.LogWarning("Help content has nor a loca key, neither a sprite set.", gameObject);
        }
    }

    #region ILayoutElement interface
    public void CalculateLayoutInputVertical()
    {
        if (_layoutElement != null) _layoutElement.CalculateLayoutInputVertical();
    }

    public float minHeight
    {
        get
        {
            if (_layoutElement != null) return _layoutElement.preferredHeight;
            return _spriteHeight;
        }
    }

    public void CalculateLayoutInputHorizontal()
    {
    }

    public float preferredHeight { get { return minHeight; } }
    public float minWidth { get { return 0; } }
    public float preferredWidth { get { return 0; } }
    public float flexibleHeight { get { return 0; } }
    public float flexibleWidth { get { return 0; } }
    public int layoutPriority { get { return 0; } }
    #endregion
}
