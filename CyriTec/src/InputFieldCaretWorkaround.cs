/*
 * Sets the pivot of this GameObject's Text rect to a serialized value once, after the first frame
 * ends; logs and stops if no Text is found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldCaretWorkaround : MonoBehaviour
{
    [SerializeField]
    private Vector2 pivotValues = new Vector2(0.5f, 0.5f);

    IEnumerator Start()
    {
        // Defers the change until the first frame has finished.
        yield return new WaitForEndOfFrame();

        Text textField = GetComponent<Text>();
        RectTransform textRect = null;

        if (textField != null)
        {
            textRect = textField.rectTransform;
        }

        if (textRect == null)
        {
            Debug.Log("There was no Text component on this GameObject!", gameObject);
            yield break;
        }

        textRect.pivot = pivotValues;
    }
}
