/*
 * Loads the city scenes listed in Config.data.buildSceneNames additively, in two stages: the first
 * ten entries, then the rest. The first instance to awake becomes the static singleton and at once
 * starts loading only the first stage, while any later instance destroys itself. A later
 * loadCity() call with the default argument loads the remaining entries from index ten on. Each
 * stage runs as a coroutine that starts all of its async operations, polls them once per frame
 * until every one is done, and then sets the matching local and Registry flags. getProgress reads
 * the operation list of the stage in progress.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class loads all the scenes that contain stuff from GARRETRA
/// plus it also loads all other geometry/objects etc. that it
/// should load.
/// All loading will be done in additive mode!
/// </summary>
public class CityLoader : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<GARRETRALodSystemBase>.Friend
{
    /// <summary>
    /// Size of the first stage. Once the first part has loaded, a full load starts at this index,
    /// so the first ten scenes are not loaded twice.
    /// </summary>
    private const int firstPartCount = 10;

    private static CityLoader _instance;

    private List<AsyncOperation> _loadingOperations = new List<AsyncOperation>();

    private bool _loadedWholeCity;
    private bool _loadedFirstPart;

    protected override void onAwake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            // Removes a duplicate before it can start a second load, so only the registered
            // instance drives scene loading.
            DestroyImmediate(gameObject);
            return;
        }
        // Only the first stage loads on awake. The rest of the city loads only when loadCity is
        // called again without the argument.
        loadCity(true);
    }

    protected override void onDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Returns 0 when there is no instance or no operation yet, 1 once the whole city is loaded,
    /// and otherwise the mean progress of the non-null operations. For example, two operations at
    /// 0.5 and 1.0 give 0.75.
    /// </summary>
    public static float getProgress()
    {
        if (_instance == null)
        {
            return 0.0f;
        }

        if (_instance._loadedWholeCity)
        {
            return 1.0f;
        }

        if (_instance._loadingOperations == null || _instance._loadingOperations.Count == 0)
        {
            return 0.0f;
        }

        float totalProgress = 0.0f;
        int i = 0;

        foreach (AsyncOperation async in _instance._loadingOperations)
        {
            if (async == null)
                continue;

            totalProgress += async.progress;
            ++i;
        }

        if (i <= 0)
            return 0.0f;

        return totalProgress / i;
    }

    public void loadCity(bool firstPartOnly = false)
    {
        StartCoroutine(loadCityCo(firstPartOnly));
    }

    private System.Collections.IEnumerator loadCityCo(bool firtPartOnly)
    {
        // A first-part request after the first part is done, or any request after the whole city
        // is done, returns without loading anything.
        if (firtPartOnly && _loadedFirstPart)
            yield break;

        if (_loadedWholeCity)
            yield break;

        // The list is cleared, so getProgress averages only the operations of the stage about to
        // start.
        _loadingOperations.Clear();

        yield return null;
        yield return null;

        if (Config.data.buildSceneNames == null || Config.data.buildSceneNames.Count == 0)
        {
            Debug.LogError("No city scenes defined!");
            yield break;
        }

        Debug.Log("Starting City Loading.");

        // The flags below are set only after the nested coroutine has seen every operation of this
        // stage report isDone.
        yield return StartCoroutine(loadCityAlmostSync(firtPartOnly));

        _loadedFirstPart = true;
        Registry.loadedFirstPartOfCity = true;

        if (!firtPartOnly)
        {
            _loadedWholeCity = true;
            Registry.loadedWholeCity = true;
            Debug.Log("All city parts loaded!");
        }
        else
        {
            Debug.Log("First part of city loading complete!");
        }
    }

    private System.Collections.IEnumerator loadCityAlmostSync(bool firstPartOnly)
    {
        // Example with 25 scene names: the first stage loads indices 0 to 9. A later full load
        // covers 10 to 24. A full load before any first stage covers 0 to 24.
        int startIndex = (!_loadedFirstPart) ? 0 : firstPartCount;
        int endIndex = (!firstPartOnly) ? Config.data.buildSceneNames.Count - 1 : 9;

        startIndex = Mathf.Max(startIndex, 0);
        // The clamp handles short lists. With 4 names, a first-part load ends at index 3 instead
        // of 9.
        endIndex = Mathf.Clamp(endIndex, 0, Config.data.buildSceneNames.Count - 1);

        bool roadNetworkLoaded = false;

        for (int i = startIndex; i <= endIndex; ++i)
        {
            string scene = Config.data.buildSceneNames[i];
            if (scene == null)
                continue;

            Debug.Log("Loading city part " + scene);
            // Each scene is added to the ones already open, not swapped for them.
            AsyncOperation operation = Application.LoadLevelAdditiveAsync(scene);

            if (operation == null)
            {
                Debug.LogError("Error while loading city part " + scene + "!!");
            }
            else
            {
                _loadingOperations.Add(operation);

                // Only an entry whose name is exactly "RoadNetwork" counts for the check below.
                if (scene == "RoadNetwork")
                    roadNetworkLoaded = true;
            }
        }

        if (firstPartOnly && !roadNetworkLoaded)
            Debug.LogError("The RoadNetwork was not part of the scenes that were loaded during first-part-loading! This will lead to errors!!");

        if (_loadingOperations.Count == 0)
        {
            Debug.LogError("Error while loading city parts!");
            yield break;
        }

        bool done = false;
        // Polls once per frame and stops scanning at the first unfinished operation. A null entry
        // is removed and i is decremented, so the element that shifts into its slot is not
        // skipped.
        while (!done)
        {
            yield return null;

            done = true;

            for (int i = 0; i < _loadingOperations.Count; ++i)
            {
                AsyncOperation loadingOperation = _loadingOperations[i];

                if (loadingOperation == null)
                {
                    Debug.LogError("A loading operation turned null while loading city parts!");
                    _loadingOperations.RemoveAt(i--);
                    continue;
                }

                if (!loadingOperation.isDone)
                {
                    done = false;
                    break;
                }
            }
        }

        // Yields one more frame after all operations finish, before the caller sets the loaded
        // flags.
        yield return null;
    }
}
