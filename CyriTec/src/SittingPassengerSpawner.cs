/*
 * LOD-driven spawner that waits for the scene loader to finish, then puts a random
 * sitting-passenger prefab into each slot that passes a probability roll and hides those slots.
 * updateObject shows or hides this object by LOD level. It shows the slots only when the level is
 * close enough, the weather allows it and a static counter shared by all spawners stays within the
 * passenger director's limit. Each enable adds this spawner's passenger count to that counter, and
 * each disable, or destroy while enabled, subtracts it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SittingPassengerSpawner : GARRETRALodGameObject, GARRETRAFriendSingleton<WeatherSystem>.Friend
{
    [SerializeField]
    private List<Transform> sittingSlots = new List<Transform>();
    [SerializeField]
    private bool dontSpawnWhenRain = true;

    public void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();
        Color color = Gizmos.color;
        Gizmos.color = Color.yellow;
        // Draws a yellow marker at a fixed offset in each slot's local space and restores the
        // previous gizmo color afterwards.
        foreach(Transform slot in sittingSlots)
            Gizmos.DrawSphere(slot.TransformPoint(new Vector3(0f, 0.446f, -0.575f)), 0.1f);
        Gizmos.color = color;
    }

    private static int activePassengerCount = 0; //we have to limit the number of sitting passengers running at the same time
    /// <summary>
    /// Static, so it is fetched by the first spawner whose coroutine reaches this point; later
    /// spawners reuse it.
    /// </summary>
    private static PassengerDirector _passengerDirector;
    private int _spawnedNPCCount = 0;
    private bool _charEnabled = false;

    protected override void onStart()
    {
        StartCoroutine(spawnPassengersDelayed());
        base.onStart();
    }

    protected override void onDestroy()
    {
        if(_charEnabled)
        {
            activePassengerCount -= _spawnedNPCCount;
            _charEnabled = false;
        }
        base.onDestroy();
    }

    private IEnumerator spawnPassengersDelayed()
    {
        // Waits at least one frame, then until the scene loader reports done, before asking the
        // session for its AI director.
        yield return null;
        while(!Registry.sceneLoaderDone)
            yield return null;

        if(_passengerDirector == null)
        {
            _passengerDirector = GARRETRASingleton<GameSessionManager>.inst.getIngameController().aiDirector.getPassengerDirector();
            if (_passengerDirector == null)
            {
                Debug.LogError("No PassengerDirector found!");
                yield break;
            }
        }

        foreach(Transform slot in sittingSlots)
        {
            // Random.value lies in [0,1], so a probability of 0.3 skips roughly seven slots in
            // ten, and a probability of 1 spawns into every slot.
            if(Random.value > Config.data.sittingPassengerSpawningProbability)
                continue;

            GameObject paxModelPrefab = Instantiate(_passengerDirector.sittingPassengerPrefabs.getRandom());
            paxModelPrefab.transform.parent = slot;
            paxModelPrefab.transform.localPosition = Vector3.zero;
            paxModelPrefab.transform.forward = slot.forward;

            ++_spawnedNPCCount;
            // Slots start hidden and not counted; updateObject reveals them later, when the shared
            // budget allows.
            _charEnabled = false;
            slot.gameObject.SetActive(false);
        }
    }

    public override void updateObject(int lodLevel)
    {
        //we need it to be active to spawn the passengers
        if(deactivateOnLODLevel >= 0)
        {
            // The object stays active only while lodLevel is below deactivateOnLODLevel; with a
            // cutoff of 2, levels 0 and 1 keep it active.
            gameObject.SetActive(deactivateOnLODLevel > lodLevel);

            if(_spawnedNPCCount > 0)
            {
                if(GARRETRAFriendSingleton<WeatherSystem>.instance(this).getCurrentWeather() != WeatherSystem.Weather.Rain || !dontSpawnWhenRain)
                {
                    // Example: a limit of 10, 8 passengers already active and 3 here gives 11, so
                    // these slots stay hidden until other spawners release their count.
                    if(deactivateOnLODLevel > lodLevel && activePassengerCount + _spawnedNPCCount <= _passengerDirector.maxSittingPassengersCount && !_charEnabled)
                    {
                        foreach(Transform slot in sittingSlots)
                            slot.gameObject.SetActive(true);
                        activePassengerCount += _spawnedNPCCount;
                        _charEnabled = true;
                    }
                    else if(_charEnabled && deactivateOnLODLevel <= lodLevel)
                    {
                        foreach(Transform slot in sittingSlots)
                            slot.gameObject.SetActive(false);
                        activePassengerCount -= _spawnedNPCCount;
                        _charEnabled = false;
                    }
                }
                else if(_charEnabled && deactivateOnLODLevel <= lodLevel)
                {
                    foreach(Transform slot in sittingSlots)
                        slot.gameObject.SetActive(false);
                    activePassengerCount -= _spawnedNPCCount;
                    _charEnabled = false;
                }
            }
        }
    }
}
