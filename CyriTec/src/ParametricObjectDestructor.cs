/*
 * Cuts a mesh in two along a plane when a collision is fast enough, keeping one half on this
 * object and giving the other to a new prefab instance. OnCollisionEnter builds the plane from the
 * first contact and the centre of mass and calls splitObject. splitObject checks the remaining
 * split budget and a rate limit shared by all instances, then instantiates the prefab and calls
 * processSplitting. processSplitting cuts the crossing triangles, sorts the rest by side, and
 * closes each cut with a cap of rings around the border's centre. It then gives both objects their
 * new mesh, half the mass and a smaller budget; all per-part buffers are static lists that every
 * instance reuses and that are cleared at the start of each split.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Splits the object into two parts along a plane when it is hit hard enough.
/// </summary>

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("selrolix-studios/Effects/Parametric Object Destructor")]
public class ParametricObjectDestructor : GARRETRAMonoBehaviour{
	/// <summary>
	/// Prefab instantiated to hold the second half; when it is missing, splitObject only logs a
	/// warning and does nothing.
	/// </summary>
	[HideInInspector]
	public GameObject prefabOfThisObject;
	/// <summary>
	/// Splits left for this object; each split gives both halves this value minus one, and at zero
	/// or below the next split attempt removes this component instead of splitting.
	/// </summary>
	public int maxNumberOfTotalSplitting = 2;
	public bool logInfo;
	public bool syncSplittingOverNetwork;
	/// <summary>
	/// Compared against the relative collision speed rather than a force; both sides are squared,
	/// so 30 means a closing speed of at least 30 units per second.
	/// </summary>
	public float minImpactForceToSplit = 30.0f;
	/// <summary>
	/// Together with the inwards value below, this is the Random.Range minimum/maximum pair used to
	/// offset cap vertices along the cut normal.
	/// </summary>
	public float maxSplitJiggynessLengthOutwards = 0.1f;
	public float maxSplitJiggynessLengthInwards = -0.1f;
	/// <summary>
	/// Number of intermediate rings between the cap centre and the border; with 0, each border
	/// point gets one vertex and one triangle.
	/// </summary>
	public int splitSurfaceGeometrySubdivision = 1;
	public bool reduceJiggynessAndSubdivionOnSplit = true;
	public bool useSpecialDestructionMaterial = true;
	public float destructionPeriod = 1.0f;
	/// <summary>
	/// Static, so this limit and the counter below are shared by every instance: at most this many
	/// splits can start within one destructionPeriod across all objects.
	/// </summary>
	public static int maxDestructionsWithinPeriod = 2;
	static int _destroyedInCurrPeriodCount = 0;
	const int MAX_BIPARTITION = 2;
	/// <summary>
	/// Cut-edge points recorded in pairs, two for each triangle the plane crosses, later used to
	/// build the caps.
	/// </summary>
	static List<Vector3> _tmpBorderPos = new List<Vector3>();
	/// <summary>
	/// Scratch buffers indexed by part, where part 0 collects the plane's negative side and part 1
	/// the positive side; onAwake pre-sizes them to the original mesh's counts.
	/// </summary>
	static List<int>[] _tmpTriangles = new List<int>[]{new List<int>(), new List<int>()};
	static List<Vector3>[] _tmpVertices = new List<Vector3>[]{new List<Vector3>(), new List<Vector3>()};
	static List<Vector3>[] _tmpNormals = new List<Vector3>[]{new List<Vector3>(), new List<Vector3>()};
	static List<Vector4>[] _tmpTangents = new List<Vector4>[]{new List<Vector4>(), new List<Vector4>()};
	static List<Vector2>[] _tmpUV = new List<Vector2>[]{new List<Vector2>(), new List<Vector2>()};
	static List<Vector2>[] _tmpUV2 = new List<Vector2>[]{new List<Vector2>(), new List<Vector2>()};
	static List<Color32>[] _tmpColors32 = new List<Color32>[]{new List<Color32>(), new List<Color32>()};
	Rigidbody _rb;
	Transform _trans;
	MeshFilter _meshFilter;
	GameObject _gobj;
	Mesh _original;

	/// <summary>
	/// Caches components and pre-sizes the shared buffers. A non-convex MeshCollider logs an error
	/// and removes this component at once. The network flag is cleared here, so splitObject
	/// instantiates locally unless the flag is set again later.
	/// </summary>
	protected override void onAwake(){
		_rb = (GetComponent(typeof (Rigidbody)) as Rigidbody);
		_meshFilter = (GetComponent(typeof (MeshFilter)) as MeshFilter);
		_trans = transform;
		_gobj = gameObject;
		_original = _meshFilter.mesh;
		MeshCollider col = (MeshCollider)GetComponent<Collider>();
		if (col != null && col.convex == false){
			Debug.LogError("The parametric object destruction script does only work for convex colliders!");
			DestroyImmediate(this);
		}
		if (syncSplittingOverNetwork == true){
			syncSplittingOverNetwork = false;
			Debug.LogWarning("Object " + _gobj.name + " was asking to use uLink.Network.Instantiate, but it does not even have a GetComponent<uLink.NetworkView>(). Using default Instantiation");
		}
		Mesh m = _meshFilter.mesh;
		for (int j = 0; j < MAX_BIPARTITION; j++){
			if (_tmpTriangles[j].Capacity < m.triangles.Length)
				_tmpTriangles[j].Capacity = m.triangles.Length;
			if (_tmpVertices[j].Capacity < m.vertexCount)
				_tmpVertices[j].Capacity = m.vertexCount;
			if (_tmpNormals[j].Capacity < m.vertexCount)
				_tmpNormals[j].Capacity = m.vertexCount;
			if (_tmpTangents[j].Capacity < m.vertexCount)
				_tmpTangents[j].Capacity = m.vertexCount;
			if (_tmpUV[j].Capacity < m.vertexCount)
				_tmpUV[j].Capacity = m.vertexCount;
			if (_tmpUV2[j].Capacity < m.vertexCount)
				_tmpUV2[j].Capacity = m.vertexCount;
			if (_tmpColors32[j].Capacity < m.vertexCount)
				_tmpColors32[j].Capacity = m.vertexCount;
		}
		if (_tmpBorderPos.Capacity < m.vertexCount){
			_tmpBorderPos.Capacity = m.vertexCount;
		}
	}
	
	/// <summary>
	/// Ensures temp lists are empty.
	/// </summary>
	void clearTempLists(){
		for (int j = 0; j < MAX_BIPARTITION; j++){
			_tmpTriangles[j].Clear();
			_tmpVertices[j].Clear();
			_tmpNormals[j].Clear();
			_tmpTangents[j].Clear();
			_tmpUV[j].Clear();
			_tmpUV2[j].Clear();
			_tmpColors32[j].Clear();
		}
		_tmpBorderPos.Clear();
	}
	
	/// <summary>
	/// A mark of -2 means unassigned, so the first whole triangle to touch a vertex claims it for
	/// its side; a later triangle from the other side sets the mark to 0, so the vertex is copied
	/// into both parts.
	/// </summary>
	void updateVertexBipartition(int ti, int[] vertexBipartition, int side){
		if (vertexBipartition[ti] == -2)
			vertexBipartition[ti] = side;
		else if (vertexBipartition[ti] != side){
			vertexBipartition[ti] = 0; // Vertex needs splitting later on
			Debug.LogWarning("This situation should not occur anymore!");
		}
	}
	
	/// <summary>
	/// Appends a copy of the original vertex, with each attribute the original mesh has, to the
	/// part's buffers and returns its index within that part. Colour falls back from colors32 to
	/// colors to white, so the colour list always grows with the vertex list.
	/// </summary>
	int addVertex(int partIndex, int vertexIndex){
		int result = _tmpVertices[partIndex].Count;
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
		
		
		return result;
	}
	
	/// <summary>
	/// Works like addVertex, but blends the two originals' attributes by factor: 0 gives v0 and 1
	/// gives v1, so 0.25 places the point a quarter of the way from v0 to v1.
	/// </summary>
	int addInterpolatedVertex(int partIndex, int v0, int v1, float factor){
		int result = _tmpVertices[partIndex].Count;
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
		
		
		
		return result;
	}
	
	/// <summary>
	/// Adds a cap vertex whose normal and tangent are the plane normal and planeBaseX, flipped for
	/// part 1 so each cap faces out of its own half. Its uv is the position projected onto the two
	/// plane axes, which gives a planar mapping across the cut.
	/// </summary>
	int addSplitPlaneVertex(int partIndex, Vector3 pos, Plane splitPlane, Vector3 planeBaseX, Vector3 planeBaseY){
		int result = _tmpVertices[partIndex].Count;
		_tmpVertices[partIndex].Add(pos);

		if (_original.normals.Length > 0)
			_tmpNormals[partIndex].Add(((partIndex != 1) ? 1.0f : -1.0f) * splitPlane.normal);
		// Doing it because I don't wanna change texCoord2 when using decals on parts of Parametric objects
		if (_original.tangents.Length > 0)
			_tmpTangents[partIndex].Add(((partIndex != 1) ? 1.0f : -1.0f) * planeBaseX);
		if (_original.uv2.Length > 0)
			_tmpUV2[partIndex].Add(Vector.Zero2);
		if (_original.uv.Length > 0)
			_tmpUV[partIndex].Add(new Vector2(Vector3.Dot(planeBaseX, pos), Vector3.Dot(planeBaseY, pos)));
		if (useSpecialDestructionMaterial == false)
			_tmpColors32[partIndex].Add(Color.white);
		else
			_tmpColors32[partIndex].Add(new Color(1.0f, 1.0f, 1.0f, 0.0f)); // Alpha Value can be used to control self illumination
		
		return result;
	}
	
	/// <summary>
	/// Returns where the plane crosses edges v0→v1 and v0→v2 as fractions of each edge. Raycast
	/// gives a distance in units along the normalized ray, and dividing by the edge length turns
	/// that into a 0..1 lerp factor; for example, a 4-unit edge hit 1 unit from v0 gives 0.25.
	/// </summary>
	void calcTrisPlaneIntersection(int v0, int v1, int v2, Plane splitPlane, out float point01, out float point02){
		Vector3 rayDir = _original.vertices[v1] - _original.vertices[v0];
		splitPlane.Raycast(new Ray(_original.vertices[v0], rayDir), out point01);
		float normalFactor = 1.0f / rayDir.magnitude;
		point01 *= normalFactor;
		
		rayDir = _original.vertices[v2] - _original.vertices[v0];
		splitPlane.Raycast(new Ray(_original.vertices[v0], rayDir), out point02);
		normalFactor = 1.0f / rayDir.magnitude;
		point02 *= normalFactor;
	}
	
	
	/// <summary>
	/// The cut plane contains the contact normal and the line from the centre of mass to the
	/// contact point, so it passes through the impact. When these two are parallel, the cross
	/// product is zero and no split happens.
	/// </summary>
	void OnCollisionEnter(Collision coll){
		if (coll.contacts.Length == 0)
			return;
		if (coll.relativeVelocity.sqrMagnitude < minImpactForceToSplit * minImpactForceToSplit)
			return;
		Vector3 planeNormal = Vector3.Cross(coll.contacts[0].normal, coll.contacts[0].point - _rb.worldCenterOfMass);
		if (planeNormal.normalized == Vector3.zero)
			return;
		splitObject(coll.contacts[0].point, planeNormal.normalized);
	}
	
	public void splitObject(Vector3 crackingPoint, Vector3 planeNormal){
		if (prefabOfThisObject == null){
			Debug.LogWarning ("Destroyable objects need to have a prefab in place, but it could not been found!", gameObject);
			return;
		}
		if (maxNumberOfTotalSplitting <= 0){
			// Removal waits while a counter decrement is still pending, so that call still runs.
			Destroy(this, IsInvoking("reduceDestructionCounter") ? destructionPeriod : 0.0f);
			return;
		}
		// Each split that starts raises the shared counter and schedules one decrement after
		// destructionPeriod, so each split's count expires on its own.
		if (_destroyedInCurrPeriodCount >= maxDestructionsWithinPeriod)
			return;
		_destroyedInCurrPeriodCount++;
		Invoke("reduceDestructionCounter", destructionPeriod);
		if (syncSplittingOverNetwork == false){
			GameObject remainder = Instantiate(prefabOfThisObject, _trans.position, _trans.rotation) as GameObject;
			processSplitting(crackingPoint, planeNormal, remainder);
		}
	}
	
	void reduceDestructionCounter(){
		_destroyedInCurrPeriodCount = Mathf.Max(_destroyedInCurrPeriodCount - 1, 0);
	}
	
	protected void processSplitting(Vector3 crackingPoint, Vector3 planeNormal, GameObject otherPart){
		clearTempLists();
		
		_original = _meshFilter.mesh;
		// The mesh vertices are in local space, so the world-space point and normal are converted
		// before the plane is built and tested.
		planeNormal = _trans.InverseTransformDirection(planeNormal);
		crackingPoint = _trans.InverseTransformPoint(crackingPoint);
		Plane splitPlane = new Plane(planeNormal, crackingPoint);
		
		// Bipartition of vertices:
		/*
				 - -2 => Vertex has not been assigned yet
				 - 0 => Vertex is used by both parts. Needs to be split later on!
				 - 1 / -1 => Vertex is remaining with the positive / negative part
				*/
		int[] vertextBipartition = new int[_original.vertexCount];
		for (int i = 0; i < _original.vertexCount; i++)
			vertextBipartition[i] = -2;
		
		// Split all triangles the plane intersect through rotation
		int split = 0;
		int idx;
		// First pass: a triangle whose side values sum to ±1 straddles the plane. Its odd vertex
		// iop keeps a triangle made of itself and the two edge crossings, while the other part
		// gets the remaining two vertices plus the crossings as two triangles. The three cases
		// rotate the corners so the original winding is kept; for example, sides +1,+1,-1 sum to
		// 1, iop is the third corner, and its triangle goes to part 0.
		for (int i = 0; i < _original.triangles.Length / 3; i++){
			idx = i * 3;
			int p0_in = (splitPlane.GetSide(_original.vertices[_original.triangles[idx]])) ?  1 : -1;
			int p1_in = (splitPlane.GetSide(_original.vertices[_original.triangles[idx + 1]])) ? 1 : -1;
			int p2_in = (splitPlane.GetSide(_original.vertices[_original.triangles[idx + 2]])) ? 1 : -1;
			split = p0_in + p1_in + p2_in;
			
			// split tris that intersect with cutting plane
			if (split == 1 || split == -1){
				// Get opposite point
				int iop = -1;
				int iip0 = -1;
				int iip1 = -1;
				if (p0_in == p1_in){
					iop = idx + 2;
					iip0 = idx;
					iip1 = idx + 1;
				} else if (p2_in == p1_in){
					iop = idx;
					iip0 = idx + 1;
					iip1 = idx + 2;
				} else if (p0_in == p2_in){
					iop = idx + 1;
					iip0 = idx + 2;
					iip1 = idx;
				}
				iop = _original.triangles[iop];
				iip0 = _original.triangles[iip0];
				iip1 = _original.triangles[iip1];
				float ip0, ip1;
				calcTrisPlaneIntersection(iop, iip0, iip1, splitPlane, out ip0, out ip1);
				int p = (split > 0) ? 0 : 1;
				_tmpTriangles[p].Add(addVertex(p, iop));
				_tmpTriangles[p].Add(addInterpolatedVertex(p, iop, iip0, ip0));
				_tmpTriangles[p].Add(addInterpolatedVertex(p, iop, iip1, ip1));
				p = (p != 0) ? 0 : 1;
				int v0 = addVertex(p, iip0);
				int v1 = addVertex(p, iip1);
				int a = addInterpolatedVertex(p, iop, iip0, ip0);
				int b = addInterpolatedVertex(p, iop, iip1, ip1);
				_tmpTriangles[p].Add(a);
				_tmpTriangles[p].Add(v0);
				_tmpTriangles[p].Add(v1);
				_tmpTriangles[p].Add(a);
				_tmpTriangles[p].Add(v1);
				_tmpTriangles[p].Add(b);
				_tmpBorderPos.Add(_tmpVertices[p][a]);
				_tmpBorderPos.Add(_tmpVertices[p][b]);
			}
		}
		// Indices added so far are already local to their part; the ones added later are original
		// indices, and re-addressing starts from these counts.
		int[] prevNumNewTris = new int[]{_tmpTriangles[0].Count, _tmpTriangles[1].Count};
		if (logInfo){
			Debug.Log (prevNumNewTris[0] + " + " + prevNumNewTris[1] + " new triangle indices have been created!");
		}
		
			
		// split the rest through marking
		for (int i = 0; i < _original.triangles.Length / 3; i++){
			idx = i * 3;
			split = 0;
			split += !(splitPlane.GetSide(_original.vertices[_original.triangles[idx]])) ?  -1 : 1;
			split += !(splitPlane.GetSide(_original.vertices[_original.triangles[idx + 1]])) ?  -1 : 1;
			split += !(splitPlane.GetSide(_original.vertices[_original.triangles[idx + 2]])) ?  -1 : 1;
			if (split != 1 && split != -1){
				split = (split <= 0) ? -1 : 1;
				
				updateVertexBipartition(_original.triangles[idx], vertextBipartition, split);
				updateVertexBipartition(_original.triangles[idx + 1], vertextBipartition, split);
				updateVertexBipartition(_original.triangles[idx + 2], vertextBipartition, split);
				
				split = (split <= 0) ? 0 : 1;
				_tmpTriangles[split].Add(_original.triangles[idx]);
				_tmpTriangles[split].Add(_original.triangles[idx + 1]);
				_tmpTriangles[split].Add(_original.triangles[idx + 2]);
			}
		}
		// put vertices to their new positions in array and add additional ones when they need splitting
		for (int i = 0; i < _original.vertexCount; i++){
			if (vertextBipartition[i] < 0)
				vertextBipartition[i] = addVertex(0, i);
			else if (vertextBipartition[i] > 0)
				vertextBipartition[i] = addVertex(1, i) << 16;
			else
				vertextBipartition[i] = (addVertex(1, i) << 16) | addVertex(0, i);
		}
		// re-address all indices
		for (int i = prevNumNewTris[0]; i < _tmpTriangles[0].Count; i++)
			_tmpTriangles[0][i] = vertextBipartition[_tmpTriangles[0][i]] & 0xFFFF;
		for (int i = prevNumNewTris[1]; i < _tmpTriangles[1].Count; i++)
			_tmpTriangles[1][i] = vertextBipartition[_tmpTriangles[1][i]] >> 16;
		
		// Move plane origin and borderPositions to origin
		Vector3 planeOrigin = Vector.Zero;
		for (int i = 0; i < _tmpBorderPos.Count; i++){
			planeOrigin += _tmpBorderPos[i];
		}
		
		planeOrigin /= (float)_tmpBorderPos.Count;
		for (int i = 0; i < _tmpBorderPos.Count; i++){
			_tmpBorderPos[i] -= planeOrigin;
		}
		
		// planeBaseX is the first border point projected into the plane, and planeBaseY completes
		// the pair within the plane; both are also the cap's UV axes and tangent.
		Vector3 planeBaseX = Vector3.Normalize(_tmpBorderPos[0] - splitPlane.normal * Vector3.Dot(splitPlane.normal, _tmpBorderPos[0]));
		Vector3 planeBaseY = Vector3.Cross(splitPlane.normal, planeBaseX).normalized;
		// Sorting by angle around the centre makes consecutive entries run around the cut outline,
		// which the cap triangles below rely on.
		_tmpBorderPos.Sort(delegate(Vector3 a, Vector3 b){
			if (a == b)return 0;
			float angleA = Mathf.Atan2(Vector3.Dot(planeBaseX, a), Vector3.Dot(planeBaseY, a));
			float angleB = Mathf.Atan2(Vector3.Dot(planeBaseX, b), Vector3.Dot(planeBaseY, b));
			return ((angleA - angleB) > 0.0f) ? 1 : -1;
		});
		
		// For each part, a centre vertex is placed at planeOrigin with jitter along that part's
		// cap normal. Each border point then gets subdivision+1 vertices stepping from the centre
		// to the border by delta; for example, subdivision 1 gives delta 0.5, which yields one
		// point halfway and one on the border.
		float delta = 1.0f / (splitSurfaceGeometrySubdivision + 1);
		for (int k = 0; k < 2; k++){
			Vector3 normal = ((k != 1) ? splitPlane.normal : -splitPlane.normal);
			Vector3 pos = planeOrigin + Random.Range(maxSplitJiggynessLengthInwards, maxSplitJiggynessLengthOutwards) * normal;
			int prevPos = addSplitPlaneVertex(k, pos, splitPlane, planeBaseX, planeBaseY);
			for (int i = 0; i < _tmpBorderPos.Count; i++){
				pos = Vector3.Lerp(_tmpVertices[k][prevPos], _tmpBorderPos[i] + planeOrigin, delta);
				if (splitSurfaceGeometrySubdivision > 0){
					pos += normal * Random.Range(maxSplitJiggynessLengthInwards, maxSplitJiggynessLengthOutwards);
				}
				int v0 = addSplitPlaneVertex(k, pos, splitPlane, planeBaseX, planeBaseY);
				// v1 is the matching vertex of the next border point, since each point adds
				// subdivision+1 vertices; the last point wraps to the first point's vertices,
				// which start right after the centre.
				int v1 = (i < _tmpBorderPos.Count - 1) ? v0 + splitSurfaceGeometrySubdivision + 1 : prevPos + 1;
				
				// The two parts emit the corners in opposite order so each cap winds toward its
				// own outward normal.
				if (k == 0){
					_tmpTriangles[k].Add(prevPos);
					_tmpTriangles[k].Add(v1);
					_tmpTriangles[k].Add(v0);
				}else{
					_tmpTriangles[k].Add(prevPos);
					_tmpTriangles[k].Add(v0);
					_tmpTriangles[k].Add(v1);
				}
				
				// Each further ring adds a quad between this border point and the next as two
				// triangles; only the outermost ring skips the jitter, so the cap meets the cut
				// edge exactly.
				for (int j = 1; j <= splitSurfaceGeometrySubdivision; j++){
					pos = Vector3.Lerp(_tmpVertices[k][prevPos], _tmpBorderPos[i] + planeOrigin, (j + 1) * delta);
					if (j != splitSurfaceGeometrySubdivision)
						pos += normal * Random.Range(maxSplitJiggynessLengthInwards, maxSplitJiggynessLengthOutwards);
					int v2 = addSplitPlaneVertex(k, pos, splitPlane, planeBaseX, planeBaseY);
					int v3 = (i < _tmpBorderPos.Count - 1) ? v2 + splitSurfaceGeometrySubdivision + 1 : prevPos + 1 + j;
					if (k == 0){
						_tmpTriangles[k].Add(v0);
						_tmpTriangles[k].Add(v1);
						_tmpTriangles[k].Add(v2);
						_tmpTriangles[k].Add(v1);
						_tmpTriangles[k].Add(v3);
						_tmpTriangles[k].Add(v2);
					}else{
						_tmpTriangles[k].Add(v0);
						_tmpTriangles[k].Add(v2);
						_tmpTriangles[k].Add(v1);
						_tmpTriangles[k].Add(v1);
						_tmpTriangles[k].Add(v2);
						_tmpTriangles[k].Add(v3);
					}
				}
			}
		}
		// Both meshes are built from the part buffers, and RecalculateNormals replaces the
		// assigned normals with ones computed from the triangles.
		Mesh[] meshes = new Mesh[]{new Mesh(), new Mesh()};
		for (int k = 0; k < MAX_BIPARTITION; k++){
			meshes[k].name = _original.name + "_part" + k;
			meshes[k].vertices = _tmpVertices[k].ToArray();
			meshes[k].normals = _tmpNormals[k].ToArray();
			meshes[k].tangents = _tmpTangents[k].ToArray();
			meshes[k].uv = _tmpUV[k].ToArray();
			meshes[k].uv2 = _tmpUV2[k].ToArray();
			meshes[k].colors32 = _tmpColors32[k].ToArray();
			meshes[k].triangles = _tmpTriangles[k].ToArray();
			meshes[k].RecalculateNormals();
		}
		// The prefab instance was given only this object's position and rotation, so its scale is
		// copied here.
		otherPart.transform.localScale = _gobj.transform.localScale;
		
		
		// Both halves get one fewer remaining split and half of their current mass; halves that
		// opt in also get halved jitter and one less subdivision level, never going below 0.
		int parts = maxNumberOfTotalSplitting - 1;
		GameObject[] objs = new GameObject[]{_gobj, otherPart};
		for (int k = 0; k < 2; k++){
			objs[k].GetComponent<MeshFilter>().mesh = meshes[k];
			objs[k].GetComponent<MeshCollider>().sharedMesh = null; // Maybe necessary ? seems to delete collider from old mesh better
			objs[k].GetComponent<MeshCollider>().sharedMesh = meshes[k];
			objs[k].GetComponent<Rigidbody>().mass *= 0.5f;
			
			ParametricObjectDestructor d = objs[k].GetComponent<ParametricObjectDestructor>();
			d.maxNumberOfTotalSplitting = parts;
			if (d.reduceJiggynessAndSubdivionOnSplit){
				d.maxSplitJiggynessLengthInwards *= 0.5f;
				d.maxSplitJiggynessLengthOutwards *= 0.5f;
				d.splitSurfaceGeometrySubdivision = Mathf.Max(0, d.splitSurfaceGeometrySubdivision - 1);
			}
		}
	}
}
