/*
 * Fills a scroll view with one section prefab per help chapter section and shows the chapter
 * title. init removes null sections from the chapter's list and passes each remaining section,
 * with the content prefab, to its section visualizer. It then requests a layout rebuild. onEnable
 * rebuilds again and scrolls back to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

[RequireComponent(typeof(ScrollRect))]
public class HelpChapterVisualizer : GARRETRAMonoBehaviour
{
	#region variables

	
	[Tooltip("The title is displayed here.")]
	[SerializeField]
	private UILocalization chapterTitle;
	
	
	private ScrollRect _scrollRect;
	private RectTransform _sectionsParent;
	#endregion
	

	#region events
	public void init(TabletMenuHelpState.Chapter chapter, GameObject sectionPrefab, GameObject contentPrefab)
	{
		// With no section list, nothing is built and _scrollRect stays unset.
		if (chapter.sections == null)
		{
			return;
		}
		_scrollRect = GetComponent<ScrollRect>();
		_sectionsParent = _scrollRect.content;
        
        if(chapterTitle)
            chapterTitle.setKey(chapter.titleLoca);
        
        for (int i = 0; i < chapter.sections.Count; i++)
		{
            TabletMenuHelpState.Section section = chapter.sections[i];
            if (section == null)
            {
                // Removing the null section changes the chapter's own list; i-- makes the loop
                // visit the item that moved into this index.
                chapter.sections.RemoveAt(i);
                i--;
                continue;
            }

			GameObject sectionGao = Instantiate(sectionPrefab);
			sectionGao.transform.SetParent(_sectionsParent, false);
			HelpSectionVisualizer sVisualizer = sectionGao.GetComponent<HelpSectionVisualizer>();
			if (sVisualizer)
				sVisualizer.init(section, contentPrefab);
		}
		
		LayoutRebuilder.MarkLayoutForRebuild(_sectionsParent);
	}

	protected override void onEnable()
	{
		if(!_scrollRect)
			_scrollRect = GetComponent<ScrollRect>();
		LayoutRebuilder.MarkLayoutForRebuild(_sectionsParent);
		// A value of 1 is the top of the vertical scroll range.
		_scrollRect.verticalNormalizedPosition = 1f;
	}
	#endregion
}
