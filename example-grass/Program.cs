// The grass example (example-grass/): plays Unity's part for the Shrubbery component (Shrubbery/) and no more. It builds a scene with
// a camera, a ground collider and a Shrubbery, adds grass and detail instances through the component's API as its editor brush
// would, steps frames, and prints what the component computed: the containers' meshes, the renderers switched by the camera's
// distance, and the wind parameters pushed to the grass materials.
// Usage: example-grass
using System;
using UnityEngine;

namespace ExampleGrass
{
	public static class Program
	{
		public static void Main()
		{
			Host.reset();
			UnityEngine.Random.seed = 1;
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			MeshCollider ground = new GameObject("Ground").AddComponent<MeshCollider>();
			ground.sharedMesh = quad(new Vector3(-50, 0, -50), new Vector3(50, 0, 1000));
			Shrubbery shrubbery = new GameObject("Meadow").AddComponent<Shrubbery>();
			shrubbery.shrubberyObject = new GameObject("Meadow Containers").transform;
			shrubbery.colliders = new[] { ground };

			// What the scene holds before its first frame, painted as the editor's brush paints it: grass by texture, one patch near
			// the camera and one 700 m ahead, and rocks as detail instances beside the near patch.
			Texture2D grass = new Texture2D(4, 4) { name = "Grass" }, flowers = new Texture2D(4, 4) { name = "Flowers" };
			shrubbery.AddGrassInstances(grass, patch(new Vector3(0, 0, 20), 40), ups(40));
			shrubbery.AddGrassInstances(flowers, patch(new Vector3(0, 0, 700), 25), ups(25));
			Mesh rock = quad(new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 1, 0));
			rock.name = "Rock";
			shrubbery.AddDetailInstances(new Material(Shader.Find("Standard")) { name = "Rock" }, rock, patch(new Vector3(5, 0, 25), 6), ups(6));
			shrubbery.UpdateClusters();
			Host.step(2);
			report(shrubbery, cam);
			wind(shrubbery, "_BendMod", "_NoiseMod", null);

			cam.transform.position = new Vector3(0, 0, 650);
			Host.step();
			report(shrubbery, cam);

			shrubbery.SetNoiseWind(0.8f, 0.3f, new Vector3(1, 0, 0), new Texture2D(8, 8) { name = "Noise" }, new Vector2(2, 2));
			shrubbery.dirty = true;
			Host.step();
			wind(shrubbery, "_BendMod", "_NoiseMod", "_NoiseTex");
			shrubbery.SetVectorWind(0.6f, 1.5f, new Texture2D(8, 8) { name = "Wind Vectors" }, new Vector2(0.5f, 0.5f), new Vector2(3, 3));
			shrubbery.dirty = true;
			Host.step();
			wind(shrubbery, "_BendMod", "_WindTexStrength", "_WindTex");
		}

		static void report(Shrubbery shrubbery, GameObject cam)
		{
			Console.WriteLine("Camera at " + cam.transform.position + " (max distance " + shrubbery.MaxDistance + "):");
			foreach (Shrubbery.GrassCollection collection in shrubbery.grassCollections)
				Console.WriteLine("  grass " + collection.texture.name + ": " + collection.tree.FindAll((c, s) => true).Count + " instances in its OctTree");
			foreach (Shrubbery.Grass g in shrubbery.grasses)
				Console.WriteLine("  grass container " + g.gobject.name + ": " + g.count + " instances, " + mesh(g.container) + ", centroid " + g.centroid + ", rendered " + g.renderer.enabled);
			foreach (Shrubbery.Detail d in shrubbery.details)
				Console.WriteLine("  detail container " + d.gobject.name + ": " + d.count + " instances of " + d.vertCount + " vertices and " + d.triCount / 3 + " triangles, "
					+ d.vertInd + " vertices and " + d.triInd / 3 + " triangles in use, " + mesh(d.container) + ", centroid " + d.centroid + ", rendered " + d.renderer.enabled);
		}

		static string mesh(MeshFilter f) { return "mesh of " + f.sharedMesh.vertexCount + " vertices and " + f.sharedMesh.triangles.Length / 3 + " triangles"; }

		static void wind(Shrubbery shrubbery, string bend, string strength, string texture)
		{
			Material m = shrubbery.grasses[0].renderer.sharedMaterial;
			Console.WriteLine("Wind " + shrubbery.windType + ": shader \"" + m.shader.name + "\", " + bend + " " + m.GetFloat(bend) + ", " + strength + " " + m.GetFloat(strength) + (texture != null ? ", " + texture + " " + m.GetTexture(texture).name : ""));
		}

		static Vector3[] patch(Vector3 center, int n)
		{
			Vector3[] p = new Vector3[n];
			for (int i = 0; i < n; i++) p[i] = center + new Vector3(UnityEngine.Random.Range(-4f, 4f), 0, UnityEngine.Random.Range(-4f, 4f));
			return p;
		}

		static Vector3[] ups(int n)
		{
			Vector3[] u = new Vector3[n];
			for (int i = 0; i < n; i++) u[i] = Vector3.up;
			return u;
		}

		static Mesh quad(Vector3 min, Vector3 max)
		{
			Mesh m = new Mesh();
			m.vertices = new[] { min, new Vector3(min.x, max.y, max.z), max, new Vector3(max.x, min.y, min.z) };
			m.normals = ups(4);
			m.uv = new Vector2[4];
			m.tangents = new Vector4[] { Vector3.right, Vector3.right, Vector3.right, Vector3.right };
			m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
			return m;
		}
	}
}
