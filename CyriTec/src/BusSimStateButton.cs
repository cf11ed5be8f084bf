/*
 * Makes a state button flag one network event. It registers with the network manager on start and
 * unregisters on destroy. When the configured event code arrives while the button is unselected,
 * it blinks a notification image and leaves it shown. Pressing the button stops the blink, hides
 * the image and rearms the notification.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BusSimStateButton : CyriTec.StateButton, INetworkListener, GARRETRAFriendSingleton<NetworkManager>.Friend
{
    [SerializeField]
    private NetworkManager.EventCode netEvent = NetworkManager.EventCode.CompanySaved;

    [SerializeField]
    private Image notificationImage;

    private IEnumerator _highlightRoutine;
    private bool _notificationDisplayed;
        
    public void OnEvent(byte eventCode, System.Collections.Generic.Dictionary<byte, object> eventData)
    {
        // Only the first matching event counts until the next press; later ones are ignored while
        // _notificationDisplayed stays true.
        if (eventCode == (byte) netEvent && !isSelected && !_notificationDisplayed)
        {
            if (_highlightRoutine != null)
            {
                StopCoroutine(_highlightRoutine);
            }

            _highlightRoutine = highlightRoutine();
            StartCoroutine(_highlightRoutine);

            _notificationDisplayed = true;
        }
    }

    /// <summary>
    /// Runs two cycles of a 0.5 wait on and a 0.3 wait off, then leaves the image visible.
    /// </summary>
    IEnumerator highlightRoutine()
    {
        for (int i = 0; i < 2; i++)
        {
            notificationImage.enabled = true;

            yield return WaitForSecondsRT(0.5f);

            notificationImage.enabled = false;

            yield return WaitForSecondsRT(0.3f);
        }

        notificationImage.enabled = true;
    }

    protected override void onStart()
    {
        NetworkManager.instance<BusSimStateButton>(this).addListener(this);

        notificationImage.enabled = false;
    }

    protected override void onDestroy()
    {
        NetworkManager.instance<BusSimStateButton>(this).removeListener(this);
    }

    protected override void onButtonPressed(byte value)
    {
        base.onButtonPressed(value);

        if (_highlightRoutine != null)
        {
            StopCoroutine(_highlightRoutine);
        }

        _highlightRoutine = null;
        notificationImage.enabled = false;
        _notificationDisplayed = false;
    }
}
