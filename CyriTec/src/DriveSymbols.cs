/*
 * Mirrors four states of the bus the player drives onto dashboard symbols: kneeling, bus-stop
 * signal, permanent handbrake and bus-stop brake. A coroutine started on enable polls them with
 * WaitForSecondsRT(0.5f) between checks. When the driven vehicle is not a Bus, the symbols keep
 * their last state.
 */
using UnityEngine;
using System.Collections;

public class DriveSymbols : GARRETRAMonoBehaviour {
    [SerializeField]
    private GameObject kneelingSymbol;

    [SerializeField]
    private GameObject stopWishSymbol;

    [SerializeField]
    private GameObject parkBrakeSymbol;

    [SerializeField]
    private GameObject freqBrakeSymbol;

    protected override void onEnable() {
        base.onEnable();

        this.StartCoroutine(this.verySlowUpdateCo());
    }

    private IEnumerator verySlowUpdateCo() {
        while(true) {
            Bus bus = Registry.player.getDrivenVehicle() as Bus;
            if(bus != null) {
                this.kneelingSymbol.SetActive(bus.isKneeling());
                this.stopWishSymbol.SetActive(bus.isBusstopSignalOn());
                // The handbrake counts as set only when its input is above 0.5.
                this.parkBrakeSymbol.SetActive(bus.getPermaHandbrakeInput() > 0.5f);
                this.freqBrakeSymbol.SetActive(bus.getBusstopBrake());
            }
            
            yield return WaitForSecondsRT(0.5f);
        }
    }
}
