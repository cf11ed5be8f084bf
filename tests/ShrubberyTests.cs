using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The grass and detail component (Shrubbery): a meadow built from painted instances, culled by
// distance from the camera as frames run; then the OctTree rules it rests on.
[Collection("Host")]
public class ShrubberyTests : IDisposable
{
	public ShrubberyTests() { Host.reset(); UnityEngine.Random.seed = 7; }
	public void Dispose() { Host.reset(); }

	static Vector3[] ring(Vector3 center, int n)
	{
		return Enumerable.Range(0, n).Select(i => center + Quaternion.AngleAxis(i * 360f / n, Vector3.up) * Vector3.right * 2f).ToArray();
	}
	static Vector3[] ups(int n) { return Enumerable.Repeat(Vector3.up, n).ToArray(); }

	static Mesh quad(Vector3 min, Vector3 max, bool tangents)
	{
		var m = new Mesh();
		m.vertices = new[] { min, new Vector3(min.x, max.y, max.z), max, new Vector3(max.x, min.y, min.z) };
		m.normals = ups(4);
		m.uv = new Vector2[4];
		if (tangents) m.tangents = new Vector4[] { Vector3.right, Vector3.right, Vector3.right, Vector3.right };
		m.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		return m;
	}

	[Fact]
	public void meadowIsBuiltIntoContainersAndCulledByDistanceFromTheCamera()
	{
		var cam = new GameObject("camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();

		var ground = new GameObject("ground").AddComponent<MeshCollider>();
		ground.sharedMesh = quad(new Vector3(-50, 0, -50), new Vector3(50, 0, 400), false);

		var shrub = new GameObject("meadow").AddComponent<Shrubbery>();
		shrub.shrubberyObject = new GameObject("containers").transform;
		shrub.colliders = new[] { ground };
		shrub.maxDistance = 100f;

		// Two grass textures get a container each.
		var nearTex = new Texture2D(4, 4) { name = "near" };
		var farTex = new Texture2D(4, 4) { name = "far" };
		shrub.AddGrass(nearTex);
		shrub.AddGrass(farTex);
		shrub.AddGrassInstances(nearTex, ring(new Vector3(0, 0, 20), 8), ups(8));
		shrub.AddGrassInstances(farTex, ring(new Vector3(0, 0, 300), 6), ups(6));

		var rockMat = new Material(Shader.Find("Standard")) { name = "rock" };
		var rock = quad(new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 1, 0), true);
		shrub.AddDetailInstances(rockMat, rock, ring(new Vector3(0, 0, 30), 5), ups(5));
		shrub.UpdateClusters();
		Host.step(2);

		Shrubbery.Grass near = shrub.grasses[0], far = shrub.grasses[1];
		Shrubbery.Detail rocks = shrub.details[0];
		Assert.Equal(8, near.count);
		Assert.Equal(6, far.count);
		Assert.Equal(5, rocks.count);
		Assert.Equal(5 * 6, rocks.triInd);
		Assert.Equal(4f, near.radius, 3);
		Assert.True(Vector3.Distance(new Vector3(0, 0, 20), near.centroid) < 0.01f);
		Assert.Equal(8, shrub.grassCollections[0].tree.FindAll((c, s) => true).Count);
		Assert.True(near.container.sharedMesh.bounds.Contains(new Vector3(2, 0.1f, 20)));
		Assert.Equal(0.5f, near.renderer.sharedMaterial.GetFloat("_BendMod"));
		Assert.Equal("Shrubbery/Grass and Wind", near.renderer.sharedMaterial.shader.name);

		Assert.True(near.renderer.enabled);
		Assert.True(rocks.renderer.enabled);
		Assert.False(far.renderer.enabled);

		cam.transform.position = new Vector3(0, 0, 250);
		Host.step();
		Assert.False(near.renderer.enabled);
		Assert.False(rocks.renderer.enabled);
		Assert.True(far.renderer.enabled);

		// Erasing over two far blades takes them out of the container and the tree.
		shrub.RemoveGrassInstances(farTex, ring(new Vector3(0, 0, 300), 6).Take(2).ToArray());
		Assert.Equal(4, far.count);
		Assert.Equal(4, shrub.grassCollections[1].tree.FindAll((c, s) => true).Count);
	}

	static Shrubbery meadow()
	{
		var ground = new GameObject("ground").AddComponent<MeshCollider>();
		ground.sharedMesh = quad(new Vector3(-50, 0, -400), new Vector3(50, 0, 400), false);
		var shrub = new GameObject("meadow").AddComponent<Shrubbery>();
		shrub.shrubberyObject = new GameObject("containers").transform;
		shrub.colliders = new[] { ground };
		return shrub;
	}

