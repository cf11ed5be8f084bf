using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what it says. A text element containing the version number and potential additional info.
/// </summary>
public class UIVersionNumber : GARRETRAMonoBehaviour {
    
    [SerializeField]
    private Text versionText; //the text containing the version number

    [SerializeField]
    [Tooltip("Specifies that this version number is only shown with enabled dev shortcuts")]
    private bool devOnly = true; //specifies if this is a dev only version number
    
    protected override void onAwake() {
        base.onAwake();
        
        //Destroy if dev only version number is disabled:
        if(this.devOnly && !Config.data.enableDevShortcuts) {
            Destroy(this.gameObject);
        }
    }

    protected override void onStart() {
        base.onStart();

        //Get and crop build_info string:
        string buildInfo = BuildInfo.getBuildLevelInfo();
        // Keeps the text after the last 'v' and drops the final character, e.g. "build v1.2)"
        // gives "1.2". Without a 'v', the whole string minus its last character is shown.
        int startIndex   = buildInfo.LastIndexOf('v') + 1;

        //Set text:
        this.versionText.text = buildInfo.Substring(startIndex, buildInfo.Length - (startIndex + 1));
    }
}
