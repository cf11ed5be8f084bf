/*
 * Holds editable annotation text and a position offset for a GameObject; no behaviour is defined
 * here.
 */
using UnityEngine;

public class GARRETRAAnnotation : GARRETRAMonoBehaviour {

	[Multiline]
	public string annotation = string.Empty;
	[Multiline]
	public string additionalText;

	public Vector3 offset = Vector.Zero;

	static GUIStyle annotationStyle;
}
