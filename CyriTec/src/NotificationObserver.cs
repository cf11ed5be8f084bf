/*
 * Shows the notifications of one NotificationType as stacked popups. Add and remove callbacks from
 * NotificationSystem create or fade out a pooled NotificationMessageUI per notification. After
 * each change, every remaining popup is given a target position from its index in the system's
 * list. The parent canvas is shown only while in-game.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationObserver : GARRETRAMonoBehaviour {

    public NotificationMessageUI messagePrefab;
    public Transform messageParent;
    public NotificationType displayType;

	private Canvas _parentCanvas;

	public Vector3 slotTranslation = new Vector3(0, 50, 0);

    /// <summary>
    /// Reused buffer for the system's current notifications, refilled by updateSlots.
    /// </summary>
    private List<NotificationSystem.Notification> _tmpNotifications = new List<NotificationSystem.Notification>(16);
    private Dictionary<NotificationSystem.Notification, NotificationMessageUI> _instances = new Dictionary<NotificationSystem.Notification, NotificationMessageUI>();
    /// <summary>
    /// Set only for the duration of onRemove's updateSlots call.
    /// </summary>
    private NotificationSystem.Notification _removedNotification;

    protected override void onStart()
    {
        GARRETRASingleton<NotificationSystem>.inst.registerNotificationAddCallback(this.onAdd);
        GARRETRASingleton<NotificationSystem>.inst.registerNotificationRemoveCallback(this.onRemove);
		_parentCanvas = GetComponentInParent<Canvas>();
    }

    protected override void onDestroy()
    {
        if (GARRETRASingleton<NotificationSystem>.inst != null)
        {
            GARRETRASingleton<NotificationSystem>.inst.unregisterNotificationAddCallback(this.onAdd);
            GARRETRASingleton<NotificationSystem>.inst.unregisterNotificationRemoveCallback(this.onRemove);
        }
	}

	private void Update() {
        _parentCanvas.enabled = GARRETRASingleton<GameSessionManager>.inst.isIngame();
	}

    private void updateSlots()
    {

        NotificationSystem sys = GARRETRASingleton<NotificationSystem>.inst;
        if (sys == null)
            return;

        this._tmpNotifications.Clear();
        sys.getAllNotifications(this.displayType, ref this._tmpNotifications);
        if (this._removedNotification != null)
            this._tmpNotifications.Remove(this._removedNotification);
        for (int i = 0; i < this._tmpNotifications.Count; i++)
        {
            NotificationSystem.Notification msg = this._tmpNotifications[i];
            this.setSlot(i, msg);
        }
    }

    private void onAdd(NotificationSystem.Notification msg)
    {
        // Notifications of any other type are ignored.
        if (msg.type != this.displayType)
            return;

        GameObject ui = ObjectPoolController.Instantiate(this.messagePrefab.gameObject);
        RectTransform t = ui.transform as RectTransform;
        t.SetParent(this.messageParent, false);
		// New popups start at the parent's origin and then glide to their slot via
		// setTargetPosition.
		t.localPosition = Vector.Zero;
        NotificationMessageUI message = ui.GetComponent<NotificationMessageUI>();
        message.setMessage(msg);
        this._instances[msg] = message;
        this.updateSlots();
    }

    private void onRemove(NotificationSystem.Notification msg)
    {
        if (msg.type != this.displayType)
            return;

        NotificationMessageUI ui;
        if (this._instances.TryGetValue(msg, out ui))
        {
            ui.destroy();
            this._instances.Remove(msg);
        }
        // Popups for the other notifications close the gap left by the removed one.
        this._removedNotification = msg;
        this.updateSlots();
        this._removedNotification = null;
    }

    private void setSlot(int slot, NotificationSystem.Notification msg)
    {
        NotificationMessageUI ui;
        if (this._instances.TryGetValue(msg, out ui))
        {
            // The slot index times slotTranslation gives the target; with the default (0, 50, 0),
            // slot 2 targets (0, 100, 0).
            ui.setTargetPosition(slotTranslation * slot);
        }
    }
}
