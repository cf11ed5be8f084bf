/*
 * On enable, sets the text to the active route ID and, when showLastBusstopName is set, the
 * localized name of the route's last stop. Without an active route or stop it shows "0" plus the
 * default stop text.
 */
using CyriTec;

public class UIBusPanelText : UIText {

    private const string PREFIX = "busstop_name_";
    private const string DEFAULT_LOCA = "ui_busPanel_defaultStop";
    private const string DEFAULT_ID = "0"; 

    [UnityEngine.SerializeField]
    private bool showLastBusstopName = true;

    protected override void onEnable() {
        UnityEngine.UI.Text text = Element;
        if (text != null) {
            int activeRouteID = Registry.Session.activeRouteID;
            BusRouteRuntime activeRoute = Registry.Session.activeRoute;
            if (activeRouteID >= 0 && activeRoute != null) {
                // The last stop is at index count minus one.
                BusRouteRuntime.RouteStop stop = activeRoute.getStop(activeRoute.getStopCount() - 1);
                if (stop != null) {
                    // For a route ID of 12 this gives "12 " followed by the text for the key
                    // PREFIX plus that stop's busstopName.
                    text.text = 
                        activeRouteID.ToString() +
                        (showLastBusstopName ? " "+Language.Get(PREFIX + stop.busstop.getBusstopID().busstopName) : "");

                    return;
                }
            }
            // With showLastBusstopName off, the text becomes "0 " with a trailing space.
            text.text = "0 "+(showLastBusstopName? Language.Get(DEFAULT_LOCA) : "");
        }        
    }
}
