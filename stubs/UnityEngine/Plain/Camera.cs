// Stand-in for UnityEngine cameras, lights, RenderSettings, GL, Graphics, Gizmos, StaticBatchingUtility and Rendering.ShadowCastingMode (engine stand-in): settings kept, nothing rendered; camera point conversions use a real perspective/orthographic projection over the Screen size.
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic, useOcclusionCulling = true;
		public int cullingMask = -1;
		public Color backgroundColor;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		float? _aspect;

		public static Camera main { get { return allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
		public static Camera current { get; private set; }
		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

		int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); } set { _aspect = value; } }

		/// <summary>
		/// Nothing is drawn and no callbacks run between the two assignments, so current reads null
		/// everywhere else; in Unity it names the camera while that camera renders.
		/// </summary>
		public void Render() { current = this; current = null; }
		public void RenderWithShader(Shader shader, string replacementTag) { Render(); }

		// Half extents of the view at depth z.
		Vector2 halfView(float z)
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector2(h * aspect, h);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = halfView(l.z);
			return new Vector3(0.5f + 0.5f * l.x / h.x, 0.5f + 0.5f * l.y / h.y, l.z);
		}
		Vector3 viewportToWorld(float x, float y, float z)
		{
			Vector2 h = halfView(z);
			return transform.position + transform.rotation * new Vector3((x * 2f - 1f) * h.x, (y * 2f - 1f) * h.y, z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 v = ScreenToViewportPoint(s), a = viewportToWorld(v.x, v.y, nearClipPlane);
			return new Ray(a, viewportToWorld(v.x, v.y, nearClipPlane + 1f) - a);
		}
	}

	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Cubemap customReflection;
	}

	// Immediate-mode drawing: nothing is drawn.
	public static class GL
	{
		public const int QUADS = 7;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		/// <summary>
		/// dest is left unchanged, where Unity copies source into dest through the material.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex = 0) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// The objects under the root stay separate meshes, where Unity combines them for static
		/// batching.
		/// </summary>
		public static void Combine(GameObject staticBatchRoot) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
