// Stand-in for small community scripts the game calls: ColladaImporter and ObjImporter (model
// files for mods: an empty object stands for the model, nothing is parsed), TextureScale
// (bilinear resize), MeshCombineUtility (meshes joined, one submesh per instance) and
// DeveloperConsole (an in-game console component; only its visibility flag is kept).
using System.Collections.Generic;
using UnityEngine;

public static class ColladaImporter {
	public static GameObject Import(string fileContents, Quaternion rotation, Vector3 scale, Vector3 translation, bool combineMeshes, string name) {
		GameObject go = new GameObject(string.IsNullOrEmpty(name) ? "ColladaModel" : name);
		go.transform.localRotation = rotation;
		go.transform.localScale = scale;
		go.transform.localPosition = translation;
		return go;
	}
}

public static class ObjImporter {
	public static GameObject Import(string fileContents) {
		return new GameObject("ObjModel");
	}
}

public static class TextureScale {
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight) {
		var pixels = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++) {
			for (int x = 0; x < newWidth; x++) {
				pixels[y * newWidth + x] = tex.GetPixelBilinear((x + 0.5f) / newWidth, (y + 0.5f) / newHeight);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(pixels);
		tex.Apply();
	}
}

public static class MeshCombineUtility {
	public struct MeshInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public static Mesh Combine(MeshInstance[] instances) {
		var vertices = new List<Vector3>();
		var normals = new List<Vector3>();
		var uv = new List<Vector2>();
		var subMeshes = new List<int[]>();
		Mesh lastMesh = null;
		Matrix4x4 lastTransform = Matrix4x4.identity;
		int offset = 0;
		foreach (MeshInstance instance in instances) {
			if (instance.mesh == null) continue;
			// Instances of the same mesh in a row (its submeshes) share its vertices.
			if (instance.mesh != lastMesh || instance.transform != lastTransform) {
				offset = vertices.Count;
				foreach (Vector3 v in instance.mesh.vertices) vertices.Add(instance.transform.MultiplyPoint(v));
				foreach (Vector3 n in instance.mesh.normals) normals.Add(instance.transform.MultiplyVector(n).normalized);
				uv.AddRange(instance.mesh.uv);
				lastMesh = instance.mesh;
				lastTransform = instance.transform;
			}
			int[] triangles = instance.mesh.GetTriangles(instance.subMeshIndex);
			for (int i = 0; i < triangles.Length; i++) triangles[i] += offset;
			subMeshes.Add(triangles);
		}
		var result = new Mesh();
		result.vertices = vertices.ToArray();
		if (normals.Count == vertices.Count) result.normals = normals.ToArray();
		if (uv.Count == vertices.Count) result.uv = uv.ToArray();
		result.subMeshCount = subMeshes.Count;
		for (int i = 0; i < subMeshes.Count; i++) result.SetTriangles(subMeshes[i], i);
		return result;
	}
}

public class DeveloperConsole : MonoBehaviour {
	public bool showConsole;
}
