using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared list logic for the money and reputation histories; subclasses add only extra fields.
/// </summary>
public abstract class MoneyRepEntriesController : GARRETRAMonoBehaviour
{
    [UnityEngine.SerializeField]
    GameObject _entryPrefab;

    [UnityEngine.SerializeField]
    RectTransform container;
    [UnityEngine.SerializeField]
    UnityEngine.UI.ScrollRect scrollRect;

    List<GameObject> _entries = new List<GameObject>();


    /// <summary>
    /// Called when this UIState is entered. Resets the scroll rect.
    /// </summary>
    public void onEnter()
    {
        // 0 is the bottom of a vertical ScrollRect, so the list opens at its last entries.
        scrollRect.verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Called when this UIState is left. Does nothing at the moment.
    /// </summary>
    public void onLeave()
    {
    }

    /// <summary>
    /// Fills this UIState's list with the elements of a given list
    /// </summary>
    /// <param name="entries">The list to use as a source for the new entries</param>
    public void fillList(List<MoneyRepEntry.Data> entries)
    {
        // A missing prefab returns before the old rows are cleared, so they stay visible.
        if (_entryPrefab == null)
        {
            Debug.LogWarning("EntryPrefab not set!");
            return;
        }

        // Old rows are destroyed before the empty check, so null or empty input leaves an empty
        // list.
        foreach (GameObject g in _entries)
            Destroy(g);

        _entries.Clear();

        if (entries==null || entries.Count <= 0) return;

        foreach (MoneyRepEntry.Data d in entries)
        {
            // Null entries get no row.
            if (d == null)
                continue;
            GameObject go = Instantiate(_entryPrefab);
            if (go == null)
            {
                Debug.LogError("Something went wrong when instantiating MoneyRepEntry!");
                continue;
            }

            go.transform.SetParent(container, false);

            MoneyRepEntry entry = go.GetComponent<MoneyRepEntry>();
            entry.fill(d);

            _entries.Add(go);
        }
    }
}
