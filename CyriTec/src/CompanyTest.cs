/*
 * Debug on-screen panel with four buttons that each open a general dialogue through
 * DialogueManager. The modes are Ok, YesNo, YesNoCancel, and Ok with the money symbol, all with
 * unset text keys. onResult writes the chosen result to the log.
 */
using UnityEngine;

public class CompanyTest : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    void OnGUI()
    {
        // Buttons sit 25 pixels apart in a column at x 10, starting at y 210.
        if (GUI.Button(new Rect(10f, 210f, 100f, 20f), "Ok"))
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onResult, GeneralDialogue.DialogueMode.Ok, GARRETRALocaKey.Consts.NotSet, GARRETRALocaKey.Consts.NotSet, null, 600);
        }
        if (GUI.Button(new Rect(10f, 235f, 100f, 20f), "YesNo"))
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onResult, GeneralDialogue.DialogueMode.YesNo, GARRETRALocaKey.Consts.NotSet, GARRETRALocaKey.Consts.NotSet, null, 600);
        }
        if (GUI.Button(new Rect(10f, 260f, 100f, 20f), "YesNoCancel"))
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onResult, GeneralDialogue.DialogueMode.YesNoCancel, GARRETRALocaKey.Consts.NotSet, GARRETRALocaKey.Consts.NotSet, null, 600);
        }
        if (GUI.Button(new Rect(10f, 285f, 100f, 20f), "OkImage"))
        {
            GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(onResult, GeneralDialogue.DialogueMode.Ok, GARRETRALocaKey.Consts.NotSet, GARRETRALocaKey.Consts.NotSet, NotificationSystem.symbols.money, 600);
        }
        
    }

    private void onResult(DialogueResult res)
    {
        Debug.Log("Got a " + res);
    }
}
