// Stand-in for UnityEngine.UI.ScrollRect (engine stand-in): the normalised scroll position is kept (content is not moved), shared with
// the scrollbars both ways; onValueChanged fires when it changes; a scroll wheel event moves it by scrollDelta pixels of content.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IScrollHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		Vector2 m_Position = new Vector2(0f, 1f);
		Scrollbar m_Horizontal, m_Vertical;

		public RectTransform content { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		public Scrollbar horizontalScrollbar
		{
			get { return m_Horizontal; }
			set { if (m_Horizontal) m_Horizontal.onValueChanged.RemoveListener(setHorizontal); m_Horizontal = value; if (m_Horizontal) m_Horizontal.onValueChanged.AddListener(setHorizontal); }
		}
		public Scrollbar verticalScrollbar
		{
			get { return m_Vertical; }
			set { if (m_Vertical) m_Vertical.onValueChanged.RemoveListener(setVertical); m_Vertical = value; if (m_Vertical) m_Vertical.onValueChanged.AddListener(setVertical); }
		}

		public float verticalNormalizedPosition { get { return m_Position.y; } set { setVertical(value); } }

		void setHorizontal(float v) { setPosition(new Vector2(v, m_Position.y)); }
		void setVertical(float v) { setPosition(new Vector2(m_Position.x, v)); }

		void setPosition(Vector2 p)
		{
			if (p.x == m_Position.x && p.y == m_Position.y) return;
			m_Position = p;
			if (m_Horizontal) m_Horizontal.value = p.x;
			if (m_Vertical) m_Vertical.value = p.y;
			onValueChanged.Invoke(p);
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || content == null) return;
			RectTransform view = transform as RectTransform;
			Vector2 room = content.rect.size - (view != null ? view.rect.size : Vector2.zero);
			Vector2 d = data.scrollDelta;
			Vector2 p = m_Position;
			// The wheel delta is used as is; Unity multiplies it by scrollSensitivity, which this
			// stub does not have.
			if (room.y > 0f) p.y = Mathf.Clamp01(p.y + d.y / room.y);
			if (room.x > 0f) p.x = Mathf.Clamp01(p.x - d.x / room.x);
			setPosition(p);
		}
	}
}