	[Fact]
	public void anEditedGrassAndASecondDetailMeshKeepTheirOwnCollections()
	{
		Shrubbery shrub = meadow();
		var oldTex = new Texture2D(4, 4) { name = "old" };
		var newTex = new Texture2D(4, 4) { name = "new" };
		shrub.AddGrass(oldTex);
		shrub.EditGrass(oldTex, newTex, Vector2.zero, Vector2.one);
		shrub.AddGrassInstances(newTex, ring(new Vector3(0, 0, 20), 8), ups(8));
		Assert.Single(shrub.grassCollections);
		Assert.Equal(8, shrub.grasses.Single().count);

		// Two meshes painted without previews: each gets its own collection and instances.
		var mat = new Material(Shader.Find("Standard")) { name = "rock" };
		Mesh rock = quad(new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 1, 0), true), stone = quad(Vector3.zero, Vector3.one, true);
		shrub.AddDetailInstances(mat, rock, ring(new Vector3(0, 0, 30), 5), ups(5));
		shrub.AddDetailInstances(mat, stone, ring(new Vector3(0, 0, 40), 3), ups(3));
		Assert.Equal(2, shrub.detailCollections.Length);
		Assert.Equal(new[] { 5, 3 }, shrub.details.Select(d => d.count));
	}

	/// <summary>The roots of the quads a container's triangles draw.</summary>
	static Vector3[] drawn(Shrubbery.Grass grass)
	{
		int[] tris = grass.container.sharedMesh.triangles;
		Vector3[] verts = grass.container.sharedMesh.vertices;
		return Enumerable.Range(0, tris.Length / 6).Where(q => tris[q * 6 + 1] != 0).Select(q => (verts[tris[q * 6]] + verts[tris[q * 6 + 5]]) * 0.5f).ToArray();
	}

	[Fact]
	public void clusteringMovesAQuadToTheNearestContainerWhereItIsDrawn()
	{
		Shrubbery shrub = meadow();
		var tex = new Texture2D(4, 4) { name = "grass" };
		shrub.AddGrass(tex);
		shrub.AddGrass(tex);
		shrub.AddGrassInstances(tex, ring(new Vector3(0, 0, 20), 8), ups(8));
		// One stroke over both ends of the field lands in the second container; its near half belongs to the first.
		shrub.AddGrassInstances(tex, ring(new Vector3(0, 0, -300), 4).Concat(ring(new Vector3(0, 0, 40), 4)).ToArray(), ups(8));
		Assert.Equal(new[] { 8, 8 }, shrub.grasses.Select(g => g.count));
		shrub.UpdateClusters();
		Assert.Equal(new[] { 12, 4 }, shrub.grasses.Select(g => g.count));
		Assert.Equal(12, drawn(shrub.grasses[0]).Count(p => p.z > 0));
		Assert.Equal(4, drawn(shrub.grasses[1]).Count(p => p.z < -290));
		Assert.Equal(16, shrub.grasses.Sum(g => drawn(g).Length));
	}

	[Fact]
	public void octTreeFindsWithinARadiusSplitsPastItsLimitAndClears()
	{
		// A zero extent becomes 1: y spans -0.5..0.5.
		var tree = new OctTree<string>(Vector3.zero, new Vector3(10, 0, 10), 2);
		Assert.True(tree.AddMember(new Vector3(1, 0.4f, 1), "a"));
		Assert.False(tree.AddMember(new Vector3(1, 0.6f, 1), "high"));

		// Past two members the leaf splits; nothing is lost.
		Assert.True(tree.AddMember(new Vector3(-4, 0, -4), "b"));
		Assert.True(tree.AddMember(new Vector3(4, 0, 4), "c"));
		Assert.True(tree.AddMember(new Vector3(4.5f, 0, 4.5f), "d"));
		int visited = 0;
		tree.Foreach(m => visited++);
		Assert.Equal(4, visited);

		Vector3 q = new Vector3(4, 0, 4);
		Func<Vector3, Vector3, bool> near = (c, s) => Vector3.Distance(c, q) - Mathf.Max(s.x, Mathf.Max(s.y, s.z)) - 1f <= 0;
		Assert.Equal(new[] { "c", "d" }, tree.FindAll((c, s) => near(c, s)).OrderBy(m => m));

		Assert.True(tree.RemoveMember(new Vector3(4, 0, 4), "c"));
		Assert.False(tree.RemoveMember(new Vector3(4, 0, 4), "c"));
		Assert.Equal("d", tree.Find(new Vector3(4.5f, 0, 4.5f), "d"));

		// Members at one spot cannot be split apart, so one past the limit is refused.
		var crowded = new OctTree<int>(Vector3.zero, Vector3.one * 8, 2);
		Assert.True(crowded.AddMember(Vector3.one, 1));
		Assert.True(crowded.AddMember(Vector3.one, 2));
		Assert.False(crowded.AddMember(Vector3.one, 3));

		tree.Clear();
		Assert.Empty(tree.FindAll((c, s) => true));
		Assert.True(tree.AddMember(new Vector3(-4, 0, 4), "e"));
	}
}
