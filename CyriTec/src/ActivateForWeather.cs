/*
 * Shows or hides every direct child of this object when a drive session starts, depending on
 * whether the current weather equals activateForWeather.
 */
using UnityEngine;

public class ActivateForWeather : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
    public WeatherSystem.Weather activateForWeather;
    private Transform _trans;
    /// <summary>
    /// Starts true, so a matching weather at session start changes nothing and the children keep
    /// their scene state.
    /// </summary>
    private bool _active = true;

    protected override void onAwake()
    {
        base.onAwake();
        _trans = transform;
    }

    private void OnDriveSessionStart()
    {
        activate(GARRETRAFriendSingleton<WeatherSystem>.instance(this).getCurrentWeather() == activateForWeather);
    }

    public void activate(bool b)
    {
        if(b == _active)
            return;
        _active = b;
        foreach(Transform child in _trans)
            child.gameObject.SetActive(_active);
    }
}
