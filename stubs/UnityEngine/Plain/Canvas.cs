// Stand-in for UnityEngine's canvas types and world text (engine stand-in): Canvas, CanvasGroup, CanvasRenderer, TextMesh, Font, RectTransformUtility; values kept, nothing drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAlignment { Left, Center, Right }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float scaleFactor = 1f, planeDistance = 100f;
		public int sortingOrder;
		public bool overrideSorting, pixelPerfect;
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
		public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
	}

	public class CanvasRenderer : Component
	{
		Color _color = Color.white;
		public Color GetColor() { return _color; }
		public void SetColor(Color color) { _color = color; }
		public float GetAlpha() { return _color.a; }
		public void SetAlpha(float alpha) { _color.a = alpha; }
		public bool cull;
	}

	public class Font : Object
	{
		public Material material;
		public int fontSize;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public float characterSize = 1f, lineSpacing = 1f, offsetZ;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public FontStyle fontStyle;
	}

	public static class RectTransformUtility
	{
		// Without a camera (an overlay canvas) world positions are screen pixels; with one, the point is cast onto the rect's plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) { localPoint = Vector2.zero; return false; }
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = screenPoint;
			if (cam == null) return true;
			Ray ray = cam.ScreenPointToRay(screenPoint);
			float enter;
			if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out enter)) return false;
			worldPoint = ray.GetPoint(enter);
			return true;
		}
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
		{
			Vector2 local;
			return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
		}
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) { return rectTransform.rect; }
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint); }
	}
}
