/*
 * Splits an instance budget across child GameObjects, each holding an MIRenderer whose merged mesh
 * contains many copies of the base mesh. init runs once, from onAwake when a base mesh is set in
 * the inspector or from setupAndInit otherwise; a second call only logs an error. It fixes the
 * square position-texture resolution that the updater components read when they start. Each Update
 * then runs the registered material callbacks, binds the latest position texture from
 * setPositionTexture, and refreshes the instancing parameters when the active count has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MIInstancer : GARRETRAMonoBehaviour
{
    /// <summary>
    /// The number of instances the shader is told to use, as opposed to the capacity set by init.
    /// </summary>
    public int instanceCount = 1;

    [SerializeField]
    private Mesh baseMesh;

    [SerializeField]
    private Material material;

    [SerializeField]
    private int maxInstanceCount = 10000;

    public Vector3 spawnPosition = Vector.Zero;


    //
    // End Public -- Begin Private
    //

    [SerializeField]
    private float maxInstanceDistance = 100.0f;

    private List<MIRenderer> _renderer = new List<MIRenderer>(8);
    private Texture _positionTexture;

    private int _lastFrameInstanceCount = -1;
    private int _positionTexRes;
    private bool _initialized = false;

    /// <summary>
    /// Called from Update with the shared material before the position texture is bound.
    /// </summary>
    private Action<Material> _materialUpdateCallback;



    public void registerMaterialUpdateCallback(Action<Material> c)
    {
        _materialUpdateCallback += c;
    }
    public void unregisterMaterialUpdateCallback(Action<Material> c)
    {
        _materialUpdateCallback -= c;
    }


    public Texture getPositionTexture()
    {
        return _positionTexture;
    }
    public void setPositionTexture(Texture tex)
    {
        _positionTexture = tex;
    }

    public int getMaxInstanceCount()
    {
        return maxInstanceCount;
    }
    public float getMaxInstanceDistance()
    {
        return maxInstanceDistance;
    }
    public int getPositionTexResolution()
    {
        return _positionTexRes;
    }
    public Material getMaterial()
    {
        return material;
    }


    /// <summary>
    /// A null argument means identity, so each renderer draws with its model-to-world matrix only.
    /// </summary>
    public void drawMeshNow(Nullable<Matrix4x4> viewProjection = null)
    {
        Matrix4x4 vp = (viewProjection != null ? viewProjection.Value : Matrix4x4.identity);

        for (int i = 0; i < _renderer.Count; i++)
            _renderer[i].drawMeshNow(vp);
    }


    public int getActiveInstanceCount()
    {
        return instanceCount;
    }
    public void setInstancingParam(Material m)
    {
        // x carries the active instance count and y the texture resolution; the two-argument
        // Vector4 constructor leaves z and w at zero.
        m.SetVector("_InstancingParam", new Vector4(instanceCount, getPositionTexResolution()));
    }


    protected override void onAwake()
    {
        base.onAwake();
        init();
    }

    public void setupAndInit(Mesh instanceMesh, Material renderMaterial, int maxInstCount, float maxInstDistance)
    {
        baseMesh = instanceMesh;
        material = renderMaterial;
        maxInstanceCount = maxInstCount;
        maxInstanceDistance = maxInstDistance;
        init();
    }
    private void init()
    {
        // Without a base mesh nothing is built and _initialized stays false, so a later
        // setupAndInit can still build the renderers.
        if (baseMesh == null)
            return;
        if (_initialized)
        {
            Debug.LogError("Reusage of an already initialized MIInstancer is currently not supported. Create a new one!", this.gameObject);
            return;
        }


        // Check upper limits of instancing count: Unity wont allow more than 65000 vertices in a single mesh.
        if (maxInstanceCount < MIRenderer.getMaxInstanceCountPerRenderer(baseMesh))
        {
            // Raises the budget to at least one renderer's capacity, so rendererCount below is
            // never zero.
            maxInstanceCount = MIRenderer.getMaxInstanceCountPerRenderer(baseMesh);
        }

        // Example: a 24-vertex mesh gives 65000/24 = 2708 per renderer; a budget of 10000 gives
        // ceil(3.69) = 4 renderers, and the next line raises the budget to 10832.
        int rendererCount = Mathf.CeilToInt((float)maxInstanceCount / (float)MIRenderer.getMaxInstanceCountPerRenderer(baseMesh));

        // Adjust instances to fit renderer evenly
        maxInstanceCount = rendererCount * MIRenderer.getMaxInstanceCountPerRenderer(baseMesh);

        // Continuing the example: sqrt(10832) ≈ 104.1, rounded up to 105, then to the next power
        // of two, 128, which gives 16384 texels for 10832 instances.
        _positionTexRes = Mathf.NextPowerOfTwo(Mathf.CeilToInt(Mathf.Sqrt(maxInstanceCount)));


        // Running total of instances already assigned, so each renderer's instance IDs continue
        // where the previous one stopped, for example 0–2707 and then 2708–5415.
        int offset = 0;
        for (int i = 0; i < rendererCount; i++)
        {
            // Each child has an identity local transform and the instancer's layer, so it follows
            // this object and is drawn by the same cameras.
            GameObject go = new GameObject(name + "_Renderer_" + i);
            go.transform.parent = transform;
            go.transform.localPosition = Vector.Zero;
            go.transform.localRotation = Vector.IdentityQuat;
            go.transform.localScale = Vector.One;
            go.layer = gameObject.layer;

            MIRenderer r = go.AddComponent<MIRenderer>();
            // init returns how many instances that renderer took, which moves the offset forward.
            offset += r.init(baseMesh, material, offset, _positionTexRes, maxInstanceDistance);
            _renderer.Add(r);
        }

        _initialized = true;
    }


    protected void OnValidate()
    {
        // These editor clamps keep both counts from going negative.
        instanceCount = Mathf.Max(0, instanceCount);
        maxInstanceCount = Mathf.Max(0, maxInstanceCount);
    }

    protected void Update()
    {
        if (!_initialized)
            return;

        if (_materialUpdateCallback != null)
            GARRETRADelegateExecutor.Execute(_materialUpdateCallback, material);


        // Bound every frame because the position updater swaps between two textures; the
        // instancing parameters are only re-sent when the count changes.
        material.SetTexture("_PositionTex", _positionTexture);
        if (_lastFrameInstanceCount != instanceCount)
            setInstancingParam(material);

        _lastFrameInstanceCount = instanceCount;
    }
}
