/*
 * Shows the company blackboard as a chat list and posts the text typed by the player. On enter it
 * hooks the post button and input submit, builds the list and scrolls to the bottom; on leave it
 * unhooks them. Update polls every frame for the Enter key and compares the newest blackboard line
 * with the one cached at the last rebuild, so messages from others appear without a callback.
 * Posting runs as a coroutine that waits for the company to accept the message and then rebuilds
 * the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using CyriTec;

public class OnlineMenuChatState : BasicMenuState, GARRETRAFriendSingleton<Company>.Friend, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField]
    private InputField chatInput;

    [SerializeField]
    private UIInputField inputField;

    [SerializeField]
    private UIButton btnPost;

    [SerializeField]
    private ScrollRect billboardScrollRect;

    [SerializeField]
    private Transform billboardListTransform;

    [SerializeField]
    private GameObject billboardEntryPrefab;

    private Company.CompanyData.BlackboardLine _newestBlackboardLine;

    private List<GameObject> _goEntries = new List<GameObject>();

    #region BasicMenuState Implementation
    protected override void onEnter()
    {
        btnPost.registerOnInput(btnPostPressed);
        inputField.registerOnSubmit(onSubmit);

        updateBlackboardMessages();

        billboardScrollRect.verticalNormalizedPosition = 0;
    }

    protected override void onLeave()
    {
        btnPost.unregisterOnInput(btnPostPressed);
        inputField.unregisterOnSubmit(onSubmit);
    }
    #endregion


    #region listener functions and update
    void btnPostPressed(byte data)
    {
        postMessage();
    }

    void onSubmit(UnityEngine.EventSystems.BaseEventData data)
    {
        postMessage();
    }

    protected void Update()
    {
        // Enter or keypad Enter posts, plays the post button's sound if it has one, and returns
        // focus to the input field so the player can keep typing.
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter))
        {
            postMessage();

            UIButtonSound buttonSound = btnPost.GetComponent<UIButtonSound>();
            if (buttonSound != null)
            {
                btnPost.GetComponent<UIButtonSound>().playButtonSound();
            }
            
            inputField.Element.Select();
            inputField.Element.ActivateInputField();
        }

        // Any change of the newest line, including a new one from another player, triggers a full
        // rebuild.
        var last = HelperFunctions.last(GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().blackboardLines, true);
        if(last != _newestBlackboardLine)
        {
            updateBlackboardMessages();
        }
    }
    #endregion

    #region chat implementation
    public class ChatEntry
    {
        public string steamName;
        public string msg;
    }

    void postMessage()
    {
        // Newlines are stripped, and a message that is then empty is not sent.
        string msg = chatInput.text.Replace("\n", string.Empty);
        if (string.IsNullOrEmpty(msg))
        {
            return;
        }
        StartCoroutine(postMessageCo(msg));
        // The field is cleared at once, before the coroutine has finished posting.
        chatInput.text = string.Empty;
    }

    IEnumerator postMessageCo(string message)
    {
        yield return GARRETRAFriendSingleton<Company>.instance(this).postToBlackboard(message);

        updateBlackboardMessages();
    }

    void updateBlackboardMessages()
    {
        // The newest line is cached before the online check so the Update comparison settles even
        // when the list is not rebuilt.
        _newestBlackboardLine = HelperFunctions.last(GARRETRAFriendSingleton<Company>.instance(this).getCompanyData().blackboardLines);

        // When the company is not shared and online, the existing entries stay as they were.
        if (!GARRETRAFriendSingleton<Company>.instance(this).isSharedAndOnline()) return;

        var messages = GARRETRAFriendSingleton<Company>.instance(this).getCompanyMessagesWithSteamNames();

        if (messages == null)
            return;

        if (billboardEntryPrefab == null)
        {
            Debug.LogWarning("EntryPrefab not set!");
            return;
        }

        // Old entries are destroyed only once a message list is in hand, so a null result leaves
        // the list intact.
        foreach (var go in _goEntries)
        {
            Destroy(go);
        }

        _goEntries.Clear();

        // An empty message list leaves the board empty after clearing.
        if (messages.Count == 0)
        {
            return;
        }

        GameObject entry = null;
        foreach (var msg in messages)
        {
            if (msg == null)
                continue;

            entry = Instantiate(billboardEntryPrefab);

            if (entry == null)
            {
                Debug.LogError("Something went wrong when instantiating BusEntry!");
                continue;
            }

            // Passing false keeps the prefab's local layout under the list parent.
            entry.transform.SetParent(billboardListTransform, false);
            ChatUIEntry busEntryScript = entry.GetComponent<ChatUIEntry>();
            busEntryScript.fill(msg);
            _goEntries.Add(entry);
        }
    }
    #endregion
}
