using HeavyDutyInspector;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// component that randomizes the material of an NPC so there's less of the same-looking character.
/// contrary to its name it does not create any new materials, only set a shared one from the material pool
/// </summary>
public class NPCMaterialVariation : GARRETRAMonoBehaviour
{
    // renderer who is supposed to get the new material
    [HideConditional("rendererAutoSelect", false)]
    [SerializeField]
    private Renderer npcRenderer;

    [SerializeField]
    private bool rendererAutoSelect = true;

    // material pool, should be bigger than 1 naturally
    [SerializeField]
    private List<Material> materialPool = new List<Material>();

    protected override void onAwake()
    {
        base.onAwake();
        // find the renderer
        if( rendererAutoSelect || npcRenderer == null )
        {
            // A skinned mesh renderer is preferred over any other renderer.
            npcRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            if( npcRenderer == null )
            {
                npcRenderer = GetComponentInChildren<Renderer>();
            }
        }
        if( npcRenderer != null )
        {
            // get a random material from the list
            npcRenderer.sharedMaterial = materialPool[Random.Range(0, materialPool.Count)];
        }
        else
        {
            Debug.LogWarning("NPC renderer was not found!", this);
        }
    }
}
