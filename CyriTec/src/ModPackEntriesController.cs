/*
 * Builds the mod pack list from two sources: local packs under the staging root folder and
 * installed Steam Workshop subscriptions. Each pack has an integer priority in
 * CustomSettings.data.modPriorities, keyed by its folder path for local packs and by its published
 * file ID for Workshop items. Packs without a stored priority get values below every stored one,
 * and these are saved. Rows are shown in ascending priority with separators between them.
 * setActiveAll and changePriority rewrite ini files or priorities, then rebuild the list through
 * fillModPackList.
 */
using UnityEngine;
using System;
using Steamworks;
using CyriTec;
using System.IO;
using System.Collections.Generic;

public class ModPackEntriesController : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Record of one pack found while filling: its root folder, whether Steam still has bytes to
    /// download, its priority, and the key under which that priority is stored.
    /// </summary>
    public class ModPackUpdatePriorityEntry
    {
        private string _modDirectory;
        private bool _needsUpdate;
        private int _priority;
        private string _priorityId;

        public ModPackUpdatePriorityEntry(string modDirectory, bool needsUpdate, int priority, string priorityId)
        {
            _modDirectory = modDirectory;
            _needsUpdate = needsUpdate;
            _priority = priority;
            _priorityId = priorityId;
        }

        public int getPriority()
        {
            return _priority;
        }

        public void setPriority(int priority)
        {
            _priority = priority;
        }

        public string getModDirectory()
        {
            return _modDirectory;
        }

        public bool needsUpdate()
        {
            return _needsUpdate;
        }
        public string getPriorityId()
        {
            return _priorityId;
        }
    }

    [SerializeField]
    private RectTransform modPackContainer;
    [SerializeField]
    private GameObject modPackEntryPrefab;
    [SerializeField]
    private GameObject modPackSeperator;

    /// <summary>
    /// Entry and separator objects from the last fill; each rebuild destroys them first.
    /// </summary>
    List<GameObject> _goModPackEntries = new List<GameObject>();

    public void fillModPackList()
    {
        if (modPackEntryPrefab == null)
        {
            Debug.LogWarning("EntryPrefab not set!");
            return;
        }
        List<ModPackUpdatePriorityEntry> modEntries = new List<ModPackUpdatePriorityEntry>();
        string[] staged = Directory.GetDirectories(ModManager.ModStagingRootFolderName);
        // Lowest stored priority; with no stored priorities it stays at int.MaxValue.
        int minPrio = int.MaxValue;
        foreach (KeyValuePair<string,int> it in CustomSettings.data.modPriorities)
        {
            minPrio = Mathf.Min(minPrio, it.Value);
        }
        // New packs count down from one below the lowest stored value. Stored 0 and 1 give the
        // first new pack -1 and the next -2, so new packs sort ahead of known ones.
        int tempPriorityIndex = minPrio - 1;
        foreach (string dir in staged) // local (created manually)
        {
            // A staged folder must contain exactly one subfolder, which is taken as the pack root;
            // any other count is logged and skipped.
            if (Directory.GetDirectories(dir).Length != 1)
            {
                Debug.LogError("Only single folders are allowed for mod staging directories");
                continue;
            }
            string cDir = Directory.GetDirectories(dir)[0];
            int prio;
            if (!CustomSettings.data.modPriorities.TryGetValue(cDir, out prio))
            {
                modEntries.Add(new ModPackUpdatePriorityEntry(cDir,false,tempPriorityIndex,cDir));
                // Local packs are keyed by their root folder path, which also becomes their
                // priority ID.
                CustomSettings.data.modPriorities[cDir] = tempPriorityIndex;
                tempPriorityIndex--;
                continue;
            }
            modEntries.Add(new ModPackUpdatePriorityEntry(cDir, false, prio, cDir));
        }

        ulong punBytesDownloaded, punBytesTotal;
        ulong puqSizeOnDisk;
        string pchFolder;
        uint punTimeStamp;
        // Up to 100 subscribed items are requested, and every slot of the array is then checked.
        PublishedFileId_t[] ids = new PublishedFileId_t[100];
        SteamUGC.GetSubscribedItems(ids, 100);
        for (int i = 0; i < ids.Length; i++)
        {
            PublishedFileId_t id = ids[i];
            SteamUGC.GetItemDownloadInfo(id, out punBytesDownloaded, out punBytesTotal);
            // An item still needs an update when Steam reports fewer bytes downloaded than its
            // total.
            bool needsUpdate = punBytesTotal > punBytesDownloaded;
            // Only items for which Steam returns install info are listed; 128 is the folder buffer
            // size passed to Steam.
            if (SteamUGC.GetItemInstallInfo(id, out puqSizeOnDisk, out pchFolder, (uint)128, out punTimeStamp))
            {
                // As with staged folders, an install folder must hold exactly one subfolder, the
                // pack root; otherwise the item is skipped without a log.
                if(Directory.GetDirectories(pchFolder).Length != 1)
                {
                    continue;
                }
                string modDir = Directory.GetDirectories(pchFolder)[0];
                int prio;
                // Workshop packs are keyed by their published file ID as a decimal string.
                if (!CustomSettings.data.modPriorities.TryGetValue(id.m_PublishedFileId.ToString(), out prio))
                {
                    modEntries.Add(new ModPackUpdatePriorityEntry(modDir, needsUpdate, tempPriorityIndex, id.m_PublishedFileId.ToString()));
                    CustomSettings.data.modPriorities[id.m_PublishedFileId.ToString()] = tempPriorityIndex;
                    tempPriorityIndex--;
                }
                else
                {
                    modEntries.Add(new ModPackUpdatePriorityEntry(modDir, needsUpdate, prio,id.m_PublishedFileId.ToString()));
                }
           }   
        }
        // Saves any priorities assigned above, so each pack keeps its place on later fills.
        CustomSettings.save();
        foreach (GameObject go in _goModPackEntries)
        {
            Destroy(go);
        }
        _goModPackEntries.Clear();
        // With no packs the old rows are still cleared, which leaves an empty list.
        if (modEntries.Count == 0)
            return;
        modEntries.Sort(delegate(ModPackUpdatePriorityEntry x, ModPackUpdatePriorityEntry y)
        {
            // Ascending priority: the lowest value is shown first.
            return x.getPriority().CompareTo(y.getPriority());
        });
        for (int i = 0; i < modEntries.Count; i++)
        {
            ModPackUpdatePriorityEntry currEntry = modEntries[i];
            GameObject entryGO = null;
            // An entry with an empty folder path gets no row and no separator.
            if (currEntry.getModDirectory() == string.Empty)
                continue;
            entryGO = Instantiate(modPackEntryPrefab);
            if (entryGO == null)
            {
                Debug.LogError("Something went wrong when instantiating ModPackEntry!");
                continue;
            }
            entryGO.transform.SetParent(modPackContainer.transform, false);
            ModPackEntry entryScript = entryGO.GetComponent<ModPackEntry>();
            // The list index and count let the row hide its up button at the top and its down
            // button at the bottom.
            entryScript.setup(currEntry.getModDirectory(), currEntry.needsUpdate(),currEntry.getPriorityId(), i, modEntries.Count,this);
            _goModPackEntries.Add(entryGO);

            // A separator follows every row except the last.
            if (i < modEntries.Count - 1)
            {
                GameObject seperator = Instantiate(modPackSeperator);
                seperator.transform.SetParent(modPackContainer.transform, false);
                _goModPackEntries.Add(seperator);
            }
        }

    }

    public void setActiveAll(bool active)
    {
        // Here a staged folder with several subfolders also counts, and the first one is used;
        // folders with none are skipped.
        string[] staged = Directory.GetDirectories(ModManager.ModStagingRootFolderName);
        INIParser parser = new INIParser();

        foreach (string dir in staged) // local (created manually)
        {
            if (Directory.GetDirectories(dir).Length == 0)
                continue;
            string pDir = Directory.GetDirectories(dir)[0];
            // Each ModManager.ModType name maps to Data/<name>.ini in the pack root; types without
            // such a file are skipped.
            foreach(string s in Enum.GetNames(typeof(ModManager.ModType)))
            {
                string path = pDir + "/Data/" + s + ".ini";
                if (!File.Exists(path))
                    continue;
                parser.Open(path);
                parser.WriteValue("General", "Active", active);
                parser.Close();
            }
        }
        ulong punSizeOnDisk;
        string pchFolder;
        uint punTimeStamp;
        PublishedFileId_t[] ids = new PublishedFileId_t[100];
        SteamUGC.GetSubscribedItems(ids, 100);
        for (int i = 0; i < ids.Length; i++)
        {
            PublishedFileId_t id = ids[i];
            if (SteamUGC.GetItemInstallInfo(id, out punSizeOnDisk, out pchFolder, (uint)128, out punTimeStamp))
            {
                if (Directory.GetDirectories(pchFolder).Length == 0)
                    continue;
                string modDir = Directory.GetDirectories(pchFolder)[0];
                foreach (string s in Enum.GetNames(typeof(ModManager.ModType)))
                {
                    string path = modDir + "/Data/" + s + ".ini";
                    if (!File.Exists(path))
                        continue;
                    parser.Open(path);
                    parser.WriteValue("General", "Active", active);
                    parser.Close();
                }
            }
        }
        // Rebuilds the rows so their toggles show the states just written.
        fillModPackList();
    }

    public void changePriority(ModPackEntry entry,int delta)
    {
        string identifier = entry.getPriorityIdentifier();
        // Priorities and their identifiers are copied into parallel arrays and sorted by priority,
        // so values[i] stays paired with keys[i]. The sort covers every stored identifier,
        // including any not shown in the list.
        int[] keys = new List<int>(CustomSettings.data.modPriorities.Values).ToArray();
        string[] values = new List<string>(CustomSettings.data.modPriorities.Keys).ToArray();
        Array.Sort(keys, values);
        for (int i = 0; i < keys.Length; i++)
        {
            if (values[i] == identifier)
            {
                // A positive delta swaps priority values with the previous, lower one, which moves
                // the pack up the list. Example: A=-3, B=-2, C=-1; moving B up gives B=-3, A=-2,
                // shown as B, A, C.
                if (delta > 0 && i != 0)
                {
                    int t = keys[i];
                    keys[i] = keys[i - 1];
                    keys[i - 1] = t;
                    CustomSettings.data.modPriorities[values[i]] = keys[i];
                    CustomSettings.data.modPriorities[values[i - 1]] = keys[i - 1];
                }
                else if (delta < 0 && i != keys.Length - 1)
                {
                    // A negative delta swaps with the next, higher value, which moves the pack
                    // down; at either end of the array nothing changes.
                    int t = keys[i];
                    keys[i] = keys[i + 1];
                    keys[i + 1] = t;
                    CustomSettings.data.modPriorities[values[i]] = keys[i];
                    CustomSettings.data.modPriorities[values[i + 1]] = keys[i + 1];
                }
            }
        }

        // The swap is saved before the list is rebuilt in the new order.
        CustomSettings.save();
        fillModPackList();
    }
}
