/*
 * On Awake, sets the sibling TextMesh's text to the string that Language.Get returns for the
 * configured key.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour {

    public string keyValue;

    public void Awake() {
        LocalizeTextMesh(keyValue);
    }

    /// <summary>
    /// Localizes a text mesh
    /// </summary>
    public void LocalizeTextMesh(string keyValue) {
        // Only a null key is rejected; an empty key is still passed to Language.Get.
        if (keyValue == null) {
            Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + gameObject.name + ")");
            return;
        }
        TextMesh txtMesh = this.gameObject.GetComponent<TextMesh>();
        txtMesh.text = Language.Get(keyValue);
    }
}
