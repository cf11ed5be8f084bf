/*
 * Builds a decal mesh by clipping nearby mesh triangles against this object's unit cube and puts
 * it in its own MeshFilter. updateDecal takes candidates from the explicit targetRenderer list or
 * from a scene-wide cache shared by all projectors. It filters them by bounds, transparency and
 * facing angle, clips each triangle in local space, merges equal vertices and derives UVs from x
 * and z. The shared cache rescans at most every ten seconds unless forced, and a projector that
 * awakes in a new level forces the next rescan.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[SelectionBase]
[AddComponentMenu("selrolix-studios/Other/GARRETRA Decal Projector")]
public class GARRETRADecalProjector : GARRETRAMonoBehaviour {

    #region MeshInfo Class
    /// <summary>
    /// Lazily caches one renderer's world-space vertices and triangle indices. They are computed on
    /// first access and then kept for the life of the instance, like the bounds taken in the
    /// constructor.
    /// </summary>
    private class MeshInfo
    {
        private Mesh _mesh;
        private Transform _trans;
        private bool _cacheValid = false;
        private Vector3[] _worldVertices = null;
        private int[] _indices = null;

        public MeshInfo(MeshFilter filter, MeshRenderer renderer, bool transparent)
        {
            _mesh = filter.sharedMesh;
            _trans = filter.transform;
            isTransparent = transparent;

            // Bounds are captured once here and serve the broad-phase overlap test in updateDecal.
            worldBounds = renderer.bounds;
        }

        public bool isTransparent
        {
            get;
            private set;
        }

        private void cacheValues()
        {
            // If the mesh or transform has been destroyed, both arrays become null and the cache
            // still counts as valid. updateDecal therefore checks getWorldVertices for null.
            if (_mesh && _trans)
            {
                // Mesh.vertices returns a new array on each access, so it is read once here and
                // then transformed point by point.
                Vector3[] verts = _mesh.vertices;
                _worldVertices = new Vector3[verts.Length];
                for (int i = 0; i < verts.Length; i++)
                    _worldVertices[i] = _trans.TransformPoint(verts[i]);
                _indices = _mesh.triangles;
            }
            else
            {
                _worldVertices = null;
                _indices = null;
            }

            _cacheValid = true;
        }

        public Bounds worldBounds
        {
            get;
            private set;
        }

        public Vector3[] getWorldVertices()
        {
            if (!_cacheValid)
                cacheValues();
            return _worldVertices;
        }

        public int[] getIndices()
        {
            if (!_cacheValid)
                cacheValues();
            return _indices;
        }
    }

    #endregion

    /// <summary>
    /// Materials with a render queue at or above this (the AlphaTest queue) count as transparent or
    /// cutout.
    /// </summary>
    private const int minTransparentRenderQueue = 2450;
    /// <summary>
    /// Seconds of real time between automatic rescans of the scene's renderers.
    /// </summary>
    private const float autoMeshQueryInterval = 10;
    private const float posChangeUpdateInterval = 0.5f;

    [SerializeField]
    [Tooltip("If this is true, the decal will update on Awake. Otherwise, it only updates in the editor.")]
    private bool updateOnAwake = false;

    [Tooltip("Also take into account transparent/cutout meshes when looking for projection targets.")]
    [SerializeField]
    private bool projectOntoTransparent = false;

    private List<MeshInfo> _targetMeshInfos;

    private Transform _trans;
    private MeshRenderer _renderer;
    private MeshFilter _meshFilter;
    private bool _prevSelectedAndUpdated = false;
    
    [Tooltip("Use this to set up texture tiling for effective material reuse.")]
    [SerializeField]
    private Vector2 tiling = Vector.One2;

	[Tooltip("Use this to set up texture tiling for effective material reuse.")]
	[SerializeField]
    private Vector2 offset = Vector.Zero2;

    [Tooltip("Define the vertical offset of the decal to the surface.")]
    [SerializeField]
    private float offsetToSurface = 0.02f;

    [SerializeField]
    [Range(0, 180)]
    private float maxProjectionAngle = 50;
    
    [SerializeField]
    private List<MeshRenderer> targetRenderer = 
        new List<MeshRenderer>();

    private Vector3 _lastUpdatePos = Vector.Zero;
    private Quaternion _lastUpdateRot = Quaternion.identity;
    private Vector3 _lastScale = Vector.One;
    private float _lastUpdateProjAngle = -1;

    private Vector2 _lastTiling = Vector.One2;
    private Vector2 _lastOffset = Vector.Zero2;

    private float _nextPosChangeDecalUpdate = -1;

    public bool willUpdateOnAwake()
    {
        return updateOnAwake;
    }

    /// <summary>
    /// Only the generated mesh reference is dropped; the components stay.
    /// </summary>
    public void clear()
    {
        if (_meshFilter)
            _meshFilter.sharedMesh = null;
    }

    public void setMaterial(Material m)
    {
        if (!_renderer)
            return;

        _renderer.sharedMaterial = m;
    }
    
    /// <summary>
    /// Clearing the cached infos makes queryTargetMeshes rebuild, because its count no longer
    /// matches targetRenderer.
    /// </summary>
    public void setTargetRenderer(MeshRenderer targetMesh,
        bool append)
    {
        if (!append)
            targetRenderer.Clear();
        targetRenderer.Add(targetMesh);

        if (_targetMeshInfos != null)
            _targetMeshInfos.Clear();
    }

    protected override void onAwake()
    {
        _trans = transform;
        _renderer = GetComponent<MeshRenderer>();
        _meshFilter = GetComponent<MeshFilter>();
        // Both components must exist, because updateDecal writes to the filter and the renderer
        // without checks.
        if (_renderer == null)
            _renderer = gameObject.AddComponent<MeshRenderer>();
        if (_meshFilter == null)
            _meshFilter = gameObject.AddComponent<MeshFilter>();

        // query meshes
        if (updateOnAwake || !Application.isPlaying)
        {
            // The static cache would otherwise still hold renderers from the previous scene, so a
            // new level name forces the next query to rescan.
            string level = Application.loadedLevelName;
            if (level != _loadedLevel)
            {
				_meshesQueriedOnce = false;
                _loadedLevel = level;
            }
        }
    }

    protected override void onEnable() {
        base.onEnable();
    }
    
    protected override void onStart()
    {
        base.onStart();

        // In play mode the mesh is rebuilt only with updateOnAwake set; otherwise the mesh already
        // stored on the filter is kept.
        if (updateOnAwake || !Application.isPlaying)
        {
            updateDecal();
        }
    }

    protected override void onDisable() {
        base.onDisable();
    }

    private void OnDrawGizmosSelected()
    {
        // Draws the local unit cube, the same volume updateDecal clips against.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector.Zero, Vector.One);
    }

    private void updateSelected()
    {
        Debug.LogError("updateSelected can only be called in the editor!");
    }

    [ContextMenu("Force Query Meshes")]
    void forceQueryMeshes()
    {
        queryMeshes(true);
    }

    /// <summary>
    /// Static state shared by every projector, so one scene scan serves all of them.
    /// </summary>
    private static string _loadedLevel = null;
    private static bool _meshesQueriedOnce = false;
    private static float _nextMeshesQuery = -1;
    private static List<MeshInfo> _allMeshes = new List<MeshInfo>(1024);
    private static List<MeshRenderer> _allMeshRenderer = new List<MeshRenderer>(1024);
    private static List<MeshInfo> queryMeshes(bool force = false)
    {
        // The first query after startup or after a level change is always a full rescan.
        if (!_meshesQueriedOnce) {
			_meshesQueriedOnce = true;
			force = true;
		}

        // Within the interval, the cached list is returned without touching the scene.
        if (!force &&
            Time.realtimeSinceStartup < _nextMeshesQuery)
            return _allMeshes;
        _nextMeshesQuery = Time.realtimeSinceStartup + autoMeshQueryInterval;

        MeshRenderer[] renders = FindObjectsOfType<MeshRenderer>();

        // optimization to avoid reredering meshes all the time
        if (!force && 
            renders.Length > 1 &&
            renders.Length == _allMeshRenderer.Count)
        {
            // check a few values
            bool different = false;
            // The cheap change check compares only indices 1, 2, 4, 8 and so on, e.g. 10 renderers
            // compare 1, 2, 4 and 8. If all match and the count is the same, the old list is kept.
            for (int i = 1; i < renders.Length; i *= 2)
            {
                if (_allMeshRenderer[i] != renders[i])
                {
                    different = true;
                    break;
                }
            }

            if (!different)
                return _allMeshes;
        }

        // validate
        _allMeshRenderer.Clear();
        // The snapshot is refreshed before extraction so the next comparison uses this scan.
        _allMeshRenderer.AddRange(renders);

        // query
        _allMeshes.Clear();
        foreach (MeshRenderer mr in _allMeshRenderer)
            extractProjectionMeshInfo(mr, _allMeshes);
        return _allMeshes;
    }

    private static void extractProjectionMeshInfo(MeshRenderer mr, List<MeshInfo> outList)
    {
        if (mr == null || !mr.enabled)
            return;

        MeshFilter filter = mr.GetComponent<MeshFilter>();
        if (filter == null || filter.sharedMesh == null)
            return;

        // exclude ourselves and the GARRETRADecalProjector dummy
        if (mr.GetComponent<GARRETRADecalProjector>() != null)
            return;

        // don't use if we configured this thing not to show
        if (mr.GetComponent<HideRendererOnAwake>() != null)
            return;

        // ignore if not even material..
        if (mr.sharedMaterials == null ||
           mr.sharedMaterials.Length == 0)
            return;

        // determine transparency
        bool transparent = true;
        // A renderer stays transparent only if every non-null material is in the transparent
        // range. One opaque material makes it opaque, and all-null materials leave it transparent.
        foreach (Material m in mr.sharedMaterials)
        {
            if (m == null)
                continue;
            if (m.renderQueue < minTransparentRenderQueue)
            {
                transparent = false;
                break;
            }
        }

        outList.Add(new MeshInfo(filter, mr, transparent));
    }


    [ContextMenu("Copy tiling from material")]
    void copyTilingFromMaterial()
    {
    }

    [ContextMenu("Update All Decals")]
    void updateAllDecals()
    {
        StartCoroutine(slowUpdateAllDecals());
    }

    /// <summary>
    /// Rescans once, then rebuilds one projector per frame to spread the cost. Projectors destroyed
    /// in the meantime fail the null check and are skipped.
    /// </summary>
    System.Collections.IEnumerator slowUpdateAllDecals()
    {
        queryMeshes(true);

        // query
        GARRETRADecalProjector[] allDecals = FindObjectsOfType<GARRETRADecalProjector>();

        // update
        foreach(GARRETRADecalProjector decal in allDecals)
        {
            if (decal)
                decal.updateDecal();
            yield return null;
        }
    }

    [ContextMenu("Update Decal")]
    public void updateDecal()
    {
        // An axis-aligned broad-phase box enclosing the rotated and scaled unit cube. The exact
        // test happens per triangle in local space.
        Bounds projectionBounds = new Bounds(transform.position, Vector3.zero);
        // The bits of c pick each cube corner. For example, c = 5 (binary 101) gives the local
        // corner (0.5, -0.5, 0.5).
        for (int c = 0; c < 8; c++)
            projectionBounds.Encapsulate(transform.TransformPoint(new Vector3((c & 1) - 0.5f, ((c >> 1) & 1) - 0.5f, ((c >> 2) & 1) - 0.5f)));

        // find targets
        using (GARRETRA.TempList<MeshInfo> targetMeshes = GARRETRA.TempList<MeshInfo>.acquire())
        using (GARRETRA.TempOrderedSet<Vector3> vertexList = GARRETRA.TempOrderedSet<Vector3>.acquire())
        using (GARRETRA.TempList<int> indicesList = GARRETRA.TempList<int>.acquire())
        using (GARRETRA.TempList<Vector2> uvList = GARRETRA.TempList<Vector2>.acquire())
        {
            // An explicit target list replaces the scene-wide search entirely.
            List<MeshInfo> allMeshes = targetRenderer.Count > 0 ? queryTargetMeshes() : queryMeshes();

            foreach(MeshInfo target in allMeshes)
            {
                if (!projectOntoTransparent && target.isTransparent)
                    continue;

                // Broad phase only: a target whose world bounds overlap the projection box is kept
                // even if none of its triangles reach the cube.
                if (target.worldBounds.Intersects(projectionBounds))
                    targetMeshes.Add(target);
            }

            // With no candidates, the previous decal mesh is removed rather than left in place.
            if (targetMeshes.Count == 0)
            {
                _meshFilter.sharedMesh = null;
                return;
            }

            // while either segment intersection or removal, we need to know
            // which indices correspond to which vectors
            Vector3[] localVertices = new Vector3[3];
            // Dividing by the y scale makes the lift along local up equal offsetToSurface in world
            // units once the transform scales it. For example, a y scale of 2 with 0.02 gives 0.01
            // locally. A zero y scale gives no lift.
            Vector3 surfaceOffset = HelperFunctions.abs(_trans.lossyScale.y) > 0 ? (Vector.Up * offsetToSurface / _trans.lossyScale.y) : Vector.Zero;

            // A face is kept when the dot product of its normal with the projector's up is at
            // least this cosine. For example, 50 degrees gives about 0.643, and 180 gives -1,
            // which admits every facing.
            float cosMaxProjectionAngle = Mathf.Cos(maxProjectionAngle * Mathf.Deg2Rad);


            using (GARRETRA.TempList<UnityEngine.Vector3> triangleList = GARRETRA.TempList<UnityEngine.Vector3>.acquire())
            using (GARRETRA.TempList<int> triangleIndices = GARRETRA.TempList<int>.acquire()) // indices into triangle list
            using (GARRETRA.TempDictionary<int, int> dic = GARRETRA.TempDictionary<int, int>.acquire()) // first frame vertex id to second frame vertex id
            {
                GARRETRA.GeometryHelper.Triangle t = new GARRETRA.GeometryHelper.Triangle();

                // for each target, find intersecting triangles
                foreach (MeshInfo target in targetMeshes)
                {
                    if (target.getWorldVertices() == null)
                        continue;

                    triangleList.Clear();
                    triangleIndices.Clear();

                    // fo reach target, check all triangles
                    for (int id = 0; id < target.getIndices().Length - 2; id += 3)
                    {
                        Vector3[] triVerts = new Vector3[3];
                        for (int i = 0; i < 3; i++)
                        {
                            int index = target.getIndices()[id + i];
                            triVerts[i] = target.getWorldVertices()[index];
                            // Local coordinates place the projection volume at the unit cube
                            // centred on the origin, which the intersection and clipping helpers
                            // work with.
                            localVertices[i] = _trans.InverseTransformPoint(triVerts[i]);
                        }

                        Vector3 a = triVerts[1] - triVerts[0];
                        Vector3 b = triVerts[2] - triVerts[1];

                        // The normal comes from two edges taken in index order. The facing test
                        // against the projector's world up therefore depends on the triangle's
                        // winding.
                        Vector3 normal = HelperFunctions.cross(a,b).normalized;

                        // check dot product with normal, should be matching up, i.e either 0.70 or 1, if valid

                        if (HelperFunctions.dot(_trans.up, normal) < cosMaxProjectionAngle)
                            continue;

                        // The same triangle object is reused for every triangle and only
                        // reinitialised from the local corners.
                        t.init(localVertices);
                        bool intersects = GARRETRA.GeometryHelper.triangleIntersectsUnitCube(t);
                        if (!intersects)
                            continue;

                        // use clipping algorithm on it
                        GARRETRA.GeometryHelper.cutTriangleInsideUnitCube(t, triangleList, triangleIndices);
                    }

                    // push to vertex list and gather vertices
                    for (int i = 0; i < triangleList.Count; i++)
                    {
                        // Clipped positions are indexed per target, so dic maps them into the
                        // shared vertex set. That set merges equal positions across all targets
                        // before the triangle indices are remapped.
                        Vector3 worldPos = triangleList[i] + surfaceOffset;
                        dic[i] = vertexList.TryAdd(worldPos); // returns position in vertex list
                    }

                    // and add triangles
                    foreach (int index in triangleIndices)
                        indicesList.Add(dic[index]);
                }

                // cube planes are at 0.5,-0.5 so we need to add 0.5 to all coords
                foreach (Vector3 wv in vertexList)
                    uvList.Add(HelperFunctions.scale(HelperFunctions.xz(wv) + Vector.Half2, tiling) + offset);
            }

            // Targets can overlap in bounds yet yield no clipped triangle, so the result can still
            // be empty here.
            if (vertexList.Count == 0)
            {
                _meshFilter.sharedMesh = null;
                return;
            }

            if (vertexList.Count > 65536)
                Debug.Log("Vertex limit reached for decal mesh!");

            // generate mesh
            Mesh mesh = new Mesh();
            mesh.vertices = vertexList.ToArray();
            mesh.triangles = indicesList.ToArray();

            // Every normal points along local up, giving a flat decal regardless of the surface's
            // own normals.
            Vector3[] normals = new Vector3[vertexList.Count];
            for (int i = 0; i < normals.Length; i++)
                normals[i] = Vector.Up;
            mesh.normals = normals;

            mesh.uv = uvList.ToArray();

            mesh.Optimize();

            _meshFilter.sharedMesh = mesh;
            // Passing true releases the CPU-side copy after upload, so the mesh data is no longer
            // readable from script.
            mesh.UploadMeshData(true);

            // optimizations
            _renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }

    /// <summary>
    /// In play mode, cached infos are reused while their count matches targetRenderer; in the
    /// editor they are rebuilt on every call. A null or rejected renderer leaves the count short,
    /// so such a list is rebuilt on every call too.
    /// </summary>
    private List<MeshInfo> queryTargetMeshes()
    {
        if (_targetMeshInfos != null &&
            _targetMeshInfos.Count == targetRenderer.Count &&
            Application.isPlaying)
            return _targetMeshInfos;

        if (_targetMeshInfos != null)
            _targetMeshInfos.Clear();
        else
            _targetMeshInfos = new List<MeshInfo>(targetRenderer.Count);

        foreach (MeshRenderer mr in targetRenderer)
        {
            if (mr == null)
                continue;

            extractProjectionMeshInfo(mr, _targetMeshInfos);
        }

        return _targetMeshInfos;
    }
}
