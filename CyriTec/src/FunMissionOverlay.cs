using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for an overlay of a fun mission.
/// </summary>
public abstract class FunMissionOverlay : GARRETRAMonoBehaviour {
    /// <summary>
    /// Called only on the active overlay, with the values the mission built.
    /// </summary>
    public abstract void updateWith(Dictionary<string, string> updateValues);
}
