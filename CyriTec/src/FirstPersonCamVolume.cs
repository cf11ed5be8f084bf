/*
 * Keeps one static map, shared by every volume, from each volume to the number of times the
 * player's collider has registered in it. Other code can then ask whether the player is in any
 * volume and which one. An entry is added or incremented on register, decremented on unregister,
 * and removed when it reaches zero or when the volume is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstPersonCamVolume : ColliderFinder
{
    // static tracker of which volumes the player is inside of
    private static Dictionary<FirstPersonCamVolume, int> _playersInVolume = new Dictionary<FirstPersonCamVolume, int>();

    public static int getPlayerCountInVolume(FirstPersonCamVolume v)
    {
        int count;
        if (!_playersInVolume.TryGetValue(v, out count))
            return 0;
        return count;
    }

    public static bool isPlayerInAnyVolume()
    {
        return _playersInVolume.Count > 0;
    }

    public static FirstPersonCamVolume getVolumeOfPlayer()
    {
        FirstPersonCamVolume volume = null;
        // The null test skips keys whose Unity object has been destroyed. With several volumes,
        // the one returned follows dictionary order, not nearness.
        if (isPlayerInAnyVolume())
            foreach (var v in _playersInVolume.Keys)
                if (v != null)
                {
                    volume = v;
                    break;
                }

        return volume;
    }

    protected override bool checkCondition(Collider coll)
    {
        if (!base.checkCondition(coll))
            return false;

        return coll.gameObject == Registry.player.gameObject;
    }

    protected override void onRegisterObject(Collider coll)
    {
        base.onRegisterObject(coll);

        int count;
        if (!_playersInVolume.TryGetValue(this, out count))
            count = 0;
        _playersInVolume[this] = count + 1;
    }

    protected override void onUnregisterObject(UnityEngine.GameObject coll)
    {
        base.onUnregisterObject(coll);

        // Expects an earlier register for this volume; without one, the indexer throws
        // KeyNotFoundException.
        int count = _playersInVolume[this];
        count--;
        if (count <= 0)
            _playersInVolume.Remove(this);
        else
            _playersInVolume[this] = count;
    }

    protected override void onDestroy()
    {
        base.onDestroy();

        _playersInVolume.Remove(this);
    }
}
