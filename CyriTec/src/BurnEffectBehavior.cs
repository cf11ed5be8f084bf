/*
 * Burns an object away once the base class starts burning. The burnAway coroutine first spawns an
 * optional start prefab and a particle effect and sends "onBurnAwayStart" through Messenger. After
 * initialBurnDelay it turns off shadows, toggles the listed objects and spawns prefabs. It then
 * animates the "_BurnProgress" material float from 0 to 1 over burnAwayTime, stops the particles,
 * waits delayBeforeDestruction and destroys the target objects. hasBurnedOut reads
 * _burningStartTime, which the coroutine sets on its first step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurnEffectBehavior : BurnableObject
{
    public float initialBurnDelay = 0.0f;
    public List<GameObject> instantiatePrefabsAfterInitialDelay;
    public List<GameObject> activateObjectsAfterInitialDelay;

    public float burnAwayTime = 2.0f;
    /// <summary>
    /// Shapes the fade curve: progress is the elapsed fraction raised to this power, so values
    /// above 1 start slowly and speed up at the end.
    /// </summary>
    public float burnAwayExponent = 3.0f;
    public List<Renderer> burningMeshes = new List<Renderer>();

    public List<GameObject> disableAfterInitialDelay = new List<GameObject>();

    // prefab is instantiated when burning starts
    public GameObject burnStartPrefab;

    // particle effect prefab; is played until object gets destroyed through burning
    public GameObject burnParticleEffectPrefab;

    // an object that is destroyed after the burning is completed
    public GameObject destroyGameObjectAfterBurn;

    // delay between burning and destruction of the GameObjects
    public float delayBeforeDestruction = 2.0f;

    public bool destroySelfAfterBurn = true;

    /// <summary>
    /// A value of -1 means burning has not started, which keeps hasBurnedOut false.
    /// </summary>
    private float _burningStartTime = -1;



    /// <summary>
    /// Counts from the coroutine's start, so initialBurnDelay falls inside the window. For example,
    /// a start at 10 s with burnAwayTime 2 reports true after 12 s.
    /// </summary>
    public override bool hasBurnedOut() {
        return _burningStartTime > 0 && (_burningStartTime + burnAwayTime) < Time.time;
    }

    protected override void onAwake() {
        // Stepping i back after RemoveAt makes the loop recheck the element that shifted into the
        // freed slot.
        for (int i = 0; i < burningMeshes.Count; i++) {
            if (burningMeshes[i] == null) {
                burningMeshes.RemoveAt(i);
                --i;
            }
        }

        // If no usable renderer was assigned, the object's own Renderer is used instead.
        if (burningMeshes.Count <= 0 && GetComponent<Renderer>() != null) {
            burningMeshes.Add(GetComponent<Renderer>());
        }
    }

    protected override void initBurning() {
        // The coroutine is started by its string name, so renaming burnAway would silently stop it
        // from running.
        StartCoroutine("burnAway");
    }

    private IEnumerator burnAway() {
        _burningStartTime = Time.time;

        if (burnStartPrefab != null) {
            ObjectPoolController.Instantiate(burnStartPrefab, transform.position, transform.rotation);
        }

        ParticleSystem effectSys = null;
        if (burnParticleEffectPrefab != null) {
            GameObject go = ObjectPoolController.Instantiate(burnParticleEffectPrefab, transform.position, transform.rotation);
            effectSys = go.GetComponentInChildren<ParticleSystem>();
            if (effectSys != null) {
                effectSys.Play(true);
            }
        }

        Messenger<GameObject>.Invoke("onBurnAwayStart", gameObject, gameObject);

        yield return new WaitForSeconds(initialBurnDelay);
        foreach (Renderer rend in burningMeshes) {
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        foreach (GameObject go in disableAfterInitialDelay) {
            if (go != null) {
                go.SetActive(false);
            }
        }
        foreach (GameObject obj in activateObjectsAfterInitialDelay) {
            if (obj != null) {
               
                obj.SetActive(true);
                
            }
        }
        foreach (GameObject obj in instantiatePrefabsAfterInitialDelay) {
            if (obj != null) {
                GameObject inst = ObjectPoolController.Instantiate(obj);
                inst.transform.position = gameObject.transform.position;
                inst.transform.rotation = gameObject.transform.rotation;
            }
        }

        // The fade timer starts after the initial delay, not at burning start.
        float startTime = Time.time;
        while (Time.time < (startTime + burnAwayTime)) {
            float delta = Mathf.Clamp01((Time.time - startTime) / burnAwayTime);
            
            // Example with exponent 3: halfway through, delta is 0.5 and progress is 0.125.
            float progress = Mathf.Pow(delta, burnAwayExponent);
            foreach (Renderer rend in burningMeshes) {
                // Renderer.material gives each renderer its own material instance, so other
                // objects sharing the material are not affected.
                rend.material.SetFloat("_BurnProgress", progress);
            }

            yield return null;
        }

        // The loop exits before delta reaches 1, so the final value is set explicitly.
        foreach (Renderer rend in burningMeshes) {
            rend.material.SetFloat("_BurnProgress", 1.0f);
        }

        if (effectSys != null) {
            effectSys.Stop(true);
        }

        yield return new WaitForSeconds(delayBeforeDestruction);

        if (destroyGameObjectAfterBurn != null) {
            ObjectPoolController.Destroy(destroyGameObjectAfterBurn);
        }

        if (destroySelfAfterBurn) {
            ObjectPoolController.Destroy(gameObject);
        }
    }
}
