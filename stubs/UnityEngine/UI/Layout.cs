// Stand-in for the UnityEngine.UI layout types (engine stand-in): ILayoutElement, LayoutElement's values, and layout groups whose
// vertical sizes are summed from their active children; nothing is positioned (LayoutRebuilder marks nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth { get; set; } = -1f;
		public virtual float preferredWidth { get; set; } = -1f;
		public virtual float flexibleWidth { get; set; } = -1f;
		public virtual float minHeight { get; set; } = -1f;
		public virtual float preferredHeight { get; set; } = -1f;
		public virtual float flexibleHeight { get; set; } = -1f;
		public virtual int layoutPriority => 1;
	}

	public abstract class LayoutGroup : UIBehaviour, ILayoutElement
	{
		public RectOffset padding { get; set; } = new RectOffset();

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		/// <summary>
		/// Widths are padding only here, in every group; Unity's layout groups add in their
		/// children's sizes, and a vertical group takes the widest child.
		/// </summary>
		public virtual float minWidth => padding.horizontal;
		public virtual float preferredWidth => padding.horizontal;
		public virtual float flexibleWidth => -1f;
		public virtual float minHeight => padding.vertical;
		public virtual float preferredHeight => padding.vertical;
		public virtual float flexibleHeight => -1f;
		public virtual int layoutPriority => 0;

		// As LayoutUtility: the value of the highest-priority enabled layout element of the child that sets one (>= 0).
		internal static float childSize(Transform child, bool preferred)
		{
			float min = get(child, false);
			return preferred ? Mathf.Max(min, get(child, true)) : min;
		}
		static float get(Transform child, bool preferred)
		{
			float v = 0f;
			int prio = int.MinValue;
			foreach (Component c in child.GetComponents<Component>())
			{
				if (!(c is ILayoutElement e) || c is Behaviour b && !b.isActiveAndEnabled) continue;
				float x = preferred ? e.preferredHeight : e.minHeight;
				if (x < 0f) continue;
				if (e.layoutPriority > prio) { prio = e.layoutPriority; v = x; }
				else if (e.layoutPriority == prio) v = Mathf.Max(v, x);
			}
			return v;
		}
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float minHeight => sum(false);
		public override float preferredHeight => sum(true);

		float sum(bool preferred)
		{
			float total = padding.vertical;
			int n = 0;
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform c = transform.GetChild(i);
				if (!c.gameObject.activeInHierarchy) continue;
				total += childSize(c, preferred);
				n++;
			}
			return n > 1 ? total + spacing * (n - 1) : total;
		}
	}

	/// <summary>
	/// The grid's heights are padding only here; Unity derives them from cellSize, spacing, the
	/// constraint and the child count.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;
	}

	public static class LayoutRebuilder
	{
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
