/*
 * Draws a debug window of steering sliders while the debug overlay is on and the player drives a
 * Bus, writing slider values straight back into Config data and the bus's controller.
 */
using UnityEngine;
using EVP;

public class SteeringSettingsGUI : GARRETRAMonoBehaviour
{
    Vector2 dev_scrollPosition = Vector.One2;

    public SteeringSettingsGUI()
    {

	}

	public void OnGUI()
	{
        // A driven vehicle that is not a Bus yields null, hiding the window.
        Bus bus = Registry.player != null ? Registry.player.getDrivenVehicle() as Bus : null;

		if (Registry.showDebugOverlay && bus != null)
		{
            // 400 by 150 window in the top-right screen corner.
            Rect wnd_rect = new Rect(Screen.width - 400, 0, 400, 150);

			GUI.Box(wnd_rect, "Steering Settings");

			// Starts 20 pixels lower so the box title stays visible.
			GUILayout.BeginArea(new Rect(wnd_rect.xMin, wnd_rect.yMin + 20, wnd_rect.width, wnd_rect.height - 20));
			dev_scrollPosition = GUILayout.BeginScrollView(dev_scrollPosition);

            // Written back on every GUI pass, so dragging takes effect immediately.
            Config.data.minMaxSteerSpeed.x = drawFloatSlider("Min Steer Speed", Config.data.minMaxSteerSpeed.x, 0, 5);
            Config.data.minMaxSteerSpeed.y = drawFloatSlider("Max Steer Speed", Config.data.minMaxSteerSpeed.y, 0, 5);
            Config.data.maxSteeringSpeedReachDuration = drawFloatSlider("Full Steer Duration", Config.data.maxSteeringSpeedReachDuration, 0, 2);
            Config.data.steeringResetFactor = drawFloatSlider("Steering Reset Factor", Config.data.steeringResetFactor, 0, 5);
            VehicleController controller = bus.getCarControl();
            controller.maxSteerAngle = drawFloatSlider("Max Steer Angle", controller.maxSteerAngle, 0, 90);
            
			GUILayout.EndScrollView();
			GUILayout.EndArea();
		}
    }

    /// <summary>
    /// Returns the slider's value and shows it with two decimals.
    /// </summary>
    private float drawFloatSlider(string name, float value, float min, float max) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(name, GUILayout.Width(150));
        float ret = GUILayout.HorizontalSlider(value, min, max);
        GUILayout.Label(ret.ToString("###0.00"), GUILayout.Width(50));
        GUILayout.EndHorizontal();
        return ret;
    }


}
