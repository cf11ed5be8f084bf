/// <summary>
/// Creates mirror camera objects under the owning vehicle, records which mirror positions each one
/// serves, and each frame lets at most one of them render fully. init adds two entries from the
/// serialized prefabs, one covering Left and Center and one covering Right. registerMirrorMesh runs
/// init on first use, so meshes can register before onStart. The coroutine started in onStart then
/// cycles through the entries, and a separate pass renders each mirror once more when the player
/// leaves the cockpit.
/// </summary>
public class VehicleMirrorSystem : GARRETRAMonoBehaviour
{
    [UnityEngine.SerializeField]
    protected VehicleMirror leftCenterMirror;

    [UnityEngine.SerializeField]
    protected VehicleMirror rightMirror;

    private class MirrorInfo
    {
        public VehicleMirror mirror;
        public System.Collections.Generic.List<MirrorType> coversMirrorPos = new System.Collections.Generic.List<MirrorType>();
    }

    private Vehicle _veh;

    private System.Collections.Generic.List<VehicleMirrorSystem.MirrorInfo> _mirrors = new System.Collections.Generic.List<VehicleMirrorSystem.MirrorInfo>(4);

    private int _lastRenderedMirror = -1;

    public VehicleMirror getMirror(MirrorType type)
    {
        // Find returns the first entry whose positions include the type, so if two entries cover
        // the same position the one added earlier wins; null when none does.
        VehicleMirrorSystem.MirrorInfo mirrorInfo = _mirrors.Find((VehicleMirrorSystem.MirrorInfo x) => x.coversMirrorPos.Contains(type));
        if (mirrorInfo == null)
        {
            return null;
        }
        return mirrorInfo.mirror;
    }

    public UnityEngine.MeshRenderer getMirrorMesh(MirrorType type)
    {
        VehicleMirror mirror = getMirror(type);
        if (mirror == null)
        {
            return null;
        }
        return mirror.getMirrorMesh(type);
    }

    protected void init()
    {
        _veh = GetComponentInParent<Vehicle>();
        // The listener is keyed to the player's GameObject, and onDisable removes it with the same
        // key.
        if (Registry.player)
        {
            Messenger<UnityEngine.GameObject>.AddListener(SoundEvent.onLeaveCockpit, Registry.player.gameObject, onDriverExitVehicle);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Registry.player was null!");
        }
        addMirrorCamera(leftCenterMirror, new MirrorType[2]
        {
            MirrorType.Left,
            MirrorType.Center
        });
        addMirrorCamera(rightMirror, new MirrorType[1] { MirrorType.Right });
    }

    protected override void onStart()
    {
        base.onStart();
        StartCoroutine(updateAndRenderCo());
    }

    protected override void onDisable()
    {
        if (Registry.player)
        {
            Messenger<UnityEngine.GameObject>.RemoveListener(SoundEvent.onLeaveCockpit, Registry.player.gameObject, onDriverExitVehicle);
        }
        base.onDisable();
    }

    private VehicleMirrorSystem.MirrorInfo addMirrorCamera(VehicleMirror prefab, MirrorType[] forMirrorPos)
    {
        // The copy is made at the origin and then parented with zeroed local position and
        // rotation, so it sits at the vehicle's own origin.
        UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(prefab.gameObject, Vector.Zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
        gameObject.transform.parent = _veh.transform;
        gameObject.transform.localPosition = Vector.Zero;
        gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
        VehicleMirrorSystem.MirrorInfo mirrorInfo = new VehicleMirrorSystem.MirrorInfo();
        mirrorInfo.mirror = gameObject.GetComponent<VehicleMirror>();
        mirrorInfo.coversMirrorPos.AddRange(forMirrorPos);
        _mirrors.Add(mirrorInfo);
        return mirrorInfo;
    }

    public void registerMirrorMesh(UnityEngine.MeshRenderer mirrorMesh, MirrorType mirrorPos)
    {
        if (!(mirrorMesh == null))
        {
            // The first registration builds the mirror list and sets _veh; later ones reuse it.
            if (_mirrors.Count <= 0)
            {
                init();
            }
            int mirrorIndex = HelperFunctions.FindIndexOf(_mirrors, (VehicleMirrorSystem.MirrorInfo x) => x.coversMirrorPos.Contains(mirrorPos));
            if (mirrorIndex < 0)
            {
                UnityEngine.Debug.LogError("No mirror could have been found for this mirror position!", base.gameObject);
            }
            else
            {
                _mirrors[mirrorIndex].mirror.addMirrorRenderer(mirrorMesh, mirrorPos);
            }
        }
    }

    private System.Collections.IEnumerator updateAndRenderCo()
    {
        // If nothing ran init before start, _veh is null and the loop never starts, so no mirror
        // is ever updated.
        if (_veh == null)
        {
            yield break;
        }
        yield return new UnityEngine.WaitForEndOfFrame();
        while (true)
        {
            yield return new UnityEngine.WaitForEndOfFrame();
            int mirrorToRender = -1;
            for (int i = 0; i < _mirrors.Count; i++)
            {
                // The scan starts just after the last rendered entry. With 2 entries and
                // _lastRenderedMirror 0, i=0 gives 1 and i=1 gives 0, so the other mirror gets the
                // first chance. With -1 the scan starts at 0.
                int mirrorIndex = (_lastRenderedMirror + i + 1) % _mirrors.Count;
                if (_mirrors[mirrorIndex] != null && !(_mirrors[mirrorIndex].mirror == null))
                {
                    if (mirrorToRender < 0 && _mirrors[mirrorIndex].mirror.shouldRender())
                    {
                        mirrorToRender = mirrorIndex;
                    }
                    // Every valid mirror gets update(false), the chosen one included; only the
                    // chosen one then gets update(true) after the loop.
                    _mirrors[mirrorIndex].mirror.update(false);
                }
            }
            // When no mirror asked to render, this resets to -1, so the next scan starts at index
            // 0.
            _lastRenderedMirror = mirrorToRender;
            if (mirrorToRender != -1)
            {
                _mirrors[mirrorToRender].mirror.update(true);
            }
        }
    }

    private void onDriverExitVehicle(UnityEngine.GameObject go)
    {
        if (!CustomSettings.data.alwaysUpdateVehicleMirrors)
        {
            StartCoroutine(forceUpdateWithoutDriverCo());
        }
    }

    private System.Collections.IEnumerator forceUpdateWithoutDriverCo()
    {
        foreach (MirrorInfo item in _mirrors)
        {
            // Waiting before each mirror spreads these renders over successive frames, one mirror
            // per frame.
            yield return new UnityEngine.WaitForEndOfFrame();
            item.mirror.renderWithoutDriver();
        }
    }
}
