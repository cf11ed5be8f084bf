/*
 * Builds one mod pack row from a root folder, showing the folder's last path segment as the name.
 * Its priority buttons call back into the controller with the identifier given to setup, which
 * changePriority looks up. A pack still downloading shows only its name and an updating note.
 * Otherwise each existing mod-type ini gets a ModEntry whose toggle starts from the file's Active
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using CyriTec;
using System.Collections.Generic;

/// <summary>
/// Row for one mod pack: its name, priority buttons, and one ModEntry for each mod-type ini found
/// in the pack root's Data folder.
/// </summary>
public class ModPackEntry : GARRETRAMonoBehaviour
{
    [SerializeField]
    private Text modPackNameText;
    [SerializeField]
    private RectTransform modEntriesContainer;
    [SerializeField]
    private GameObject modEntryPrefab;
    [SerializeField]
    private UIButton prioUpButton;
    [SerializeField]
    private UIButton prioDownButton;

    ModPackEntriesController _entriesController = null;

    string _priorityIdentifier = string.Empty;

    protected override void onAwake()
    {
        base.onAwake();
        prioUpButton.registerOnInput(handlePrioUp);
        prioDownButton.registerOnInput(handlePrioDown);
    }
    protected override void onDestroy()
    {
        base.onDestroy();
        prioUpButton.unregisterOnInput(handlePrioUp);
        prioDownButton.unregisterOnInput(handlePrioDown);
    }

    public void setup(string modRootFolder,bool needsUpdate,string priorityIdentifier, int listIndex, int entryCount, ModPackEntriesController entriesController)
    {
        _entriesController = entriesController;
        _priorityIdentifier = priorityIdentifier;
        // The top row loses its up button and the bottom row its down button.
        if (listIndex == 0)
        {
            prioUpButton.gameObject.SetActive(false);
        }
        else if (listIndex == entryCount - 1)
        {
            prioDownButton.gameObject.SetActive(false);
        }
        // The name is the text after the last backslash, so a\b\Pack gives Pack; a path without
        // backslashes is used whole.
        string[] tempSplit = modRootFolder.Split('\\');
        // A pack still downloading shows an updating note and gets no mod rows or height change.
        if (needsUpdate)
        {
            modPackNameText.text = tempSplit[tempSplit.Length-1] + "\n" + Language.Get(BUSLocaKeys.ui_moddingMenu_stillUpdating);
            return;
        }
        modPackNameText.text = tempSplit[tempSplit.Length - 1];
        List<Pair<string, string>> entries = new List<Pair<string, string>>();
        string fileName;
        string path = modRootFolder + "/Data";
        INIParserBUS tempParser = new INIParserBUS();
        foreach (ModManager.ModType type in Enum.GetValues(typeof(ModManager.ModType)))
        {
            fileName = Enum.GetName(typeof(ModManager.ModType), type);
            // Each ModType name maps to "Data/<name>.ini" in the pack root, as ModManager loads it.
            // Types without a file are skipped.
            string tempPath = path + "/" + fileName + ".ini";
            if (!File.Exists(tempPath))
                continue;
            tempParser.Open(tempPath);
            // Each pair holds the ini's General/Name, or DefaultName when it is missing, together
            // with the file path.
            entries.Add(new Pair<string, string>(tempParser.ReadValue("General", "Name", "DefaultName"), tempPath));
            tempParser.Close();
        }
        if (entries.Count == 0)
        {
            return;
        }
        GameObject entryGo = null;
        foreach(Pair<string,string> pr in entries)
        {
            if (pr == null)
                continue;
            entryGo = Instantiate(modEntryPrefab);
            if (entryGo == null)
            {
                Debug.LogError("Something went wrong when instantiating ModPackEntry!");
                continue;
            }
            entryGo.transform.SetParent(modEntriesContainer.transform, false);
            ModEntry modEntry = entryGo.GetComponent<ModEntry>();
            modEntry.fill(pr.first, pr.second);
            tempParser.Open(pr.second);
            // The toggle starts from the ini's General/Active value, or false when it is missing.
            modEntry.getToggle().isOn = tempParser.ReadValue("General", "Active", false);
            tempParser.Close();
        }
        // The row grows by 50 units per mod entry; with no entries the method returns before this.
        GetComponent<LayoutElement>().preferredHeight = 50 * entries.Count;
    }

    public string getPriorityIdentifier()
    {
        return _priorityIdentifier;
    }

    /// <summary>
    /// Up passes +1 and down passes -1; changePriority uses the sign to pick the neighbour to swap
    /// with.
    /// </summary>
    void handlePrioUp(byte value)
    {
        _entriesController.changePriority(this, 1);
    }
    void handlePrioDown(byte value)
    {
        _entriesController.changePriority(this, -1);
    }
}
