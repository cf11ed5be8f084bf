/*
 * Toggle row for one mod ini file: fill stores the file path and label, and each toggle change
 * writes the new state as General/Active into that file.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

public class ModEntry : GARRETRAMonoBehaviour
{
    [SerializeField]
    private UIToggle entryToggle;
    [SerializeField]
    private Text modNameText;
    string _modEntryPath = string.Empty;

    INIParserBUS _parser;

    protected override void onAwake()
    {
        entryToggle.registerOnInput(onToggleClicked);
        _parser = new INIParserBUS();
    }

    protected override void onDestroy()
    {
        entryToggle.unregisterOnInput(onToggleClicked);
    }

    public void fill(string modEntryName, string modEntryPath)
    {
        _modEntryPath = modEntryPath;
        modNameText.text = modEntryName;
    }

    void onToggleClicked(bool selected)
    {
        // The file is reopened on every click and closed after the write, so fill must set the
        // path first.
        _parser.Open(_modEntryPath);
        _parser.WriteValue("General", "Active", selected);
        _parser.Close();
    }

    public Toggle getToggle()
    {
        return entryToggle.Element;
    }
}
