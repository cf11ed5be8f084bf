using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Specifies that a GameObject is only active in a specific weather state.
/// </summary>
public class UIWeatherEffectActivator : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<WeatherSystem>.Friend {

    [SerializeField]
    private WeatherSystem.Weather weather;

    [SerializeField]
    private bool activationState = true;

    /// <summary>
    /// The current state, this GameObject is active or not.
    /// </summary>
    private bool currentState;

    /// <summary>
    /// The awake activators. An inactive one gets no LateUpdate, so the weather system checks them all when the weather changes.
    /// </summary>
    private static readonly List<UIWeatherEffectActivator> _activators = new List<UIWeatherEffectActivator>();

    protected override void onAwake() {
        base.onAwake();
        // Records the starting active state, which the check in LateUpdate compares against.
        this.currentState = this.gameObject.activeSelf;
        _activators.Add(this);
    }

    protected override void onDestroy() {
        base.onDestroy();
        _activators.Remove(this);
    }

    /// <summary>
    /// Lets every awake activator, the inactive ones too, check the current weather.
    /// </summary>
    public static void applyWeather() {
        foreach (UIWeatherEffectActivator activator in _activators)
            activator.LateUpdate();
    }

    public void LateUpdate () {
        bool weatherState = GARRETRAFriendSingleton<WeatherSystem>.instance<UIWeatherEffectActivator>(this).getCurrentWeather() == this.weather; //The current weather state

        // This acts only when the object's state does not fit the weather. A matching weather sets
        // activationState; any other weather sets the opposite.
        if(weatherState != (this.activationState == this.currentState)) { //if the two not-equality signs where not there, this code would need to be executed every frame, whihc isn't that clever
            this.gameObject.SetActive( !weatherState ? !this.activationState /* = currentState */ : this.activationState );
            this.currentState = this.gameObject.activeSelf;
        }
	}
}
