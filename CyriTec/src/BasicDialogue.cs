using JetBrains.Annotations;
using UnityEngine;

/**
 * Basis dafür, wie in DRS Dialoge angezeigt werden.
 */
public abstract class BasicDialogue : GARRETRAMonoBehaviour {
  [SerializeField]
  [Tooltip("The close button, should almost always be a small X in the upper-right corner.")]
  protected CyriTec.UIButton closeButton;

  protected abstract void onClosePress(byte value);

  [SerializeField]
  protected KeyCode closeKey = KeyCode.Escape;
  [SerializeField]
  private bool allowExternalClose = true;

  private bool shown;

  /**
     * Called by the {@link DialogueManager}, shows this dialogue.
     */
  public virtual void show() {
    // The IsShown guard keeps the close button handler from being registered twice.
    if (!IsShown) {
      if (closeButton != null) {
        closeButton.registerOnInput(onClosePress);
      }

      gameObject.SetActive(true);
      shown = true;
    }
  }

  public bool IsShown => shown;

  /**
     * Called by the {@link DialogueManager}, hides this dialogue.
     */
  public virtual void hide() {
    if (IsShown) {
      if (closeButton != null) {
        closeButton.unregisterOnInput(onClosePress);
      }

      gameObject.SetActive(false);
      shown = false;
    }
  }

  /// <summary>
  /// Runs only while the object is active. Setting closeKey to KeyCode.None disables the key.
  /// </summary>
  protected virtual void Update() {
    if (closeKey != KeyCode.None && Input.GetKeyDown(closeKey)) {
      onClosePress(0);
    }
  }

  /**
     * Requests the closing of this dialogue.
     * @return whether this dialogue allowed being closed externally.
     */
  public bool requestClose() {
    // When external close is not allowed, nothing happens and false is returned.
    if (allowExternalClose) {
      onClosePress(0);
      return true;
    } else {
      return false;
    }
  }
}
