/*
 * Provides the in-world quick menu, which lists the actions of interactibles near the player's
 * camera pivot, plus a PriorityComparer for ordering them. A background coroutine polls the search
 * radius every half second to show or hide a hint and to close the menu when nothing is near.
 * Toggling the menu gathers the interactibles, drops entries whose action text repeats, sorts by
 * priority and builds wrapping button entries; while driving it also eases the timescale down.
 * Clicking an entry runs the interaction, then rebuilds the list at frame end, keeping the
 * selection at the same index where possible.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Orders interactibles by ascending getPriority(), so a lower value sorts first; the untyped
/// overload lets ArrayList.Sort use it.
/// </summary>
public class PriorityComparer : IComparer, IComparer<Interactible>
{
    public int Compare(Interactible x, Interactible y)
    {
        return x.getPriority() - y.getPriority();
    }

    public int Compare(object o1, object o2)
    {
        return ((Interactible) o1).getPriority() - ((Interactible) o2).getPriority();
    }
}

public class QuickMenuController : GARRETRASingleton<QuickMenuController>, GARRETRAFriendSingleton<InputSetup>.Friend {

    /// <summary>
    /// Id under which this menu sets and later resets its timescale modifier.
    /// </summary>
    private const string QUICKMENU_TIMESCALE_ID = "QuickMenu";

    #region InspectorFields

    //Transform of content-container.
    [SerializeField] private RectTransform itemContainer;
    [SerializeField] private GameObject interactibleNotification;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] protected float activeVibrance = -40f;
    [SerializeField] private float activeTimeScale = 0.1f;
    [SerializeField] private Text navigationHint;

    #endregion

    /// <summary>
    /// Spawned entry objects in display order; index i holds the item whose setItemIndex was i.
    /// </summary>
    List<GameObject> _goEntries = new List<GameObject>();
    /// <summary>
    /// Maps each spawned item back to the interactible it triggers; rebuilt by fillList.
    /// </summary>
    Dictionary<QuickMenuItem, Interactible> _menuInteractibleMap = new Dictionary<QuickMenuItem, Interactible>();

    private bool _listVisible;

    //overridable search range
    private float _overriddenInteractibleRange;

    private Camera _currMainCamera;
    private IEnumerator _fadingRoutine;
    private IEnumerator _checkForInteractiblesCo;
    private QuickMenuItem _lastClickedItem;
    private IEnumerator _refreshListRoutine;


    protected override void onAwake()
    {
        base.onAwake();
        _checkForInteractiblesCo = checkForInteractibles();
        StartCoroutine(_checkForInteractiblesCo);
        interactibleNotification.SetActive(false);
    }

    private IEnumerator checkForInteractibles() {
        yield return WaitForSecondsRT(1);

        while (true) {
            var interactiblesCount = Interactible.getInteractiblesInRadius(Registry.player.getCameraPivotPosition(), Mathf.Max(Config.data.maxInteractionDistance, _overriddenInteractibleRange)).Count;
            // Nothing in range closes the open menu and resets the timescale through
            // setActive(false).
            if (interactiblesCount == 0) {
                setActive(false);
                _listVisible = false;
            }
            // The hint shows only when something is in range and the list is closed.
            interactibleNotification.SetActive(interactiblesCount > 0 && !_listVisible);
            yield return WaitForSecondsRT(0.5f);
        }
    }

    public bool isMenuShowing() {
        return _listVisible;
    }

    public void toggleVisibility() {
        IList<Interactible> interactiblesList = Interactible.getInteractiblesInRadius(Registry.player.getCameraPivotPosition(),
                Mathf.Max(Config.data.maxInteractionDistance, _overriddenInteractibleRange));
        // With nothing in range, the menu always ends up hidden, even if it was just toggled.
        if (interactiblesList.Count == 0) {
            _listVisible = false;
            setActive(_listVisible);
            return;
        }
        _listVisible = !_listVisible;
        setActive(_listVisible);
        if (_listVisible) {
            for (int i = 0; i < interactiblesList.Count; i++) {
                string action = interactiblesList[i].getActionString(Registry.player);
                // Removes later entries with the same action text and keeps the first; j--
                // rechecks the index that slid into place. For example, actions [Open, Sit, Open]
                // become [Open, Sit].
                for (int j = i + 1; j < interactiblesList.Count; j++) {
                    if (interactiblesList[j].getActionString(Registry.player) == action) {
                        interactiblesList.RemoveAt(j--);
                    }
                }
            }
            fillList(interactiblesList);

			// The list is non-empty here, so the first entry exists to receive controller focus.
			EventSystem.current.SetSelectedGameObject(_goEntries[0]);
			interactibleNotification.SetActive(false);
        }
    }

    private void setActive(bool activate) {

        itemContainer.gameObject.SetActive(activate);
        // Looks up the keyboard bindings of the Gear action's positive and negative poles, shown
        // as up and down in the navigation hint.
        string up = GARRETRAFriendSingleton<InputSetup>.instance<QuickMenuController>(this).getAssignedButton(
            GARRETRAFriendSingleton<InputSetup>.instance<QuickMenuController>(this).getKeyboardController(), InputSetup.getActionByName("Gear"),
            (int)Pole.Positive, Pole.Positive);
        string down = GARRETRAFriendSingleton<InputSetup>.instance<QuickMenuController>(this).getAssignedButton(
            GARRETRAFriendSingleton<InputSetup>.instance<QuickMenuController>(this).getKeyboardController(), InputSetup.getActionByName("Gear"),
            (int)Pole.Positive, Pole.Negative);
        navigationHint.text = Language.Get(BUSLocaKeys.ui_quickMenu_navigation__, up, down);

		// Opening while driving eases the timescale down; any other call stops the fade and resets
		// the modifier to 1.
		if (Registry.player.isDriving() && activate) {
			if (_fadingRoutine != null) {
				StopCoroutine(_fadingRoutine);
			}
			_fadingRoutine = fadeTimeScaleAndVibrance();
			StartCoroutine(_fadingRoutine);
		}
		else {
			if (_fadingRoutine != null) {
                StopCoroutine(_fadingRoutine);
            }
            _fadingRoutine = null;
			GARRETRATime.setTimescaleModifier(QUICKMENU_TIMESCALE_ID, 1f);
		}
	}

	private IEnumerator fadeTimeScaleAndVibrance() {
		float fadeDuration = 20f;
        float originTimeScale = 1f;
        float currentTimeScale = originTimeScale;
        // With the default activeTimeScale of 0.1, each of the 20 frames lowers the scale by (1 -
        // 0.1) / 20 = 0.045, reaching 0.1 on the last step.
        float timeScaleStep = (currentTimeScale - activeTimeScale)/fadeDuration;

        for (int i = 0; i < fadeDuration; i++) {
			currentTimeScale -= timeScaleStep;
            GARRETRATime.setTimescaleModifier(QUICKMENU_TIMESCALE_ID, currentTimeScale);
            yield return new WaitForEndOfFrame();
        }
        GARRETRATime.setTimescaleModifier(QUICKMENU_TIMESCALE_ID, activeTimeScale);
		yield return new WaitForEndOfFrame();
	}

    private void fillList(IList<Interactible> interactiblesList) {
        // ArrayList.Adapter wraps the list without copying, so Sort reorders interactiblesList in
        // place before entries are built.
        ArrayList.Adapter((IList)interactiblesList).Sort(new PriorityComparer());
        // Old entries are destroyed before new ones are made, so indices match the sorted list.
        foreach (GameObject goEntry in _goEntries)
        {
            Destroy(goEntry);
        }
        _goEntries.Clear();
        _menuInteractibleMap.Clear();

        if (itemPrefab == null)
        {
            Debug.Log("The item prefab is undefined!", gameObject);
        }

		int i = 0;
        
        foreach (var element in interactiblesList)
        {
			var entry = Instantiate(itemPrefab);
			string itemString = element.getActionString(Registry.player);

			var item = entry.GetComponent<QuickMenuItem>();
			item.fillText(itemString);
			item.setItemController(this);
			item.setItemIndex(i);
			
			_menuInteractibleMap.Add(item, element);
			_goEntries.Add(entry);

			entry.transform.SetParent(itemContainer, false);

			i++;
        }

        for (int index = 0; index < _goEntries.Count; index++) {
            var item = _goEntries[index].GetComponent<QuickMenuItem>();
            var navigation = item.getButton().Element.navigation;
            navigation.mode = Navigation.Mode.Explicit;
            if (index > 0) {
                navigation.selectOnUp = _goEntries[index - 1].GetComponent<QuickMenuItem>().getButton().Element;
            }
            if (index < _goEntries.Count - 1) {
                navigation.selectOnDown = _goEntries[index + 1].GetComponent<QuickMenuItem>().getButton().Element;
            }
            // The first entry's up and the last entry's down wrap around; with a single entry,
            // both point to itself.
            if (index == 0) {
                navigation.selectOnUp = _goEntries[_goEntries.Count - 1].GetComponent<QuickMenuItem>().getButton().Element;
            }
            if (index == _goEntries.Count - 1) {
                navigation.selectOnDown = _goEntries[0].GetComponent<QuickMenuItem>().getButton().Element;
            }

            // Navigation is a struct, so the edited copy must be assigned back to take effect.
            item.getButton().Element.navigation = navigation;
        }
    }

    public void notifyClicked(QuickMenuItem item)
    {
        // The item must come from the latest fillList, since only those items are in the map.
        _menuInteractibleMap[item].interact(Registry.player);
        _lastClickedItem = item;

        // Rebuild list after a short wait to let the system trigger interaction handlers
        if (_refreshListRoutine != null) {
            StopCoroutine(_refreshListRoutine);
            _refreshListRoutine = null;
        }
        _refreshListRoutine = refreshListCo(item);
        StartCoroutine(_refreshListRoutine);
    }

    public void setInteractiblesRangeOverride(float newRange)
    {
        _overriddenInteractibleRange = newRange;
    }

    public void refreshList()
    {
        if (_refreshListRoutine != null)
        {
            StopCoroutine(_refreshListRoutine);
        }
        // Reselects the slot of the last clicked item, or the last entry if none was clicked.
        _refreshListRoutine = refreshListCo(_lastClickedItem);
        StartCoroutine(_refreshListRoutine);
    }

    private IEnumerator refreshListCo(QuickMenuItem item)
    {
        yield return new WaitForEndOfFrame();

		// Outside a vehicle, the slow-down is lifted while the list stays open.
		if (!Registry.player.isDriving() && _listVisible)
		{
			GARRETRATime.setTimescaleModifier(QUICKMENU_TIMESCALE_ID, 1f);
		}

        IList<Interactible> interactiblesList = Interactible.getInteractiblesInRadius(Registry.player.getCameraPivotPosition(),
            Mathf.Max(Config.data.maxInteractionDistance, _overriddenInteractibleRange));
        for (int i = 0; i < interactiblesList.Count; i++) {
            string action = interactiblesList[i].getActionString(Registry.player);
            for (int j = i + 1; j < interactiblesList.Count; j++) {
                if (interactiblesList[j].getActionString(Registry.player) == action) {
                    interactiblesList.RemoveAt(j--);
                }
            }
        }
        fillList(interactiblesList);

		if (_goEntries.Count > 0) {
            // If the list shrank, for example item index 3 with only 2 entries, selection falls
            // back to the last entry.
            if (item == null || item.getItemIndex() > _goEntries.Count - 1) {
				EventSystem.current.SetSelectedGameObject(_goEntries[_goEntries.Count - 1]);
			} else {
				EventSystem.current.SetSelectedGameObject(_goEntries[item.getItemIndex()]);
			}
        }
    }

    public void Update() {
        if (GARRETRACamera.main != _currMainCamera) {
            _currMainCamera = GARRETRACamera.main;
        }

        // The toggle key is ignored while the notepad is open.
        if (InputSetup.GetButtonDown("Toggle QuickMenu") && !GARRETRASingleton<GameSessionManager>.inst.isInNotepad())
        {
            toggleVisibility();
        }
    }

    
}
