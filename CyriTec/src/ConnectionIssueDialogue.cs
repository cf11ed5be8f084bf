using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * Dialogue with a title, a text field and buttons to retry or to close the company.
 */
public class ConnectionIssueDialogue : BasicDialogue {
  [SerializeField]
  private CyriTec.UIButton retryButton;

  [SerializeField]
  private CyriTec.UIButton closeCompanyButton;

  [SerializeField]
  private Text titleTextDisplay;

  [SerializeField]
  private Text dialogueTextDisplay;

  private Action<DialogueResult> _resultCallback;

  protected override void onAwake() {
    base.onAwake();
    retryButton.registerOnInput(retryButtonClicked);
    closeCompanyButton.registerOnInput(onCloseCompanyPress);
  }

  /**
     * Sets up this instance to render the specified strings.
     * @param titleText the title text.
     * @param contentText the content text.
     */
  public void setup(string titleText, string contentText) {
    titleTextDisplay.text = titleText;
    dialogueTextDisplay.text = contentText;
  }

  /// <summary>
  /// Closing with the X button or the close key counts as Retry.
  /// </summary>
  protected override void onClosePress(byte value) {
    retryButtonClicked(value);
  }

  /// <summary>
  /// Public so DialogueManager can auto-close the dialogue. The byte value is ignored.
  /// </summary>
  public void retryButtonClicked(byte value) {
    if (_resultCallback != null) {
      _resultCallback(DialogueResult.Retry);
    }

    // Cleared after one answer, so further presses do nothing until callbacks are registered
    // again.
    _resultCallback = null;
  }

  private void onCloseCompanyPress(byte value) {
    if (_resultCallback != null) {
      _resultCallback(DialogueResult.CloseCompany);
    }

    _resultCallback = null;
  }

  public void registerOnResult(Action<DialogueResult> c) {
    _resultCallback += c;
  }

  public void unregisterOnResult(Action<DialogueResult> c) {
    _resultCallback -= c;
  }

  public enum DialogueResult {
    Retry,
    CloseCompany,
    ResultCancel = Retry
  }
}
