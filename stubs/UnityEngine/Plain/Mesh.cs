// Stand-in for UnityEngine meshes and renderers (engine stand-in): Mesh keeps its arrays (copies in and out, as Unity does) with real bounds and normals; renderers keep their settings and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public struct BoneWeight
	{
		public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0], _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		BoneWeight[] _boneWeights = new BoneWeight[0];
		Matrix4x4[] _bindposes = new Matrix4x4[0];
		int[][] _subMeshes = { new int[0] };
		public Bounds bounds;

		static T[] copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
		public Vector3[] vertices { get { return copy(_vertices); } set { _vertices = copy(value); } }
		public Vector3[] normals { get { return copy(_normals); } set { _normals = copy(value); } }
		public Vector4[] tangents { get { return copy(_tangents); } set { _tangents = copy(value); } }
		public Vector2[] uv { get { return copy(_uv); } set { _uv = copy(value); } }
		public Vector2[] uv2 { get { return copy(_uv2); } set { _uv2 = copy(value); } }
		public Color[] colors { get { return copy(_colors); } set { _colors = copy(value); } }
		public Color32[] colors32 { get { return Array.ConvertAll(_colors, c => (Color32)c); } set { _colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c); } }
		public BoneWeight[] boneWeights { get { return copy(_boneWeights); } set { _boneWeights = copy(value); } }
		public Matrix4x4[] bindposes { get { return copy(_bindposes); } set { _bindposes = copy(value); } }
		public int vertexCount { get { return _vertices.Length; } }
		/// <summary>
		/// Always 0 here, so no mesh in this stub has blend shapes.
		/// </summary>
		public int blendShapeCount { get { return 0; } }
		public int subMeshCount
		{
			get { return _subMeshes.Length; }
			set { int n = _subMeshes.Length; Array.Resize(ref _subMeshes, value); for (int i = n; i < value; i++) _subMeshes[i] = new int[0]; }
		}
		public int[] triangles
		{
			get { return _subMeshes.SelectMany(t => t).ToArray(); }
			set { _subMeshes = new[] { copy(value) }; RecalculateBounds(); }
		}
		public int[] GetTriangles(int submesh) { return copy(_subMeshes[submesh]); }
		// Arrays are never changed in place, so copies of a mesh may share them.
		public void SetTriangles(int[] triangles, int submesh)
		{
			var s = (int[][])_subMeshes.Clone();
			// A submesh index at or past the end grows the list here, and gaps are filled with
			// empty arrays, where Unity rejects an index outside subMeshCount.
			if (submesh >= s.Length) { Array.Resize(ref s, submesh + 1); for (int i = 0; i < s.Length; i++) s[i] = s[i] ?? new int[0]; }
			s[submesh] = copy(triangles);
			_subMeshes = s;
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = default(Bounds); return; }
			Vector3 lo = _vertices[0], hi = _vertices[0];
			foreach (Vector3 v in _vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}
		// Area-weighted face normals summed per vertex.
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
				n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			_normals = n;
		}
		internal Mesh copy()
		{
			return new Mesh { name = name + " Instance", bounds = bounds, _vertices = _vertices, _normals = _normals, _tangents = _tangents, _uv = _uv, _uv2 = _uv2,
				_colors = _colors, _boneWeights = _boneWeights, _bindposes = _bindposes, _subMeshes = _subMeshes };
		}
		public void MarkDynamic() { }
		public void Optimize() { }
		/// <summary>
		/// The mesh stays readable even when markNoLongerReadable is true, unlike Unity, which
		/// frees the CPU copy of the data.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// Unity hands out an instance the first time mesh is read; later reads return it.
		public Mesh mesh
		{
			get { if (sharedMesh != null && !_owned) { sharedMesh = sharedMesh.copy(); _owned = true; } return sharedMesh; }
			set { sharedMesh = value; _owned = true; }
		}
		bool _owned;
	}

	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		bool _instanced;
		public bool enabled = true;
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		public int lightmapIndex = -1;
		public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);
		// Nothing is drawn, so no camera sees it.
		public bool isVisible { get { return false; } }

		public Material sharedMaterial { get { return _materials.Length > 0 ? _materials[0] : null; } set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; } }
		public Material[] sharedMaterials { get { return (Material[])_materials.Clone(); } set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; } }
		// Reading material(s) gives this renderer its own copies, as in Unity.
		public Material[] materials
		{
			get
			{
				if (!_instanced) { _materials = _materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); _instanced = true; }
				return (Material[])_materials.Clone();
			}
			set { sharedMaterials = value; _instanced = true; }
		}
		public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set { sharedMaterial = value; _instanced = true; } }

		protected virtual Bounds localBounds { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : default(Bounds); } }
		public Bounds bounds { get { return WorldBounds.of(transform, localBounds); } }
	}

	internal static class WorldBounds
	{
		// The world axis-aligned box around a local box's eight corners.
		public static Bounds of(Transform t, Bounds local)
		{
			Vector3 c = local.center, e = local.extents;
			Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
		readonly Dictionary<int, float> _blend = new Dictionary<int, float>();
		public float GetBlendShapeWeight(int index) { float w; return _blend.TryGetValue(index, out w) ? w : 0f; }
		/// <summary>
		/// Any index is stored here even though blendShapeCount is 0; Unity reports an index
		/// outside the mesh's blend shapes as out of range.
		/// </summary>
		public void SetBlendShapeWeight(int index, float value) { _blend[index] = value; }
		/// <summary>
		/// The mesh bounds are placed by this renderer's own transform, and rootBone and the bone
		/// poses are not used; Unity places a skinned renderer's box by its root bone.
		/// </summary>
		protected override Bounds localBounds { get { return sharedMesh != null ? sharedMesh.bounds : default(Bounds); } }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		public void SetVertexCount(int count) { Array.Resize(ref _positions, count); }
		public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
	}

	public class LODGroup : Component { }
}
