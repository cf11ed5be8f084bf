// Stand-in for UnityEngine's canvas types and world text (engine stand-in): Canvas, CanvasGroup, CanvasRenderer, TextMesh, TextAnchor, RectTransformUtility; values kept, nothing drawn.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		Color _color = Color.white;
		public Color GetColor() { return _color; }
		public void SetColor(Color color) { _color = color; }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public static class RectTransformUtility
	{
		// Without a camera (an overlay canvas) world positions are screen pixels; with one, the point is cast onto the rect's plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world = screenPoint;
			if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(screenPoint);
				float enter;
				if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out enter)) return false;
				world = ray.GetPoint(enter);
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) { return rectTransform.rect; }
	}
}
