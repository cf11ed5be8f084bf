/*
 * Every frame, after all Update calls, centers the map state on the player's x and z position.
 */
using UnityEngine;

public class AutoCenterMap : GARRETRAMonoBehaviour
{
    [SerializeField] private BasicMenuMapState _mapState;
    
    private void LateUpdate()
    {
        var pos = Registry.player.getPosition();
        var vePos = new Vector2(pos.x, pos.z);
        _mapState.centerOnPosition(vePos);
    }
}
