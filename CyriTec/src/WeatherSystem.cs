/*
 * Singleton that holds weighted weather presets and applies one of them. Applying a preset sets
 * the skybox and reflection cubemap, may swap the active camera, switches which light and
 * ambient-sound objects are active and sets the rain particle system's mode. The particle system
 * is created on awake; each frame while the preset is rain and a camera is set, it is moved to
 * that camera. setRandomWeather picks a preset by weight and then goes through setWeather. Tire
 * friction reaches spawned buses only when applyTireFrictionValues is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WeatherSystem : GARRETRAFriendSingleton<WeatherSystem>
{
    [SerializeField]
    private GameObject weatherParticleSystem;
    [SerializeField]
    protected GameObject environmentalSoundParent;
    [SerializeField]
    private float yPositionParticleSystem = 12f;
    [SerializeField]
    protected List<WeatherEntry> _weatherEntries = new List<WeatherEntry>();

    public enum Weather { Normal=0, Overcast=1, Rain=2 , Undefined = 3};

    [Serializable]
    public class WeatherEntry : WeightedSet.BaseType
    {
        public Weather weather;
        public Material skybox;
        public Cubemap skyboxReflectionCube;
        public GameObject lights;
        public GameObject ambientSounds;
        public float tireFriction;
        public Camera camera;
    }

    /// <summary>
    /// Index into _weatherEntries; it starts at 0, so getCurrentWeather reads the first entry
    /// before any setWeather call.
    /// </summary>
    private int _currentWeather;
    private WeatherParticleBehaviour _particleBehaviour;
    private Camera _currentCamera = null;
    private GameObject _currentLights = null;
    private GameObject _currentAmbientSounds = null;
    private ProFlareBatch _proFlareBatch;


    public List<WeatherEntry> getWeatherEntries()
    {
        return _weatherEntries;
    }

    protected override void onAwake()
    {
        base.onAwake();
        var wps = Instantiate(weatherParticleSystem);
        _particleBehaviour = wps.GetComponent<WeatherParticleBehaviour>();
        _currentCamera = null;
        _proFlareBatch = GetComponentInChildren<ProFlareBatch>();
    }

    protected void Update()
    {
        if(_currentWeather < 0)
            return;
        var weather = _weatherEntries[_currentWeather].weather;
        if(weather == WeatherSystem.Weather.Rain && _currentCamera != null)
            _particleBehaviour.updateEffects(_currentCamera.transform, yPositionParticleSystem);
    }

    public Camera getCurrentCamera()
    {
        return _currentCamera;
    }

    public WeatherSystem.Weather getCurrentWeather()
    {
        return _weatherEntries[_currentWeather].weather;
    }

    public void setWeather(int weatherIndex)
    {
        // Only negative indices are rejected; an index past the end of the list throws when the
        // entry is read.
        if(weatherIndex < 0)
        {
            Debug.LogError("Trying to set an invalid weather!", gameObject);
            return;
        }

        _currentWeather = weatherIndex;

        var weatherData = _weatherEntries[_currentWeather];
        applyWeatherSettings(weatherData);
        // Null if the instantiated prefab has no WeatherParticleBehaviour, in which case only the
        // scene settings change.
        if(_particleBehaviour)
            _particleBehaviour.setWeather(weatherData.weather);
        UIWeatherEffectActivator.applyWeather();
    }

    public void setRandomWeather()
    {
        var selected = WeightedSet.selectRandom(_weatherEntries.ConvertAll<WeightedSet.IBaseType>(x=>x));
        // The chosen entry is mapped back to its index; if it is not a WeatherEntry in the list,
        // -1 reaches setWeather and is rejected with an error.
        setWeather(_weatherEntries.IndexOf(selected as WeatherEntry));
    }

    public void applyTireFrictionValues()
    {
        var weatherData = _weatherEntries[_currentWeather];
        foreach(Bus bus in Registry.spawnedBusses)
        {
            var ctrl = bus.getCarControl();
            ctrl.tireFriction = weatherData.tireFriction;
        }
    }


    private void applyWeatherSettings(WeatherEntry entry)
    {
        setSkybox(entry.skybox, entry.skyboxReflectionCube);

        // A preset camera deactivates the main camera and becomes the current one, and the flare
        // batch switches to it; without one, _currentCamera is left unchanged.
        if(entry.camera != null)
        {
            if(GARRETRACamera.main != null)
                GARRETRACamera.main.gameObject.SetActive(false);
            _currentCamera = entry.camera;
            _currentCamera.gameObject.SetActive(true);

            if(_proFlareBatch)
                _proFlareBatch.SwitchCamera(_currentCamera);
        }

        if(entry.lights != null)
        {
            // All presets' lights are switched off first so only the chosen set stays on; a preset
            // with no lights leaves whatever was active.
            for(int i = 0; i < _weatherEntries.Count; i++)
            {
                if(_weatherEntries[i].lights != null)
                    _weatherEntries[i].lights.SetActive(false);
            }
            _currentLights = entry.lights;
            _currentLights.SetActive(true);
        }

        // Unlike lights, ambient sounds are switched off for every preset, so a preset with none
        // leaves no ambient sound playing.
        foreach(WeatherEntry e in _weatherEntries)
        {
            if(e.ambientSounds != null)
                e.ambientSounds.SetActive(false);
        }

        if(entry.ambientSounds != null)
        {
            _currentAmbientSounds = entry.ambientSounds;
            _currentAmbientSounds.SetActive(true);
        }
    }

    /// <summary>
    /// Applies only the sky of entry i and leaves the current weather index unchanged.
    /// </summary>
    public void	setSkybox(int i)
    {
        setSkybox(_weatherEntries[i].skybox, _weatherEntries[i].skyboxReflectionCube);
    }

    public void setSkybox(Material skybox, Cubemap skyboxReflectionCube)
    {
        RenderSettings.skybox = skybox;
        RenderSettings.customReflection = skyboxReflectionCube;
    }
}
