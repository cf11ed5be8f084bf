/*
 * Shows colors, decals or decal slots as a horizontally scrolled grid of selectable customization
 * items. The grid is built by cloning a template firstItem under its parent, next to a separate
 * noneItem. Each initialize method destroys the previous clones, fills firstItem with entry 0 and
 * a clone for each later entry, assigns ids and lock states, then resets and recomputes the
 * scroll. Item clicks pass through onItemPressed to callbacks registered with
 * registerOnItemClicked. CustomizationUIItem is the toggle for one entry: it keeps a lock flag,
 * and while locked it drops value changes without calling its click callbacks or the base toggle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HeavyDutyInspector;

public class CustomizationUIContainer : GARRETRAMonoBehaviour
{
    /// <summary>
    /// noneItem always has the empty id, and selectItem with an empty id selects it. firstItem is
    /// the template that every clone is copied from.
    /// </summary>
    [SerializeField] private CustomizationUIItem noneItem;
    [SerializeField] private CustomizationUIItem firstItem;

    [SerializeField] private CyriTec.UIButton btnLeft;
    [SerializeField] private CyriTec.UIButton btnRight;

    /// <summary>
    /// scrollItemsPerClick is the number of cells one arrow press moves. visibleColums is
    /// subtracted from the column count when updateScroll computes the scroll limit.
    /// </summary>
    [SerializeField, HideConditional("scrollLayoutGroup")] private int scrollItemsPerClick = 2;
    [SerializeField, HideConditional("scrollLayoutGroup")] private int visibleColums = 4;

    [SerializeField] private RectTransform scrollContent;
    [SerializeField] private GridLayoutGroup scrollLayoutGroup;


    Action<CustomizationUIItem, bool> _onItemPressed;
    DecalsSorter _decalsSorter = new DecalsSorter();

    /// <summary>
    /// Holds only the clones; firstItem and noneItem are handled separately by every lookup and
    /// cleanup.
    /// </summary>
    List<CustomizationUIItem> _itemClones = new List<CustomizationUIItem>();
    /// <summary>
    /// Anchored position of scrollContent; x stays between the computed minimum and 0.
    /// </summary>
    Vector2 _scrollPos = Vector.Zero2;


    public Transform getFirstItem()
    {
        return firstItem.transform;
    }

    public void registerOnItemClicked(Action<CustomizationUIItem, bool> cb)
    {
        _onItemPressed += cb;
    }

    public void unregisterOnItemClicked(Action<CustomizationUIItem, bool> cb)
    {
        _onItemPressed -= cb;
    }

    /// <summary>
    /// An empty id selects noneItem. Any other id is checked against firstItem and then each clone;
    /// if nothing matches, nothing is selected.
    /// </summary>
    public void selectItem(string id)
    {
        if (id != string.Empty)
        {
            if (id == firstItem.id)
            {
                firstItem.setSelected(true, true);
            }
            else
            {
                foreach (var item in _itemClones)
                {
                    if (item.id == id)
                    {
                        item.setSelected(true, true);
                        break;
                    }
                }
            }
        }
        else
        {
            noneItem.setSelected(true, true);
        }
    }

    /// <summary>
    /// Never returns noneItem. An empty id matches firstItem only while its id is still the empty
    /// value set in onAwake.
    /// </summary>
    public CustomizationUIItem getItem(string id)
    {
        if (id == firstItem.id)
        {
            return firstItem;
        }

        foreach (var item in _itemClones)
        {
            if (item.id == id)
            {
                return item;
            }
        }

        Debug.Log("Customization item could not ne found", gameObject);

        return null;
    }

    public void setInteractable(bool interactable)
    {

        if(noneItem) noneItem.setInteractable(interactable);
        if(firstItem) firstItem.setInteractable(interactable);

        foreach (var item in _itemClones)
            if(item) item.setInteractable(interactable);
    }

    /// <summary>
    /// Both fixed items start with the empty id until an initialize method gives firstItem the id
    /// of entry 0.
    /// </summary>
    protected override void onAwake()
    {

        if(btnLeft) btnLeft.registerOnInput(btnLeftPressed);
        if(btnRight) btnRight.registerOnInput(btnRightPressed);

        if(noneItem)
        {
            noneItem.registerOnClick(onItemPressed);
            noneItem.id = string.Empty;
        }

        if(firstItem)
        {
            firstItem.registerOnClick(onItemPressed);
            firstItem.id = string.Empty;
        }

    }

    /// <summary>
    /// Coroutines only run on active objects, so the initialize methods skip updateScroll while
    /// disabled and the scroll is recomputed here instead.
    /// </summary>
    protected override void onEnable()
    {
        base.onEnable();
        StartCoroutine(updateScroll());
    }

    /// <summary>
    /// Only the fixed items are unregistered here; each clone is unregistered when the next
    /// initialize call destroys it.
    /// </summary>
    protected override void onDestroy()
    {

        if(btnLeft) btnLeft.unregisterOnInput(btnLeftPressed);
        if(btnRight) btnRight.unregisterOnInput(btnRightPressed);

        if (noneItem) noneItem.unregisterOnClick(onItemPressed);
        if (firstItem) firstItem.unregisterOnClick(onItemPressed);
    }

    /// <summary>
    /// Values and keys come from the same dictionary, so colors[i] and ids[i] describe the same
    /// entry. With unlocked -1 nothing is locked. With unlocked 3, positions 0 to 2 stay open and 3
    /// onward are locked; firstItem is locked only when unlocked is 0.
    /// </summary>
    public void initializeColorsContainer(Dictionary<string, Color> items, Action<Color, CustomizationUIItem> apply, int unlocked = -1)
    {

        foreach (var item in _itemClones)
        {
            if(item)
            {
                item.unregisterOnClick(onItemPressed);
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }

        _itemClones.Clear();

        if(firstItem== null)
        {
            Debug.LogError("First item was not found, cannot initialize CustomizationUIContainer!", gameObject);
            return;
        }

        // noneItem starts selected and firstItem deselected, both without firing callbacks.
        if(noneItem) noneItem.setStateWithoutCallbacks(true);

        firstItem.gameObject.SetActive(items.Count > 0);

        if (items != null && items.Count > 0)
        {
            var colors = new List<Color>(items.Values);
            var ids = new List<string>(items.Keys);

            var parent = firstItem.transform.parent;

            apply(colors[0], firstItem);
            firstItem.id = ids[0];
            firstItem.lockItem(unlocked == 0);
            firstItem.setStateWithoutCallbacks(false);

            for (int i = 1; i < items.Count; i++)
            {
                // Each clone copies firstItem and is then overwritten by apply and a new id. It
                // still needs its own click registration, which the next initialize call removes.
                var clone = UnityEngine.Object.Instantiate(firstItem);

                if (clone)
                {

                    clone.gameObject.transform.SetParent(parent, false);
                    _itemClones.Add(clone);

                    apply(colors[i], clone);
                    clone.id = ids[i];

                    clone.lockItem(unlocked >= 0 && i >= unlocked);
                    clone.registerOnClick(onItemPressed);
                }
                else
                {
                    Debug.LogError("Error cloning CustomizationUIItem!", gameObject);
                }

            }
        }

        _scrollPos = Vector.Zero2;

        if (isActiveAndEnabled) StartCoroutine(updateScroll());
    }

    /// <summary>
    /// Decals are sorted by unlockIndex before display, and locking compares each decal's
    /// unlockIndex rather than its position. With unlocked 2, indices 0 to 2 are open and 3 is
    /// locked; -1 locks none.
    /// </summary>
    public void initializeDecalsContainer(Dictionary<string, ConfigData.DecalInfo> items, Action<Texture, CustomizationUIItem> apply, int unlocked = -1)
    {

        foreach (var item in _itemClones)
        {
            if(item)
            {
                item.unregisterOnClick(onItemPressed);
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }

        _itemClones.Clear();

        if(firstItem== null)
        {
            Debug.LogError("First item was not found, cannot initialize CustomizationUIContainer!", gameObject);
            return;
        }

        if(noneItem) noneItem.setStateWithoutCallbacks(true);

        // A null dictionary returns here, before firstItem's visibility changes and before the
        // scroll is reset.
        if (items == null) return; 

        firstItem.gameObject.SetActive(items.Count > 0);

        if (items.Count > 0)
        {
            var data = new List<ConfigData.DecalInfo>(items.Values).ToArray();
            var ids = new List<string>(items.Keys).ToArray();

            // This Array.Sort overload reorders ids in step with data, so ids[i] still names
            // data[i] after sorting.
            Array.Sort(data, ids, _decalsSorter);

            var parent = firstItem.transform.parent;

            apply(data[0].texture, firstItem);
            firstItem.id = ids[0];
            firstItem.lockItem(unlocked >= 0 && data[0].unlockIndex > unlocked);
            firstItem.setStateWithoutCallbacks(false);

            for (int i = 1; i < items.Count; i++)
            {
                var clone = UnityEngine.Object.Instantiate(firstItem);

                if (clone)
                {

                    clone.gameObject.transform.SetParent(parent, false);
                    _itemClones.Add(clone);

                    apply(data[i].texture, clone);
                    clone.id = ids[i];

                    clone.lockItem(unlocked >= 0 && data[i].unlockIndex > unlocked);
                    clone.registerOnClick(onItemPressed);
                }
                else
                {
                    Debug.LogError("Error cloning CustomizationUIItem!", gameObject);
                }

            }
        }

        _scrollPos = Vector.Zero2;

        if (isActiveAndEnabled) StartCoroutine(updateScroll());
    }

    /// <summary>
    /// Slot items get their list index as id ("0", "1", and so on), and lock by position as colors
    /// do: with unlocked 2, slots 2 onward are locked.
    /// </summary>
    public void initializeSlotsContainer(List<BusCustomization.DecalData> items, Action<BusCustomization.DecalData, CustomizationUIItem> apply, int unlocked = -1)
    {

        foreach (var item in _itemClones)
        {
            if (item)
            {
                item.unregisterOnClick(onItemPressed);
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }

        _itemClones.Clear();

        if (firstItem == null)
        {
            Debug.LogError("First item was not found, cannot initialize CustomizationUIContainer!", gameObject);
            return;
        }

        if (noneItem) noneItem.setStateWithoutCallbacks(true);

        firstItem.gameObject.SetActive(items.Count > 0);

        if (items != null && items.Count > 0)
        {
            var parent = firstItem.transform.parent;

            apply(items[0], firstItem);
            firstItem.lockItem(unlocked == 0);
            firstItem.setStateWithoutCallbacks(false);

            firstItem.id = "0";

            for (int i = 1; i < items.Count; i++)
            {
                var clone = UnityEngine.Object.Instantiate(firstItem);

                if (clone)
                {

                    clone.gameObject.transform.SetParent(parent, false);
                    _itemClones.Add(clone);

                    apply(items[i], clone);
                    clone.id = i.ToString();

                    clone.lockItem(unlocked >= 0 && i >= unlocked);
                    clone.registerOnClick(onItemPressed);
                }
                else
                {
                    Debug.LogError("Error cloning CustomizationUIItem!", gameObject);
                }

            }
        }

        _scrollPos = Vector.Zero2;

        if (isActiveAndEnabled) StartCoroutine(updateScroll());
    }

    /// <summary>
    /// A positive delta moves the content right toward 0; the right button passes a negative delta.
    /// </summary>
    void btnLeftPressed(byte data)
    {
        StartCoroutine(updateScroll(scrollItemsPerClick));
    }

    void btnRightPressed(byte data)
    {
        StartCoroutine(updateScroll(-scrollItemsPerClick));
    }

    IEnumerator updateScroll(int delta = 0)
    {
        if (scrollContent == null || scrollLayoutGroup == null) yield break;

        // Marking the layout and waiting one frame lets the grid take in newly added or destroyed
        // children before the cell size is read.
        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        yield return null;

        var cellSize = scrollLayoutGroup.cellSize;
        float itemSize = cellSize.x + scrollLayoutGroup.spacing.x;
        _scrollPos.x += delta * itemSize;

        // Divides two plus the clone count by constraintCount, rounds up and subtracts
        // visibleColums. With 10 clones, constraintCount 2, visibleColums 4 and cells of 100 plus
        // spacing 10, this gives 6 - 4 = 2 and minScroll -220. A negative result is raised to 0 by
        // the Min, so the grid does not scroll.
        int maxScrollRightItemCount = Mathf.CeilToInt((2f + _itemClones.Count) / scrollLayoutGroup.constraintCount) - visibleColums;
        float minScroll = Mathf.Min(0f, -itemSize * maxScrollRightItemCount);         

        _scrollPos.x = Mathf.Clamp(_scrollPos.x, minScroll, 0f);

        scrollContent.anchoredPosition = _scrollPos;

        // The left button works only when scrolled away from 0, the right one only while not at
        // minScroll.
        btnLeft.setInteractable(_scrollPos.x < 0);
        btnRight.setInteractable(_scrollPos.x > minScroll);

    }

    /// <summary>
    /// Forwards a click from any registered item to every container listener, if there is one.
    /// </summary>
    void onItemPressed(CustomizationUIItem elm, bool state)
    {
        if(_onItemPressed != null) _onItemPressed(elm, state);
    }



    /// <summary>
    /// Orders decals by ascending unlockIndex for the Array.Sort in initializeDecalsContainer.
    /// </summary>
    public class DecalsSorter : IComparer<ConfigData.DecalInfo>
    {
        int IComparer<ConfigData.DecalInfo>.Compare(ConfigData.DecalInfo x, ConfigData.DecalInfo y)
        {
            return x.unlockIndex.CompareTo(y.unlockIndex);
        }
    }

}



public class CustomizationUIItem : CyriTec.UIBusToggle
{

    public enum ItemType
    {
        Slot,
        Decal,
        Color
    }

    [SerializeField] protected Image colorableImage;
    [SerializeField] protected RawImage texturableImage;
    [SerializeField] GameObject lockVisual;

    /// <summary>
    /// Set by lockItem; onStart reloads it from lockVisual's active state when a lock visual
    /// exists.
    /// </summary>
    bool _locked = false;
    CyriTec.UIToggle _toggle;
    Action<CustomizationUIItem, bool> _callbacks;


    [SerializeField] ItemType itemType;

    [HideInInspector] public string id;

    public bool isLocked()
    {
        return _locked;
    }

    /// <summary>
    /// Locking also shows the lock visual and makes the toggle non-interactable, and unlocking
    /// reverses both.
    /// </summary>
    public void lockItem(bool locked)
    {
        _locked = locked;

        if (lockVisual) lockVisual.SetActive(locked);

        setInteractable(!locked);
    }

    public void selectItem(bool state = true)
    {
        setSelected(state, true);
    }

    /// <summary>
    /// Tints the Image when present and otherwise falls back to the RawImage.
    /// </summary>
    public void setColor(Color color)
    {
        if (colorableImage)
        {
            colorableImage.color = color;
        }
        else if (texturableImage)
        {
            texturableImage.color = color;
        }
    }

    public void setTexture(Texture texture)
    {
        if (texturableImage) texturableImage.texture = texture;
    }

    public ItemType type
    {
        get { return itemType; }
    }

    public void registerOnClick(Action<CustomizationUIItem, bool> cb)
    {
        _callbacks += cb;
    }

    public void unregisterOnClick(Action<CustomizationUIItem, bool> cb)
    {
        _callbacks -= cb;
    }

    protected override void onStart()
    {
        if(lockVisual)
        {
            _locked = lockVisual.activeSelf;
        }
    }

    /// <summary>
    /// While locked, value changes reach neither the click callbacks nor the base toggle. When
    /// unlocked, callbacks fire only if UIToggle.shouldNotifyListeners allows it, but the base
    /// handler always runs.
    /// </summary>
    protected override void onValueChanged(bool state)
    {
        if(!_locked)
        {
            if(_callbacks != null && CyriTec.UIToggle.shouldNotifyListeners()) _callbacks(this, state);

            base.onValueChanged(state);
        }
    }
}
