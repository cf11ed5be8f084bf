/*
 * Shows a changelog window through the immediate-mode GUI. The window opens by itself on the first
 * launch after the build version changes; otherwise a small button opens it. The text file is read
 * lazily the first time the window is drawn.
 */
using UnityEngine;

public class ChangelogBehavior : GARRETRAMonoBehaviour
{
    protected override void onStart()
    {
        _windowRect.center = new Vector2(Screen.width, Screen.height) * 0.5f - Vector.Up2 * 50.0f;

        // The stored version is read before it is overwritten below. With stored A and current B
        // the dialog opens once, and the next launch, which finds B, does not open it.
        string lastVersionLaunched = PlayerPrefs.GetString("lastVersionLaunched", string.Empty);
        _showDialog = showOnNewVersion && lastVersionLaunched != BuildInfo.version;
        PlayerPrefs.SetString("lastVersionLaunched", BuildInfo.version);
    }

    private void OnGUI()
    {
        if (!show) { return; }

        if (_showDialog)
        {
            // After one load, _changelog is never the empty string again, so the file is read only
            // once.
            if (_changelog == string.Empty)
            {
                loadChangeLog();
            }

            GUI.ModalWindow(100, _windowRect, onWindowGUI, "Changelog v" + BuildInfo.version);
        }
        else
        {
            // Bottom-left corner: x is 5 and y is 40 above the bottom edge, so on a 720-pixel-high
            // screen the 80x20 button spans y 680 to 700.
            Rect rect = new Rect(5.0f, Screen.height - 20 - 20, 80, 20);
            if (GUI.Button(rect, "Changelog"))
            {
                _showDialog = true;
            }
        }
    }

    private void onWindowGUI(int windowID)
    {
        if (windowID != 100) { return; }

        _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);

        var layoutOption = new[] {
            GUILayout.ExpandWidth(true),
            GUILayout.ExpandHeight(true)
        };

        // The returned text is not stored, so the window always shows what _changelog holds.
        GUILayout.TextField(_changelog, layoutOption);

        GUILayout.EndScrollView();

        if (GUILayout.Button("Close"))
        {
            _showDialog = false;
        }
    }

    private void loadChangeLog()
    {
        var readStr = HelperFunctions.readFile(changelogFile);
        if (readStr != string.Empty)
        {
            _changelog = readStr;
        }
        else
        {
            _changelog = "<Not Found>";
        }
    }

    public bool show = true;
    public bool showOnNewVersion = true;
    public string changelogFile = "changelog.txt";

    private bool _showDialog;
    private Rect _windowRect = new Rect(0.0f, 0.0f, 600.0f, 400.0f);
    private string _changelog = string.Empty;
    private Vector2 _scrollPosition = Vector.Zero2;
}
