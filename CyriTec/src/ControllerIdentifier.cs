/*
 * Debug overlay in the right half of the screen that lists each Rewired controller except mice and
 * keyboards, with its name, hardware name and identifier.
 */
using UnityEngine;
using Rewired;

public class ControllerIdentifier : GARRETRAMonoBehaviour
{
    void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width * 0.5f, 0f, Screen.width * 0.5f, Screen.height));

        foreach (Controller controller in ReInput.controllers.Controllers)
        {
            if(controller.type == ControllerType.Mouse || controller.type == ControllerType.Keyboard)
            {
                continue;
            }

            GUILayout.Label("name: " + controller.name);
            GUILayout.Label("hardwareName: " + controller.hardwareName);
            GUILayout.Label("hardwareIdentifier: " + controller.hardwareIdentifier);
            if (controller.type == ControllerType.Joystick)
            {
                // Only joysticks expose a hardware type GUID, so the cast is guarded by the type
                // check.
                GUILayout.Label("Rewired GUID: " + ((Joystick)controller).hardwareTypeGuid.ToString());
            }
            GUILayout.Space(50f);
        }

        GUILayout.EndArea();
    }
}
