/*
 * Empty marker component, listed in the component menu under Select Parent.
 */
using UnityEngine;

[AddComponentMenu("Select Parent/Always Select My Parent")]
public class AlwaysSelectMyParent : MonoBehaviour { }
