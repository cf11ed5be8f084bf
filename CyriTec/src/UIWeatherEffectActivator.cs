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

    protected override void onAwake() {
        base.onAwake();
        // Records the starting active state, which the check in LateUpdate compares against.
        this.currentState = this.gameObject.activeSelf;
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
