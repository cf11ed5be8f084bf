/*
 * Builds one collapsible help section: a title set from a localization key and a list of content
 * items. Each item is instantiated from a prefab under the content layout group and initialized
 * with its data. Pressing the first button found among the children toggles the content group on
 * and off, and each toggle marks the section's layout for rebuild. As a layout element, the
 * section's height is the content group's height plus its spacing, plus the title height when the
 * title is shown; widths and flexible sizes are zero. The toggle callback is unregistered on
 * destroy.
 */
using CyriTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Takes a help section structure and visualizes it in the UI.
/// </summary>
public class HelpSectionVisualizer : GARRETRAMonoBehaviour, ILayoutElement
{
    [Tooltip("All content elements are added as children of this transform.")]
    [SerializeField] VerticalLayoutGroup contentParent;

    [Tooltip("The section title is displayed here.")]
    [SerializeField] UILocalization sectionTitle;
    Text _titleText; // The text component.

    UIButton _toggle;
    List<ILayoutElement> _content = new List<ILayoutElement>();
    float _minHeight;

    /// <summary>
    /// Initialize the section and create all needed GameObjects.
    /// </summary>
    /// <param name="section"></param>
    /// <param name="contentPrefab"></param>
    public void init(TabletMenuHelpState.Section section, GameObject contentPrefab)
    {
        if (section == null) return;
        if (contentParent == null) Debug.LogWarning("No content parent was set on help section prefab!", gameObject);

        _toggle = GetComponentsInChildren<UIButton>(true)[0];
        if (_toggle == null) Debug.LogWarning("Help section prefab has no UIBusToggle!", gameObject);
        else _toggle.registerOnInput(titlePressed);

        if (sectionTitle)
        {
            _titleText = sectionTitle.GetComponent<Text>();
            if (string.IsNullOrEmpty(section.titleLoca))
            {
                // An empty title key disables both the Text and its localization component, which
                // also drops the title from the height sums below.
                _titleText.enabled = sectionTitle.enabled = false;
            }
            else
            {
                sectionTitle.setKey(section.titleLoca);
            }
        }

        // Create contents.
        _content.Clear();
        for (int i = 0; i < section.content.Count; i++)
        {
            TabletMenuHelpState.Content data = section.content[i];
            if (data == null)
            {
                // Null entries are removed from the section data itself, and i is stepped back so
                // the element shifted into this slot is not skipped; e.g. with [a, null, b], b
                // moves to index 1 and is checked next.
                section.content.RemoveAt(i);
                i--;
                continue;
            }
            GameObject contentGo = Instantiate(contentPrefab);
            contentGo.transform.SetParent(contentParent.transform, false);
            HelpContentVisualizer contentVis = contentGo.GetComponent<HelpContentVisualizer>();
            contentVis.init(data);
            _content.Add(contentVis);
        }

        // Make sure all height/widths are correct.
        expand(true);
    }

    void titlePressed(byte data)
    {
        // Uses the content group's active state as the expanded flag, so each press flips it.
        expand(!contentParent.gameObject.activeSelf);
    }

    /// <summary>
    /// Shows or hides the content part.
    /// </summary>
    /// <param name="expaned"></param>
    public void expand(bool expaned)
    {
        contentParent.gameObject.SetActive(expaned);
        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }

    protected override void onDestroy()
    {
        if (_toggle)
        {
            _toggle.unregisterOnInput(titlePressed);
        }
    }

    #region ILayoutElement interface
    public void CalculateLayoutInputHorizontal()
    {
    }

    public void CalculateLayoutInputVertical()
    {
        contentParent.CalculateLayoutInputVertical();
        if(_titleText != null && _titleText.enabled)
            _titleText.CalculateLayoutInputVertical();
    }

    public float flexibleHeight { get { return 0; } }
    public float flexibleWidth { get { return 0; } }
    public int layoutPriority { get { return 0; } }
    public float minHeight
    {
        get
        {
            CalculateLayoutInputVertical();
            // Layout is recomputed first so the group's values are current; e.g. a group min
            // height of 200, spacing of 10 and an enabled title of 30 give 240.
            return (contentParent.minHeight + contentParent.spacing) + (_titleText != null && _titleText.enabled ? _titleText.minHeight : 0);
        }
    }

    public float minWidth { get { return 0; } }
    public float preferredHeight
    {
        get
        {
            CalculateLayoutInputVertical();
            return (contentParent.preferredHeight + contentParent.spacing) + (_titleText != null && _titleText.enabled ? _titleText.preferredHeight : 0);
        }
    }

    public float preferredWidth { get { return 0; } }
    #endregion
}
