/*
 * Emits rain particles by hand around the camera while the weather is rain. For each drop it
 * traces a line down, so a drop that meets a vehicle, static geometry or the ground ends at the
 * hit and spawns a pooled splash there. WeatherSystem drives it: setWeather switches the mode and
 * clears particles for Normal weather, and updateEffects keeps the emitter above the camera. A
 * repeating check turns the camera's RainEffect off when something covers the emitter or the
 * quality level is below a threshold.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WeatherParticleBehaviour : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
    [SerializeField]
    private int rate = 150;
    [SerializeField]
    private int maxParticlesPerFrame = 3;
    [SerializeField]
    private float radius = 15f;
    [SerializeField]
    private float particleLength = 3.5f;
    [SerializeField]
    private int minQualityLevelForCamEffect = 1;
    [SerializeField]
    private GameObject rainSplashPrefab;

    private ParticleSystem _ps;
    private Transform _trans;
    private int _layers;
    private WeatherSystem.Weather _weather;
    private Vector3 _oldCamPos;
    private Quaternion _splashRot;
    private Transform _currentCamTrans;

    protected override void onAwake()
    {
        _ps = GetComponent<ParticleSystem>();
        _trans = transform;
        _layers = Layers.Start().AddVehicles().AddStatic().AddGround();
        _oldCamPos = GARRETRACamera.main.transform.position;
        _splashRot = Quaternion.LookRotation(Vector.IdentityQuat * Vector.Up);
        // The occlusion check needs _currentCamTrans, so it does nothing until updateEffects has
        // been called.
        InvokeRepeating(checkForRainOcclusion, 1);
    }

    void Update()
    {
        if(_weather != WeatherSystem.Weather.Rain)
            return; //no extra update, only when it's rainy

        if(GARRETRATime.timeScale < 1f)
            return; //rain is frozen if time is frozen

        var currentCam = GARRETRAFriendSingleton<WeatherSystem>.instance(this).getCurrentCamera();
        if(currentCam == null)
            return;
        // Horizontal camera movement since the previous frame (old minus new); it shifts only the
        // linecast start, not the emit position.
        Vector3 diff = _oldCamPos - currentCam.transform.position;
        diff.y = 0f;

        // Example: a rate of 150 at 0.016 s gives (int)2.4 = 2 drops; at 0.05 s it gives 7, capped
        // to the default maximum of 3.
        var frameParticles = Mathf.Min(maxParticlesPerFrame, (int)(rate * Time.deltaTime));
        for(int i = 0; i < frameParticles; ++i)
        {
            var posCircle = Random.insideUnitCircle * radius;
            var pos = new Vector3(posCircle.x, 0f, posCircle.y);
            
            RaycastHit hit;
            var length = _ps.startLifetime;
            var start = _trans.position + pos + diff;
            GameObject go;
            // The start has the emitter's height, so the line runs from there straight down to
            // world y = 0.
            if(Physics.Linecast(start, start + Vector.Down * _trans.position.y, out hit, _layers))
            {
                // Lifetime is the fall distance down to particleLength above the hit, divided by
                // speed; emitter at 12, hit at 0, length 3.5 and speed 10 give 0.85 s.
                length = (_trans.position.y - (hit.point.y + particleLength)) / _ps.startSpeed;
                go = ObjectPoolController.Instantiate(rainSplashPrefab, hit.point, _splashRot);
                go.transform.parent = _trans;
            }

            _ps.Emit(_trans.position+pos, Vector.Down * _ps.startSpeed, _ps.startSize, length, _ps.startColor);
        }

        _oldCamPos = GARRETRAFriendSingleton<WeatherSystem>.instance(this).getCurrentCamera().transform.position;
    }

    public void setWeather(WeatherSystem.Weather weather)
    {
        if(weather != _weather)
        {
            _weather = weather;
            // Only Normal clears live particles; on Overcast, drops already falling finish on
            // their own, since Update emits nothing new.
            if(_weather == WeatherSystem.Weather.Normal)
                _ps.SetParticles(null, 0);
        }
    }

    public void updateEffects(Transform camTrans, float yPosition)
    {
        // Keeps the emitter at a fixed height directly over the camera's x and z.
        _trans.position = new Vector3(camTrans.position.x, yPosition, camTrans.position.z);
        _currentCamTrans = camTrans;
    }

    private void checkForRainOcclusion()
    {
        if(_currentCamTrans == null)
            return;
        // Same downward line as the drops, cast from the emitter centre; any hit means the camera
        // is under cover.
        if(Physics.Linecast(_trans.position, _trans.position + Vector.Down * _trans.position.y, _layers) || minQualityLevelForCamEffect > QualitySettings.GetQualityLevel())
        {
            _currentCamTrans.GetComponent<RainEffect>().enabled = false;
        }
        else
        {
            _currentCamTrans.GetComponent<RainEffect>().enabled = true;
        }
    }
}
