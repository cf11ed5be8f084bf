using UnityEngine;
using System;

/// <summary>
/// This script will spawn an object prefab in this instance when a collision callback is sent to listenForCollision object.
/// If like this script on an object with collision callbacks and drag -the same- object into the listenForCollision slot it will instantiate the prefab not only once but twice (obviously)
/// </summary>
[AddComponentMenu("selrolix-studios/Utility/Object Spawner On Callback")]
public class ObjectSpawnerOnCallback : GARRETRAMonoBehaviour
{
    /// <summary>
    /// Who is listening for the callback message.
    /// </summary>
    public GameObject listenForCallback;

    /// <summary>
    /// Must match the message name that is sent. An empty name is logged as an error, but the
    /// listener is still registered.
    /// </summary>
    public string callbackName = string.Empty;

    /// <summary>
    /// Prefab that will be instantiated.
    /// </summary>
    public GameObject spawnObjPrefab;

    public bool spawnAtCallbackPosition = true;
    public bool spawnWithCallbackRotation = true;
    public bool takeCenterOfMassAsPosition = false;

    public bool spawnAsCallbackChild = false;
    public Transform spawnAsChildOf = null;


    protected override void onAwake()
    {
        if (callbackName == string.Empty)
            Debug.LogError("No callback-name has been specified!", gameObject);

        // callback when this gameobject collides with anything (if this object has attached a collider)
        if (!listenForCallback)
            listenForCallback = gameObject;
        // Registered under the name and object pair. onDestroy removes the same pair, so changing
        // either field at runtime leaves the old registration in place.
        Messenger<GameObject>.AddListener(callbackName, listenForCallback, callback);
    }

    protected override void onStart()
    {
        if (!spawnObjPrefab)
            Debug.LogWarning("There is no spawn object prefab set yet!", gameObject); 
    }

    protected override void onDestroy()
    {
        // unregister callback on destroy
        Messenger<GameObject>.RemoveListener(callbackName, listenForCallback, callback);
    }


    /// <summary>
    /// The callback that spawns the prefab and sets up the position and rotation.
    /// </summary>
    /// <param name="triggerObj"></param>
    public void callback(GameObject triggerObj)
    {
        // Without a prefab a callback spawns nothing.
        if (!spawnObjPrefab)
            return;

        // Position comes from the prefab when not spawning at the callback. Otherwise it is the
        // Rigidbody's world center of mass when requested and present, else the trigger's
        // position.
        Vector3 pos = (!spawnAtCallbackPosition) ? spawnObjPrefab.transform.position : ((takeCenterOfMassAsPosition && triggerObj.GetComponent<Rigidbody>()) ? triggerObj.GetComponent<Rigidbody>().worldCenterOfMass : triggerObj.transform.position);
        Quaternion rot = (!spawnWithCallbackRotation) ? spawnObjPrefab.transform.rotation : triggerObj.transform.rotation;
        
        GameObject spawnnedObj = (GameObject)ObjectPoolController.Instantiate(spawnObjPrefab, pos, rot);
        // spawnAsChildOf takes precedence over spawnAsCallbackChild. Assigning parent keeps the
        // spawned world pose.
        if (spawnAsChildOf != null)
            spawnnedObj.transform.parent = spawnAsChildOf;
        else if (spawnAsCallbackChild)
            spawnnedObj.transform.parent = triggerObj.transform;
    }
}
