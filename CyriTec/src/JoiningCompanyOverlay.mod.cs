using UnityEngine;

/// <summary>
/// Has no members; all behaviour comes from GARRETRAMonoBehaviour.
/// </summary>
public class JoiningCompanyOverlay : GARRETRAMonoBehaviour {

}
