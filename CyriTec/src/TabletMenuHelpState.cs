/*
 * Builds and shows the help pages of the tablet menu from a HelpStateData asset loaded from
 * Resources. On the first entry it creates, for each chapter, a top-bar toggle button and a
 * chapter view, maps each button to its chapter and hides every view; later entries reuse them.
 * Pressing a toggle shows its chapter and hides the previous one, and the last shown chapter is
 * kept across leaving and re-entering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CyriTec;
using System;

public class TabletMenuHelpState : BasicBusMenuState
{
	[Serializable]
	public class Chapter
	{
		/// <summary>
		/// Localization key shown on the chapter's top-bar button.
		/// </summary>
		public string titleLoca;
		/// <summary>
		/// vis and toggle are filled in at runtime by onEnter, not in the inspector; each method
		/// null-checks them.
		/// </summary>
		[HideInInspector]
		public HelpChapterVisualizer vis;
		[HideInInspector]
		public UIBusToggle toggle;
		public List<Section> sections = new List<Section>();

		public void init(TabletMenuHelpState state)
		{
			if (vis)
				vis.init(this, state.sectionPrefab, state.contentPrefab);
		}

		public void hide()
		{
			if (vis)
				vis.gameObject.SetActive(false);
			if (toggle)
				toggle.setSelected(false, true);
		}

		public void show()
		{
			if (vis)
				vis.gameObject.SetActive(true);
			if (toggle)
				toggle.setSelected(true, true);
		}
	}

	[Serializable]
	public class Section
	{
		public string titleLoca;
		public List<Content> content = new List<Content>();
	}

	[Serializable]
	public class Content
	{
		public string textLoca;
		public Sprite sprite;
		/// <summary>
		/// Default height used for a content sprite.
		/// </summary>
		public float spriteHeight = 250;
	}

	private HelpStateData _data;

	[SerializeField]
	private RectTransform topBar;

	[SerializeField, Tooltip("The top bar buttons to be instantiated per chapter.")]
	private GameObject topBarButtonPrefab;
	[SerializeField, Tooltip("The visual prefab that is instantiated per chapter")]
	private GameObject chapterPrefab;
	[SerializeField, Tooltip("The visual prefab that is instantiated per section.")]
	private GameObject sectionPrefab;
	[SerializeField, Tooltip("The visual prefab that displays either a text or an image.")]
	private GameObject contentPrefab;

	/// <summary>
	/// Keyed by the top-bar button GameObject, which is what onChapterPressed receives; null until
	/// the pages are built, which doubles as the already-built marker.
	/// </summary>
	private Dictionary<GameObject, Chapter> _topBarToggles;
	private ToggleGroup _toggleGroup;
	private Chapter _currChapter;

	/// <summary>
	/// Loads the asset on first access and caches it; a failed load or cast leaves _data null, so
	/// the next access tries again.
	/// </summary>
	private HelpStateData data
	{
		get
		{
			if (_data == null)
			{
				_data = Resources.Load("HelpStateData") as HelpStateData;
			}
			return _data;
		}
	}

    protected override void onEnter()
    {
		if (_topBarToggles == null)
		{
			if (topBarButtonPrefab == null ||
				chapterPrefab == null ||
				sectionPrefab == null ||
				contentPrefab == null)
			{
				Debug.LogError("On the TabletMenuHelpState, one of the prefabs is not set up!", gameObject);
				// Returning here leaves _topBarToggles null, so the next entry checks the prefabs
				// and tries the build again.
				return;
			}

			_topBarToggles = new Dictionary<GameObject, Chapter>();
			_toggleGroup = GetComponent<ToggleGroup>();

			for (int i = 0; i < data.chapters.Count; i++)
			{
				Chapter page = data.chapters[i];
				if (page == null)
				{
					// Null chapters are removed from the loaded list and i is stepped back so the
					// element moved into this slot is checked; for [A, null, B] the loop handles
					// A, removes the null at 1, then handles B at 1.
					data.chapters.RemoveAt(i);
					i--;
					continue;
				}
				GameObject go = Instantiate(topBarButtonPrefab);
				if (go == null)
				{
					Debug.LogError("Error instantiating top bar button!", gameObject);
					continue;
				}

				go.transform.SetParent(topBar, false);
				// Mapped before the chapter view exists, so a failed view instantiation below
				// still leaves a working button.
				_topBarToggles[go] = page;

				UIBusToggle toggle = go.GetComponent<UIBusToggle>();
				page.toggle = toggle;
				toggle.registerOnInput(onChapterPressed);
				toggle.setSelected(false, true);
				toggle.setToggleGroup(_toggleGroup);
				// Uses the first UILocalization found, inactive children included.
				toggle.GetComponentsInChildren<UILocalization>(true)[0].setKey(page.titleLoca);

				go = Instantiate(chapterPrefab);
				if (go == null)
				{
					Debug.LogError("Error instantiating chapter prefab!", gameObject);
					continue;
				}

				// Parented under this state with its layout kept, then initialised with the
				// section and content prefabs and hidden until selected.
				go.SetActive(false);
				RectTransform t = go.transform as RectTransform;
				t.SetParent(transform, false);

				page.vis = go.GetComponent<HelpChapterVisualizer>();
				page.init(this);
				page.hide();
			}
		}

		// Re-entry shows the remembered chapter; otherwise the first chapter, if there is any.
		if (_currChapter != null)
			showChapter(_currChapter);
		else if (data.chapters.Count > 0)
			showChapter(data.chapters.first());
    }

    protected override void onLeave()
    { }

	/// <summary>
	/// Deselect events are ignored; only the newly selected button picks a chapter.
	/// </summary>
	private void onChapterPressed(bool state, GameObject button)
	{
		if (!state)
			return;
		Chapter page;
		if (_topBarToggles.TryGetValue(button, out page))
		{
			showChapter(page);
		}
	}

	private void showChapter(Chapter page)
	{
		if (page == _currChapter)
			return;

		if (_currChapter != null)
			_currChapter.hide();

		// Assigned before show(), so any press callback raised by selecting the toggle finds this
		// chapter current and returns at once.
		_currChapter = page;
		_currChapter.show();
	}
}
