/*
 * Fills one chat row with a name and a message, and sizes the row to the message's line count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatUIEntry : GARRETRAMonoBehaviour
{
    [SerializeField] private Text steamNameText;
    [SerializeField] private Text messageText;
    [SerializeField] private float heightPerLine = 30f;

    public void fill(Pair<string, string> entry)
    {
        steamNameText.text = entry.first;
        messageText.text = entry.second;

        var layoutElement = GetComponent<LayoutElement>();
        if (layoutElement != null)
        {
            // Rebuilding the canvases first updates lineCount; three lines at 30 give a minHeight
            // of 90.
            Canvas.ForceUpdateCanvases();
            layoutElement.minHeight = messageText.cachedTextGenerator.lineCount * heightPerLine;
        }
    }
}
