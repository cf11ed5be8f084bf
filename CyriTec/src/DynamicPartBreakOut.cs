using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part-Out breaking engine of GARRETRA.
/// </summary>
[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class DynamicPartBreakOut : GARRETRAMonoBehaviour
{
	/// <summary>
	/// Prefab instantiated for the broken-out piece. onAwake rejects the component unless this
	/// prefab has both a MeshFilter and a MeshCollider, since processBreakOut assigns the new mesh
	/// to those.
	/// </summary>
	public GameObject prefabNewObj;

	public bool displayDebugsphere = false;
	/// <summary>
	/// onAwake always sets this to false with a warning, so breakOutPart takes the local
	/// Instantiate path. If it is set to true afterwards, breakOutPart returns null and breaks
	/// nothing.
	/// </summary>
	public bool syncBreakingOverNetwork = true;
	/// <summary>
	/// When true, crater vertices get a vertex color with alpha 0 instead of opaque white, so the
	/// vertex colors set the crater surface apart from the copied original surface.
	/// </summary>
	public bool useSpecialDestructionMaterial = true;
	/// <summary>
	/// Number of rings createNewTriangles uses to curve each cut edge down to the crater bottom.
	/// The ring step is 1/indentRings, so 3 places rings at about a third, two thirds and the
	/// bottom point.
	/// </summary>
	public int indentRings = 3;
	public bool randomize = true;

	/// <summary>
	/// Upper bound of the random shift of each crater vertex. The shift is Random.value times this
	/// span, so 0.5 moves a vertex by 0 to 0.5 local units.
	/// </summary>
	public float randomizationSpan = 0.5f;

	private Transform _trans;

	private MeshFilter _meshFilter;
	private GameObject _gobj;
	private Mesh _original;
	/// <summary>
	/// Scratch fields reused by the vertex helpers and calculateUV for intermediate results; they
	/// carry no meaning from one call to the next.
	/// </summary>
	private int _tmpIndex;
	private Vector3 _tmpNormal;
	private Vector3 _tmpVertex;
	private Vector2 _tmpTexCoord;
	private Quaternion _tmpQuaternion;

	/// <summary>
	/// Size and world hit point of the latest breakOutPart call; processBreakOut derives the local
	/// radius from _size.
	/// </summary>
	private float _size = 2f;
	private Vector3 _forcePoint = Vector.Zero;

	/// <summary>
	/// Shared by every instance. Slot 0 collects the mesh that stays on this object and slot 1 the
	/// mesh for the broken-out piece. clearTempLists empties them at the start of each break, so
	/// only one break can be built at a time.
	/// </summary>
	private static List<int>[] _tmpTriangles = new List<int>[] { new List<int>(), new List<int>() };
	private static List<Vector3>[] _tmpVertices = new List<Vector3>[] { new List<Vector3>(), new List<Vector3>() };
	private static List<Vector3>[] _tmpNormals = new List<Vector3>[] { new List<Vector3>(), new List<Vector3>() };
	private static List<Vector4>[] _tmpTangents = new List<Vector4>[] { new List<Vector4>(), new List<Vector4>() };
	private static List<Vector2>[] _tmpUV = new List<Vector2>[] { new List<Vector2>(), new List<Vector2>() };
	private static List<Vector2>[] _tmpUV2 = new List<Vector2>[] { new List<Vector2>(), new List<Vector2>() };
	private static List<Color32>[] _tmpColors32 = new List<Color32>[] { new List<Color32>(), new List<Color32>() };

	/// <summary>
	/// Per slot, maps an original vertex index to its index in the part's lists, so a vertex shared
	/// by several triangles is copied only once.
	/// </summary>
	private static Dictionary<int, int>[] _vertexIndexCache = new Dictionary<int, int>[] { new Dictionary<int, int>(4096), new Dictionary<int, int>(4096) };
	/// <summary>
	/// Per slot, maps a crater vertex position to its index. Its keys are also the set of vertices
	/// moved by the randomization pass.
	/// </summary>
	private static Dictionary<Vector3, int>[] _breakageVerticesCache = new Dictionary<Vector3, int>[] { new Dictionary<Vector3, int>(4096), new Dictionary<Vector3, int>(4096) };
	/// <summary>
	/// Triangles of the crater surface only, kept apart from _tmpTriangles so processBreakOut can
	/// recompute normals just for them.
	/// </summary>
	private static List<int>[] _newTriangleCache = new List<int>[] { new List<int>(), new List<int>() };

	/// <summary>
	/// Caches components and takes the current mesh as source geometry. It runs again after each
	/// break, so the next break cuts the already reduced mesh.
	/// </summary>
	private void initialize()
	{
		_meshFilter = GetComponent<MeshFilter>();
		_trans = transform;
		_gobj = gameObject;

		if (_meshFilter != null)
			_original = _meshFilter.mesh;
	}

	protected override void onAwake()
	{
		if(syncBreakingOverNetwork)
		{
			syncBreakingOverNetwork = false;
			Debug.LogWarning("Object "+gameObject.name+" was asking to use uLink.Network.Instantiate, but it does not even have a GetComponent<uLink.NetworkView>(). Using default Instantiation");
		}

		// Only convex mesh colliders are accepted; an object without a collider passes this check.
		var col = (MeshCollider)GetComponent<Collider>();

		if (col != null && !col.convex)
		{
			Debug.LogError("The dynamic part break out does only work for convex colliders!");
			DestroyImmediate(this);
			return;
		}

		if (prefabNewObj == null)
		{
			Debug.LogError("The dynamic part break out does need a prefab for the out-broken object!");
			DestroyImmediate(this);
			return;
		}

		if (prefabNewObj.GetComponent<MeshFilter>() == null || prefabNewObj.GetComponent<MeshCollider>() == null)
		{
			Debug.LogError("The dynamic part break out does need a prefab with at least a MeshFilter and MeshCollider as Components!");
			DestroyImmediate(this);
			return;
		}

		initialize();

		if (_trans.localScale.x == 0 || _trans.localScale.y == 0 || _trans.localScale.z == 0)
		{
			Debug.LogError("The dynamic part break out does not support scale values equals zero.");
			DestroyImmediate(this);
			return;
		}

		if (randomizationSpan <= 0 || randomizationSpan > 1)
		{
			Debug.LogError("The randomization span of the dynamic part break out needs to be between (excluding) 0 and (including) 1. It has been resetted to the standard value");
			randomizationSpan = 0.2f;
		}
		
		//init cache arrays:
		Mesh mesh = _meshFilter.mesh;

		// Presizes both slots to twice the mesh's counts, leaving room for the cut and crater
		// vertices added during a break. Capacities only ever grow, because the lists are shared
		// with instances that may have larger meshes.
		for (int i = 0; i < 2; i++)
		{
			if (_tmpTriangles[i].Capacity < mesh.triangles.Length * 2)
				_tmpTriangles[i].Capacity = mesh.triangles.Length * 2;
			if (_tmpVertices[i].Capacity < mesh.vertexCount * 2)
				_tmpVertices[i].Capacity = mesh.vertexCount * 2;
			if (_tmpNormals[i].Capacity < mesh.vertexCount * 2)
				_tmpNormals[i].Capacity = mesh.vertexCount * 2;
			if (_tmpTangents[i].Capacity < mesh.vertexCount * 2)
				_tmpTangents[i].Capacity = mesh.vertexCount * 2;
			if (_tmpUV[i].Capacity < mesh.vertexCount * 2)
				_tmpUV[i].Capacity = mesh.vertexCount * 2;
			if (_tmpUV2[i].Capacity < mesh.vertexCount * 2)
				_tmpUV2[i].Capacity = mesh.vertexCount * 2;
			if (_tmpColors32[i].Capacity < mesh.vertexCount * 2)
				_tmpColors32[i].Capacity = mesh.vertexCount * 2;
			if (_newTriangleCache[i].Capacity < mesh.triangles.Length * 2)
				_newTriangleCache[i].Capacity = mesh.vertexCount * 2;
		}
	}


	private void clearTempLists()
	{
		for (int i = 0; i < 2; i++)
		{
			_tmpTriangles[i].Clear();
			_tmpVertices[i].Clear();
			_tmpNormals[i].Clear();
			_tmpTangents[i].Clear();
			_tmpUV[i].Clear();
			_tmpUV2[i].Clear();
			_tmpColors32[i].Clear();
			_newTriangleCache[i].Clear();
			
			_vertexIndexCache[i].Clear();
			_breakageVerticesCache[i].Clear();
		}
	}

	/// <summary>
	/// Copies one original vertex with its channels into a part and returns the new index. Channels
	/// missing in the source stay empty in the part, except color, which always gets a value so the
	/// color list matches the vertex list in length.
	/// </summary>
	private int copyVertex(int partIndex, int vertexIndex)
	{
		if (_vertexIndexCache[partIndex].TryGetValue(vertexIndex, out _tmpIndex))
			return _tmpIndex;

		_tmpIndex = _tmpVertices[partIndex].Count;

		_tmpVertices[partIndex].Add(_original.vertices[vertexIndex]);

		if (_original.normals.Length > 0)
			_tmpNormals[partIndex].Add(_original.normals[vertexIndex]);

		if (_original.tangents.Length > 0)
			_tmpTangents[partIndex].Add(_original.tangents[vertexIndex]);

		if (_original.uv.Length > 0) 
			_tmpUV[partIndex].Add(_original.uv[vertexIndex]);

		if (_original.uv2.Length > 0)
			_tmpUV2[partIndex].Add(_original.uv2[vertexIndex]);

		if (_original.colors32.Length > 0)
			_tmpColors32[partIndex].Add(_original.colors32[vertexIndex]);
		else if (_original.colors.Length > 0)
			_tmpColors32[partIndex].Add(_original.colors[vertexIndex]);
		else
			_tmpColors32[partIndex].Add(Color.white);

		_vertexIndexCache[partIndex].Add(vertexIndex, _tmpIndex);

		return _tmpIndex;
	}

	/// <summary>
	/// Adds the point at fraction factor along the original edge v0→v1 and interpolates every
	/// channel the same way. A vertex already at exactly that position is reused, found by a linear
	/// IndexOf over the part's vertices, so neighbouring triangles sharing a cut edge get the same
	/// vertex.
	/// </summary>
	private int addInterpolatedVertex(int partIndex, int v0, int v1, float factor)
	{
		//check if vertex with this position exists already
		_tmpIndex = _tmpVertices[partIndex].IndexOf(Vector3.Lerp(_original.vertices[v0], _original.vertices[v1], factor));
		if (_tmpIndex == -1)
		{
			_tmpIndex = _tmpVertices[partIndex].Count;
			_tmpVertices[partIndex].Add(Vector3.Lerp(_original.vertices[v0], _original.vertices[v1], factor));

			if (_original.normals.Length > 0)
				_tmpNormals[partIndex].Add(Vector3.Lerp(_original.normals[v0], _original.normals[v1], factor));

			if (_original.tangents.Length > 0)
				_tmpTangents[partIndex].Add(Vector4.Lerp(_original.tangents[v0], _original.tangents[v1], factor));

			if (_original.uv.Length > 0)
				_tmpUV[partIndex].Add(Vector2.Lerp(_original.uv[v0], _original.uv[v1], factor));

			if (_original.uv2.Length > 0) 
				_tmpUV2[partIndex].Add(Vector2.Lerp(_original.uv2[v0], _original.uv2[v1], factor));

			if (_original.colors32.Length > 0)
				_tmpColors32[partIndex].Add(Color.Lerp(_original.colors32[v0], _original.colors32[v1], factor));
			else if (_original.colors.Length > 0)
				_tmpColors32[partIndex].Add(Color.Lerp(_original.colors[v0], _original.colors[v1], factor));
			else
				_tmpColors32[partIndex].Add(Color.white);
		}

		return _tmpIndex;
	}

	/// <summary>
	/// Adds a crater vertex at pos, reusing one already added to this part at the same position.
	/// Its normal points from pos toward center for part 0 and away from center for part 1.
	/// Tangents start at zero and are set later in processBreakOut.
	/// </summary>
	private int addNewVertex(int partIndex, Vector3 pos, Vector3 center, Vector3 surfaceNormal)
	{
		//newVector
		if (!_breakageVerticesCache[partIndex].TryGetValue(pos, out _tmpIndex))
		{
			_tmpIndex = _tmpVertices[partIndex].Count;
			_tmpVertices[partIndex].Add(pos);

			_tmpNormal = (center - pos).normalized;

			if (_original.normals.Length > 0) 
				_tmpNormals[partIndex].Add((partIndex == 0 ? 1f : -1f) * _tmpNormal);

			if (_original.tangents.Length > 0)
				_tmpTangents[partIndex].Add(Vector.Zero);

			//tex-coords get calculated orthogonal-alined to the tangent (normal) vector starting exactly at the break object position (center)
			var _tempUV = calculateUV(pos, center, surfaceNormal);
			if (_original.uv.Length > 0)
				_tmpUV[partIndex].Add(_tempUV);

			if (_original.uv2.Length > 0)
				_tmpUV2[partIndex].Add(_tempUV);

			if (!useSpecialDestructionMaterial)
				_tmpColors32[partIndex].Add(Color.white);
			else
				_tmpColors32[partIndex].Add(new Color(1, 1, 1, 0));

			_breakageVerticesCache[partIndex].Add(pos, _tmpIndex);
		}

		return _tmpIndex;
	}

	/// <summary>
	/// Rotates the direction from center to pos so surfaceNormal maps to world up, then projects it
	/// stereographically onto the XZ plane. For example, a rotated direction of (1,0,0), with y =
	/// 0, maps to (1,0).
	/// </summary>
	private Vector2 calculateUV(Vector3 pos, Vector3 center, Vector3 surfaceNormal)
	{
		_tmpQuaternion = Quaternion.FromToRotation(surfaceNormal, Vector.Up);
		_tmpVertex = (pos - center).normalized;
		_tmpVertex = _tmpQuaternion * _tmpVertex;
		return new Vector2(_tmpVertex.x / (1 - _tmpVertex.y), _tmpVertex.z / (1 - _tmpVertex.y));
	}

	/// <summary>
	/// Codes a vertex as 1 inside, 3 exactly on and 9 outside the sphere. These codes make each
	/// mix's three-code sum unique: 11 is only 9+1+1 (one outside, two inside), 13 only 9+3+1 and
	/// 19 only 9+9+1.
	/// </summary>
	private int calcSide(Vector3 centerPoint, float radius, Vector3 originalVector)
	{
		const int sideInside = 1; //inside the sphere
		const int sideOutside = 9; //outside the sphere
		int distance = 0;

		float localDistance = Vector3.Distance(originalVector, centerPoint);
		distance = localDistance < radius ? sideInside : (localDistance == radius ? 3 : sideOutside); //3: exactly on the sphere

		return distance;
	}

	/// <summary>
	/// Solves |origin + t·heading − center|² = radius² for a unit heading, hence a = 1. It returns
	/// the nearest non-negative root divided by the edge length, which is the fraction along the
	/// edge that addInterpolatedVertex expects. It returns -1 when the line misses the sphere or
	/// both roots lie behind the start.
	/// </summary>
	private float findLineSphereIntersection(int startIndex, int endIndex, Vector3 center, float radius)
	{
		Vector3 origin = _original.vertices[startIndex];
		Vector3 terminus = _original.vertices[endIndex];

		Vector3 _heading1 = terminus - origin;
		float magnitude = _heading1.magnitude;
		_heading1.Normalize();

		float lambda1 = -1;

		Vector3 _direction1 = origin - center;
		float a = 1;
		float b = 2 * Vector3.Dot(_heading1, _direction1);
		float c = Vector3.Dot(_direction1, _direction1) - radius * radius;

		float discriminant = b * b - 4 * a * c;

		if (discriminant < 0)
			return -1f;
		discriminant = Mathf.Sqrt(discriminant);

		// Takes the root whose sign avoids cancellation and gets the other one as c/t0, the
		// product of roots. Example: start 2 from center heading straight at it, radius 1, edge
		// length 4 gives b = -4, c = 3, square root 2, t0 = 3 and t2 = 1. After the swap lambda is
		// 1, so the result is 0.25.
		float t0;
		if (b < 0)
			t0 = (-b - discriminant) / 2 * a;
		else
			t0 = (-b + discriminant) / 2 * a;

		float t1 = t0 / a;
		float t2 = c / t0;

		if (t1 > t2)
		{
			float swap = t1;
			t1 = t2;
			t2 = swap;
		}
		if (t2 < 0)
			return -1f;
		lambda1 = t1 < 0 ? t2 : t1;

		float result = lambda1 * (1f / magnitude);

		return result;
	}

	/// <summary>
	/// Stores hit and size, instantiates the prefab at this object's position and rotation, and
	/// splits the mesh between the two. Returns the new piece, or null on the networked path.
	/// </summary>
	public GameObject breakOutPart(Vector3 point, float size)
	{
		_forcePoint = point;
		_size = size;
		GameObject newObj = null;

		if(!syncBreakingOverNetwork)
		{
			newObj = Instantiate(prefabNewObj, _trans.position, _trans.rotation) as GameObject;

			processBreakOut(newObj, _forcePoint, _size);
		}

		return newObj;
	}

	private void processBreakOut(GameObject newObj, Vector3 forcePoint, float strength)
	{
		clearTempLists();

		Vector3 surfaceNormal = new Vector3(0, 1, 0);

		Vector3 localHitPoint = Vector3.zero;
		localHitPoint = _trans.InverseTransformPoint(forcePoint);

		// Converts the world size to local units using the largest scale axis. For example, size 1
		// with scale (2,1,1) gives radius 0.5.
		float radius = _size / Mathf.Max(Mathf.Max(_trans.localScale.x, _trans.localScale.y), _trans.localScale.z);
		GameObject debugO;
		MeshRenderer debugRenderer;

		if (displayDebugsphere)
		{
			debugO = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			Destroy(debugO.GetComponent<SphereCollider>());

			debugO.transform.position = forcePoint;
			// The debug sphere has a world diameter of twice strength, matching the crater's world
			// size.
			debugO.transform.localScale = new Vector3(strength * 2, strength * 2, strength * 2);

			debugRenderer = debugO.GetComponent<MeshRenderer>();
			debugRenderer.material.color = new Color(0.5f, 0.5f, 1f, 0.5f);
			debugRenderer.material.shader = Shader.Find("Transparent/Diffuse");
		}

		Vector3 originalCenter = _original.bounds.center;
		// Crater bottom: the point one radius from the hit toward the mesh bounds center. Every
		// cut edge is curved down to it.
		Vector3 vectTo = localHitPoint + radius * (originalCenter - localHitPoint).normalized;

		int side0 = 0;
		int side1 = 0;
		int side2 = 0;

		int newIndexVectToMostExternal = 0;

		// Each source triangle goes to part 0 (outside), to part 1 (inside), or is split along the
		// sphere between both.
		for (int i = 0; i < _original.triangles.Length / 3; i++)
		{
			int _tmp3 = i * 3;

			Vector3 vert0 = _original.vertices[_original.triangles[_tmp3]];
			Vector3 vert1 = _original.vertices[_original.triangles[_tmp3 + 1]];
			Vector3 vert2 = _original.vertices[_original.triangles[_tmp3 + 2]];

			side0 = calcSide(localHitPoint, radius, vert0);
			side1 = calcSide(localHitPoint, radius, vert1);
			side2 = calcSide(localHitPoint, radius, vert2);
			// The sum identifies the mix of codes; every possible combination of 1, 3 and 9 yields
			// a different sum.
			int side = side0 + side1 + side2;

			//all points outside or on the sphere
			if (side == 27 || side == 21 || side == 15 || side == 9)
			{
				var index0 = copyVertex(0, _original.triangles[_tmp3]);
				var index1 = copyVertex(0, _original.triangles[_tmp3 + 1]);
				var index2 = copyVertex(0, _original.triangles[_tmp3 + 2]);

				addTriangle(0, index0, index1, index2);
			}
			//all points inside or on the sphere
			if (side == 3 || side == 5 || side == 7 || side == 9)
			{
				// A sum of 9 (all three vertices on the sphere) also matched the test above, so
				// such a triangle goes into both parts.
				var index0 = copyVertex(1, _original.triangles[_tmp3]);
				var index1 = copyVertex(1, _original.triangles[_tmp3 + 1]);
				var index2 = copyVertex(1, _original.triangles[_tmp3 + 2]);

				addTriangle(1, index0, index1, index2);
			}

			// One vertex outside, two inside: index0 is the outside corner. Part 0 keeps the
			// triangle of that corner and the two cut points. Part 1 keeps a quad of the two
			// inside corners and the cut points, built from two triangles. The side1 branch flips
			// the winding, and each part then gets a crater wall along its cut edge.
			if (side == 11)
			{
				var index0 = side0 != 9 ? (side1 != 9 ? _original.triangles[_tmp3 + 2] : _original.triangles[_tmp3 + 1]) : _original.triangles[_tmp3];
				var index1 = side0 != 1 ? _original.triangles[_tmp3 + 1] : _original.triangles[_tmp3];
				var index2 = side2 != 1 ? _original.triangles[_tmp3 + 1] : _original.triangles[_tmp3 + 2];

				float heading0 = findLineSphereIntersection(index0, index1, localHitPoint, radius);
				float heading1 = findLineSphereIntersection(index0, index2, localHitPoint, radius);

				var newIndex = copyVertex(0, index0);
				var newVector0 = addInterpolatedVertex(0, index0, index1, heading0);
				var newVector1 = addInterpolatedVertex(0, index0, index2, heading1);

				if (side1 != 9)
				{
					addTriangle(0, newIndex, newVector0, newVector1);
					createNewTriangles(0, newVector0, newVector1, vectTo, localHitPoint, radius, surfaceNormal);
				}
				else
				{
					addTriangle(0, newVector1, newVector0, newIndex);
					createNewTriangles(0, newVector1, newVector0, vectTo, localHitPoint, radius, surfaceNormal);
				}

				newIndex = copyVertex(1, index1);

				var index4 = copyVertex(1, index2);

				newVector0 = addInterpolatedVertex(1, index0, index1, heading0);
				var newVector2 = addInterpolatedVertex(1, index0, index2, heading1);

				if (side1 != 9)
				{
					addTriangle(1, newIndex, index4, newVector0);
					addTriangle(1, index4, newVector2, newVector0);
					createNewTriangles(1, newVector2, newVector0, vectTo, localHitPoint, radius, surfaceNormal);
				}
				else
				{
					addTriangle(1, newVector0, index4, newIndex);
					addTriangle(1, newVector0, newVector2, index4);
					createNewTriangles(1, newVector0, newVector2, vectTo, localHitPoint, radius, surfaceNormal);
				}
			}
			else if (side == 13)
			{
				//one point outside, one inside and one exactly on the sphere
				var index0 = side0 != 9 ? (side1 != 9 ? _original.triangles[_tmp3 + 2] : _original.triangles[_tmp3 + 1]) : _original.triangles[_tmp3];
				// index1 is the inside vertex and index2 the one on the sphere; only the edge
				// index0→index2 is cut. newVertex is 1 or 2 depending on the order of the three
				// codes around the triangle, and picks one of the two windings below.
				var index1 = side0 != 1 ? (side1 != 1 ? _original.triangles[_tmp3 + 2] : _original.triangles[_tmp3 + 1]) : _original.triangles[_tmp3];
				var index2 = side0 != 3 ? (side1 != 3 ? _original.triangles[_tmp3 + 2] : _original.triangles[_tmp3 + 1]) : _original.triangles[_tmp3];

				float heading0 = findLineSphereIntersection(index0, index2, localHitPoint, radius);

				int newVertex = 0;

				if (side0 == 9)
					newVertex = side1 == 1 ? 1 : 2;
				else if (side0 == 3)
					newVertex = side1 == 9 ? 1 : 2;
				else
					newVertex = side1 == 3 ? 1 : 2;

				var newIndex = copyVertex(0, index0);
				var newVector0 = copyVertex(0, index1);
				var newVector1 = addInterpolatedVertex(0, index0, index2, heading0);

				if (newVertex == 1)
				{
					addTriangle(0, newIndex, newVector0, newVector1);
					createNewTriangles(0, newVector0, newVector1, vectTo, localHitPoint, radius, surfaceNormal);
				}
				else
				{
					addTriangle(0, newVector1, newVector0, newIndex);
					createNewTriangles(0, newVector1, newVector0, vectTo, localHitPoint, radius, surfaceNormal);
				}

				newIndex = copyVertex(1, index1);
				newVector0 = copyVertex(1, index2);
				newVector1 = addInterpolatedVertex(1, index0, index2, heading0);

				if (newVertex == 1)
				{
					addTriangle(1, newIndex, newVector0, newVector1);
					createNewTriangles(1, newIndex, newVector1, vectTo, localHitPoint, radius, surfaceNormal);
				}
				else
				{
					addTriangle(1, newVector1, newVector0, newIndex);
					createNewTriangles(1, newVector1, newIndex, vectTo, localHitPoint, radius, surfaceNormal);
				}
			}
			else if (side == 19)
			{
				// Two vertices outside, one inside: newIndexVectToMostExternal is the inside
				// vertex, and both edges from the outside corners to it are cut. Part 0 gets the
				// quad of outside corners and cut points, and part 1 gets the triangle of the
				// inside corner and cut points.
				newIndexVectToMostExternal = side0 != 1 ? (side1 != 1 ? _original.triangles[_tmp3 + 2] : _original.triangles[_tmp3 + 1]) : _original.triangles[_tmp3];

				var index0 = side0 != 9 ? _original.triangles[_tmp3 + 1] : _original.triangles[_tmp3];
				var index1 = side2 != 9 ? _original.triangles[_tmp3 + 1] : _original.triangles[_tmp3 + 2];

				float heading1 = findLineSphereIntersection(index0, newIndexVectToMostExternal, localHitPoint, radius);
				float heading0 = findLineSphereIntersection(index1, newIndexVectToMostExternal, localHitPoint, radius);

				var newIndex = copyVertex(0, index0);
				var newVector0 = copyVertex(0, index1);
				var newVector1 = addInterpolatedVertex(0, index0, newIndexVectToMostExternal, heading1);
				var newVector2 = addInterpolatedVertex(0, index1, newIndexVectToMostExternal, heading0);

				if (side1 != 1)
				{
					addTriangle(0, newIndex, newVector0, newVector1);
					addTriangle(0, newVector0, newVector2, newVector1);
					createNewTriangles(0, newVector2, newVector1, vectTo, localHitPoint, radius, surfaceNormal);
				}
				else
				{
					addTriangle(0, newVector1, newVector0, newIndex);
					addTriangle(0, newVector1, newVector2, newVector0);
					createNewTriangles(0, newVector1, newVector2, vectTo, localHitPoint, radius, surfaceNormal);
				}

				newIndex = copyVertex(1, newIndexVectToMostExternal);
				newVector0 = addInterpolatedVertex(1, index0, newIndexVectToMostExternal, heading1);
				newVector1 = addInterpolatedVertex(1, index1, newIndexVectToMostExternal, heading0);

				if (side1 != 1)
				{
					addTriangle(1, newIndex, newVector0, newVector1);
					createNewTriangles(1, newVector0, newVector1, vectTo, localHitPoint, radius, surfaceNormal);
				}
				else
				{
					addTriangle(1, newVector1, newVector0, newIndex);
					createNewTriangles(1, newVector1, newVector0, vectTo, localHitPoint, radius, surfaceNormal);
				}
			}
		}

		// Shifts each crater vertex along its direction to the hit point by Random.value times
		// randomizationSpan (dividing by 1/span multiplies by it). Part 0 vertices move toward the
		// hit and part 1 vertices away, each part drawing its own values.
		if (randomize)
		{
			for (int i = 0; i < 2; i++)
			{
				foreach (Vector3 vector in _breakageVerticesCache[i].Keys)
				{
					Vector3 direction = (localHitPoint - vector).normalized;
					_tmpVertices[i][_breakageVerticesCache[i][vector]] = vector + ((i == 0 ? 1 : -1) * (Random.value / (1.0f / randomizationSpan)) * direction);
				}
			}
		}
			
		for (int i = 0; i < 2; i++)
		{
			// Normals are rebuilt only when the part has one per vertex, which happens only if the
			// source mesh had normals.
			if (_tmpNormals[i].Count != _tmpVertices[i].Count)
				continue;

			// For each crater triangle, adds the face normal to its three vertices and
			// renormalizes at once. A shared vertex therefore ends with a blend weighted toward
			// the triangles processed later.
			for (int j = 0; j < _newTriangleCache[i].Count / 3; j++)
			{
				int _tmp = j * 3;

				int index0 = _newTriangleCache[i][_tmp];
				int index1 = _newTriangleCache[i][_tmp + 1];
				int index2 = _newTriangleCache[i][_tmp + 2];

				Vector3 v1 = _tmpVertices[i][index0];
				Vector3 v2 = _tmpVertices[i][index1];
				Vector3 v3 = _tmpVertices[i][index2];


				Vector3 n = Vector3.Cross(v2 - v1, v3 - v1);
				var nn = n.normalized;

				_tmpNormals[i][index0] += nn;
				_tmpNormals[i][index1] += nn;
				_tmpNormals[i][index2] += nn;

				_tmpNormals[i][index0] = _tmpNormals[i][index0].normalized;
				_tmpNormals[i][index1] = _tmpNormals[i][index1].normalized;
				_tmpNormals[i][index2] = _tmpNormals[i][index2].normalized;

				// Tangents are set perpendicular to the vertex normal and surfaceNormal. The
				// Vector3 result is stored in a Vector4 list, so w becomes 0.
				if (_tmpTangents[i].Count == _tmpVertices[i].Count)
				{
					_tmpTangents[i][index0] = Vector3.Cross(_tmpNormals[i][index0], surfaceNormal).normalized;
					_tmpTangents[i][index1] = Vector3.Cross(_tmpNormals[i][index1], surfaceNormal).normalized;
					_tmpTangents[i][index2] = Vector3.Cross(_tmpNormals[i][index2], surfaceNormal).normalized;
				}
			}
		}

		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// mesh's current vertex count.
		var mesh = new[] {new Mesh(), new Mesh()};
		for (int i = 0; i < 2; i++)
		{
			mesh[i].name = _original.name + "_part" + i;
			mesh[i].vertices = _tmpVertices[i].ToArray();
			mesh[i].normals = _tmpNormals[i].ToArray();
			mesh[i].tangents = _tmpTangents[i].ToArray();
			mesh[i].uv = _tmpUV[i].ToArray();
			mesh[i].uv2 = _tmpUV2[i].ToArray();
			mesh[i].colors32 = _tmpColors32[i].ToArray();
			mesh[i].triangles = _tmpTriangles[i].ToArray();
		}

		// Part 0 replaces this object's mesh and part 1 the new object's. Setting sharedMesh to
		// null before reassigning makes the collider rebuild from the new geometry.
		GameObject[] parts = { _gobj, newObj };
		for (int i = 0; i < 2; i++)
		{
			parts[i].GetComponent<MeshFilter>().mesh = mesh[i];
			MeshCollider meshCollider = parts[i].GetComponent<MeshCollider>();
			if (meshCollider != null)
			{
				meshCollider.sharedMesh = null;
				meshCollider.sharedMesh = mesh[i];
			}
		}

		// Reloads _original, which is now the part 0 mesh.
		initialize();
		
		newObj.transform.localScale = _gobj.transform.localScale;
		// Translate moves the piece 2 units along its own local y axis, since Space.Self is the
		// default.
		newObj.transform.Translate(0, 2, 0);
		newObj.GetComponent<Renderer>().material = _gobj.GetComponent<Renderer>().material;
	}

	private void addTriangle(int part, int indexV1, int indexV2, int indexV3)
	{
		_tmpTriangles[part].Add(indexV1);
		_tmpTriangles[part].Add(indexV2);
		_tmpTriangles[part].Add(indexV3);
	}

	private void addNewTriangle(int part, int indexV1, int indexV2, int indexV3) //used only in createNewTriangles-method
	{
		_newTriangleCache[part].Add(indexV1);
		_newTriangleCache[part].Add(indexV2);
		_newTriangleCache[part].Add(indexV3);
	}

	/// <summary>
	/// Builds the crater wall for one cut edge whose two ends lie on the sphere. It first adds
	/// crater copies of both ends at the same positions, linked to the originals by two triangles.
	/// It then walks rings: at fraction i, the directions from center to each end are slerped
	/// toward vTo's direction and placed on the sphere, and the last ring is vTo itself.
	/// </summary>
	private void createNewTriangles(int part, int indexVector1, int indexVector2, Vector3 vTo, Vector3 center, float radius, Vector3 surfaceNormal)
	{
		Vector3 direction0 = (_tmpVertices[part][indexVector1] - center).normalized;
		Vector3 direction1 = (_tmpVertices[part][indexVector2] - center).normalized;

		Vector3 vectNorm = (vTo - center).normalized;

		var newVect0 = addNewVertex(part, _tmpVertices[part][indexVector1], center, surfaceNormal);
		var newVect1 = addNewVertex(part, _tmpVertices[part][indexVector2], center, surfaceNormal);

		addTriangle(part, indexVector2, indexVector1, newVect0);
		addTriangle(part, indexVector2, newVect0, newVect1);

		addNewTriangle(part, indexVector2, indexVector1, newVect0);
		addNewTriangle(part, indexVector2, newVect0, newVect1);

		float step = 1.0f / indentRings;
		for (float i = step; i <= 1; i += step)
		{
			Vector3 nV0 = i < 1 ? Vector3.Slerp(direction0, vectNorm, i) * radius + center : vTo;
			Vector3 nV1 = i < 1 ? Vector3.Slerp(direction1, vectNorm, i) * radius + center : vTo;

			var index0 = addNewVertex(part, nV0, center, surfaceNormal);
			var index1 = addNewVertex(part, nV1, center, surfaceNormal);

			addTriangle(part, newVect1, newVect0, index0);
			addNewTriangle(part, newVect1, newVect0, index0);

			// At the bottom both ends map to vTo and the position cache returns the same index, so
			// a single triangle closes the strip.
			if (index0 != index1)
			{
				addTriangle(part, newVect1, index0, index1);
				addNewTriangle(part, newVect1, index0, index1);
			}

			newVect0 = index0;
			newVect1 = index1;
		}
	}
}
