/*
 * Keeps an ordered list of on-screen notifications, newest at the front, and tells registered
 * listeners whenever one is added or removed. addNotification turns a localisation key into text
 * and hands off to addNotificationAsText, which gives the entry an id and an expiry time, applies
 * the per-type cap from notificationConfiguration and puts the entry at the front of the list.
 * slowUpdate, scheduled in onEnable, walks the list and drops expired entries. Every removal goes
 * through the node-based removeNotification, so the remove callback fires before the entry leaves
 * the list. The static symbols and colors read from the singleton instance and return null when
 * there is none.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;
using GARRETRAHelperExtensions;
using Object = UnityEngine.Object;

public class NotificationSystem : GARRETRASingleton<NotificationSystem>
{
	/// <summary>
	/// Shared default lifetime in seconds for callers; nothing in this class reads it.
	/// </summary>
	public static float defaultNotificationDuration = 8.0f;
	[Serializable]
	public class SymbolDB
	{
		public Sprite info;
		public Sprite warning;
		public Sprite money;
		public Sprite moneyLose;
		public Sprite reputation;
		public Sprite reputationLoss;
	}
	[Serializable]
	public class ColorDB
	{
		public Color negative;
		public Color positive;
		public Color info;
		public Color warning;
	}
	[Serializable]
	public class NotificationConfig
	{
		public NotificationType notificationType;
		/// <summary>
		/// Cap on how many notifications of this type may be active at once; addNotificationAsText
		/// evicts one when the cap is reached.
		/// </summary>
		public int maxDisplayableCount = 1;
	}
	public class Notification
	{
		public int id;
		public NotificationType type;
		public string text = string.Empty;
		public Color color = Color.white;
		public Sprite sprite = null;
		/// <summary>
		/// Time.time at which slowUpdate removes the entry; -1, or any value of 0 or less, means it
		/// never expires on its own.
		/// </summary>
		public float endTime = -1;
	}

	public static SymbolDB symbols { get { return inst == null ? null : inst.symbolDB; } }
	public static ColorDB colors { get { return inst == null ? null : inst.colorDB; } }

	/// <summary>
	/// Incremented once per added notification, so ids are unique for this instance and are never
	/// reused.
	/// </summary>
	private int _nextFreeID = 0;
	private Action<Notification> _notificationAddCallback;
	private Action<Notification> _notificationRemoveCallback;

	public SymbolDB symbolDB = new SymbolDB();
	public ColorDB colorDB = new ColorDB();
	public List<NotificationConfig> notificationConfiguration = new List<NotificationConfig>();
	LinkedList<Notification> _notifications = new LinkedList<Notification>();

	public Notification getNotification(int id)
	{
		return _notifications.Find(x => x.id == id);
	}
	public List<Notification> getAllNotifications(NotificationType type)
	{
		return _notifications.FindAll(x => x.type == type);
	}
	public bool isNotificationActive(int id)
	{
		var notification = _notifications.Find(x => x.id == id);
		return notification != null;
	}

	public void getAllNotifications(NotificationType type, ref List<Notification> list)
	{
		// Variant that fills the list passed in through the ref parameter instead of returning a
		// new one.
		_notifications.FindAll(x => x.type == type, ref list);
	}

	public void registerNotificationAddCallback(Action<Notification> c)
	{
		_notificationAddCallback += c;
	}
	public void unregisterNotificationAddCallback(Action<Notification> c)
	{
		_notificationAddCallback -= c;
	}
	public void registerNotificationRemoveCallback(Action<Notification> c)
	{
		_notificationRemoveCallback += c;
	}
	public void unregisterNotificationRemoveCallback(Action<Notification> c)
	{
		_notificationRemoveCallback -= c;
	}
	
	[UsedImplicitly]
	protected override void onEnable()
	{
		InvokeRepeating(slowUpdate, 1.0f);
	}
	void slowUpdate()
	{
		// The loop advances with the node returned by removeNotification, because once a node is
		// removed from a LinkedList its Next can no longer be used.
		LinkedListNode<Notification> it = _notifications.First;
		while (it != null)
		{
			if (it.Value.endTime > 0 && it.Value.endTime < Time.time)
			{
				it = removeNotification(it);
			}
			else
				it = it.Next;
		}
	}

	public int addNotification(GARRETRALocaKey locaKey, Sprite sprite, float duration, NotificationType type, Color color)
	{
		return addNotificationAsText(Language.Get(locaKey), sprite, duration, type, color);
	}

	public int addNotificationAsText(string text, Sprite sprite, float duration, NotificationType type, Color color)
	{
		var notification = new Notification
		{
			id = _nextFreeID++,
			type = type,
			text = text,
			color = color,
			sprite = sprite
		};
		// Example: a duration of 8 at Time.time 100 gives an endTime of 108, and the first
		// slowUpdate after 108 removes the entry.
		if (duration > 0) notification.endTime = Time.time + duration;
		else
		{
			notification.endTime = -1;
		}

		var notificationsPerType = getAllNotifications(type);
		var maxDisplaybableCount = notificationConfiguration.Find(x => x.notificationType == type).maxDisplayableCount;
		// Eviction happens only when the count equals the cap exactly; with a cap of 1 and one
		// active entry of this type, the old entry is removed and its remove callback fires before
		// the new one is added.
		if (notificationsPerType.Count == maxDisplaybableCount)
		{
			removeNotification(notificationsPerType[notificationsPerType.Count - 1].id);
		}

		_notifications.AddFirst(notification);
		
		if (_notificationAddCallback != null)
		{
			_notificationAddCallback.Execute(notification);
		}

		return notification.id;
	}

	public void clearAllNotifications()
	{
		// Listeners are told about each entry before the list is cleared, so they can still read
		// its data.
		if(_notificationRemoveCallback != null)
		{
			foreach(var notification in _notifications)
			{
				_notificationRemoveCallback.Execute(notification);
			}
		}
		_notifications.Clear();
	}

	public void removeNotification(int id, float delay = 0)
	{
		var noti = getNotification(id);
		if (noti == null) return;

		// The node is looked up because both the delayed coroutine and the private overload remove
		// by node.
		LinkedListNode<Notification> it = _notifications.Find(noti);
		if (it == null) return;

		if (delay <= 0f)
		{
			removeNotification(it);
		}
		else
		{
			// The coroutine keeps the node itself rather than the id, so the delayed removal is
			// tied to that exact entry.
			StartCoroutine(removeNotificationCo(it, delay));
		}
	}

	private System.Collections.IEnumerator removeNotificationCo(LinkedListNode<Notification> it, float delay)
	{
		yield return new WaitForSeconds(delay);
		removeNotification(it);
	}

	LinkedListNode<Notification> removeNotification(LinkedListNode<Notification> it)
	{
		if(_notificationRemoveCallback != null)
		{
			_notificationRemoveCallback.Execute(it.Value);
		}
		// Next is read before Remove detaches the node, so a caller iterating the list can go on
		// from it.
		LinkedListNode<Notification> nextIt = it.Next;
		_notifications.Remove(it);
		return nextIt;
	}
}
