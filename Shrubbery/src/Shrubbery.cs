/*
 * Keeps painted vegetation as a few large batched meshes instead of one object per plant. Each
 * grass instance becomes a four-vertex quad, and each detail instance becomes a copy of a source
 * mesh. Both kinds are packed into container meshes on child objects of shrubberyObject, and each
 * collection groups the containers that share one texture, or one material and mesh. Adding picks
 * a container with room, the same lightmap index and the nearest centroid; grass removal finds
 * slots through a per-collection octree, detail removal by position or screen distance.
 * UpdateClusters fills freed grass slots, moves instances toward the nearest container centroid
 * and rebuilds the octrees, while Update pushes stored wind settings into the grass materials
 * whenever dirty is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ExecuteInEditMode makes Start and Update run in the editor as well, so wind parameters reach the
/// grass materials while painting and not only in play mode.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Mesh/Shrubbery")]
public class Shrubbery : MonoBehaviour
{
	/// <summary>
	/// Parent of every container GameObject; Update pins it to this component's position and
	/// rotation with unit scale every frame. It must be assigned before Update, AddGrass or
	/// AddDetail run, since all of them dereference it.
	/// </summary>
	public Transform shrubberyObject;

	/// <summary>
	/// BuildTree sizes each octree from the union of these colliders' bounds, so the array has to
	/// be set before any grass instance is added, erased or clustered.
	/// </summary>
	public MeshCollider[] colliders;
	public Renderer[] renderers;
	public GameObject[] colliderObjects;

	public bool castShadows;
	public bool receiveShadows;
	
	/// <summary>
	/// Not saved, so a freshly loaded component starts with it true and Update pushes the wind
	/// settings once. The Set...Wind methods only store values; set this flag afterwards so Update
	/// applies them.
	/// </summary>
	[System.NonSerialized] public bool dirty = true;
	
	/// <summary>
	/// Starts as NORMAL, the first enum value. SetShrubberyShaderAndParams reloads grassShader by
	/// name only when windType differs from this, so a NORMAL setup keeps whatever shader
	/// grassShader already holds.
	/// </summary>
	WindType lastWindType;
	public WindType windType;
	/// <summary>
	/// Chooses which shader and which group of material properties Update writes to the grass
	/// materials.
	/// </summary>
	public enum WindType { NORMAL, NOISE, VECTORS };
	
	/// <summary>
	/// Shared wind parameters: bendyness always goes to _BendMod; effectiveness goes to _NoiseMod
	/// in NORMAL and NOISE modes but to _WindTexStrength in VECTORS mode; windDirection is sent
	/// only in NORMAL and NOISE modes.
	/// </summary>
	public float bendyness=0.5f;
	public float effectiveness=1f;
	public Vector3 windDirection=Vector3.forward;
	
	public bool isBaked;
	
	/// <summary>
	/// Read only in NOISE mode, sent as _NoiseTex and _NoiseScale.
	/// </summary>
	public Texture2D noiseTexture;
	public Vector2 noiseScale=Vector2.one;
	
	/// <summary>
	/// Read only in VECTORS mode, sent as _WindTex, _WindTexOffset and _WindTexScale.
	/// </summary>
	public Texture2D windVectors;
	public Vector2 windTextureOffset=Vector2.one;
	public Vector2 windTextureScale=Vector2.one;
	
	/// <summary>
	/// Assigned as the shader of every grass container's shared material each time wind settings
	/// are applied.
	/// </summary>
	public Shader grassShader;

	/// <summary>
	/// One entry per distinct grass material; each collection's indices list the positions in
	/// grasses of the containers drawing with it. AddGrass and RemoveSelectedGrasses keep both
	/// arrays null together or non-null together, and each container index is listed by exactly one
	/// collection.
	/// </summary>
	public GrassCollection[] grassCollections;
	/// <summary>
	/// Grass containers. A collection gains a further container when a batch does not fit the
	/// 16383-quad capacity of the existing ones or needs a different lightmap index.
	/// </summary>
	public Grass[] grasses;
	
	/// <summary>
	/// Same layout as the grass arrays: each detail collection lists positions in details, grouped
	/// by preview texture and by the material and mesh of its first container.
	/// </summary>
	public DetailCollection[] detailCollections;
	public Detail[] details;
	
	/// <summary>
	/// Node capacity handed to every new OctTree. When AddMember refuses a point, the capacity
	/// doubles (25, 50, 100, ...) and the tree is rebuilt; being an instance field, later trees
	/// start from the larger value.
	/// </summary>
	int maxOcttreeNode = 25;
	
	/// <summary>
	/// Only copied into materials and sub components when containers are created; changing it later
	/// leaves existing materials as they are.
	/// </summary>
	public float FadeDistance
	{
		get { return fadeDistance; }
		set { fadeDistance = value; }
	}
	
	/// <summary>
	/// Copied into new grass materials and into each new container's sub component; existing ones
	/// keep the value they got.
	/// </summary>
	public float MaxDistance
	{
		get { return maxDistance; }
		set { maxDistance = value; }
	}

	//--------------------------------//
	//---- Settings and Wind API -----//
	//--------------------------------//
	public float GrassLean {
		// lean sets how far instance normals follow the painted surface; the setter clamps, so 1.4
		// becomes 1 and -0.2 becomes 0.
		get { return lean; }
		set { lean = Mathf.Clamp(value, 0, 1); }
	}
	/// <summary>
	/// jitter is the radius of the random offset added to each new instance's normal, further
	/// multiplied by the collection scale; clamped to 0..1 like GrassLean.
	/// </summary>
	public float JitterNormal {
		get { return jitter; }
		set { jitter = Mathf.Clamp(value, 0, 1); }
	}
	/// <summary>
	/// Stores the values only, with distortion landing in effectiveness. Set dirty afterwards so
	/// the next Update swaps the shader and writes the material properties.
	/// </summary>
	public void SetNormalWind (float bendyness, float distortion, Vector3 windDirection)
	{
		windType = WindType.NORMAL;
			
		this.bendyness = bendyness;
		this.effectiveness = distortion;
		this.windDirection = windDirection;
	}
	/// <summary>
	/// Texture and scale are replaced only when a texture is passed; passing a texture without a
	/// scale sets noiseScale to (0,0), the default Vector2.
	/// </summary>
	public void SetNoiseWind (float bendyness, float noiseFactor, Vector3 windDirection, Texture2D noiseTexture=null, Vector2 noiseScale=default(Vector2))
	{
		windType = WindType.NOISE;
		
		this.bendyness = bendyness;
		this.effectiveness = noiseFactor;
		this.windDirection = windDirection;
		if(noiseTexture != null) {
			this.noiseTexture = noiseTexture;
			this.noiseScale = noiseScale;
		}
		
	}
	/// <summary>
	/// windDirection is left alone because no _WindDir is sent in this mode. As with noise, offset
	/// and scale are taken only together with a texture and become (0,0) when omitted.
	/// </summary>
	public void SetVectorWind (float bendyness, float strength, Texture2D vectorsTexture=null, Vector2 coordinateOffset=default(Vector2), Vector2 coordinateScale=default(Vector2))
	{
		windType = WindType.VECTORS;
		
		this.bendyness = bendyness;
		this.effectiveness = strength;
		if(vectorsTexture != null) {
		windVectors = vectorsTexture;
		windTextureOffset = coordinateOffset;
		windTextureScale = coordinateScale;}
	}
	
	//------------------------------------//
	//---- Builtin MonoBehaviour Stuff ---//
	//------------------------------------//
	
	void OnDrawGizmos ()
	{
		// Draws each grass collection's octree in this transform's space; trees BuildTree has not
		// created yet are skipped, and detail trees are not drawn.
		if(grassCollections!=null) foreach(GrassCollection collection in grassCollections) {
			Gizmos.color = Color.red;
			if(collection.tree != null) collection.tree.DrawGizmos(transform);
		}
	}
	
	void Start ()
	{
		// Fallback so SetShrubberyShaderAndParams has a shader to assign when the wind type stays
		// NORMAL and none was set in the inspector.
		if(grassShader == null) grassShader = Shader.Find("Shrubbery/Grass and Wind");
	}
	
	void Update ()
	{
		// Keeps the container parent aligned with this component every frame, in the editor too.
		// Unit scale matters because instance data is written in container space and the erase
		// methods divide node sizes by this localScale.
		shrubberyObject.position = transform.position;
		shrubberyObject.rotation = transform.rotation;
		shrubberyObject.localScale = Vector3.one;
	
		// Runs once per change: the matching Set...WindParams call writes every grass material,
		// then the flag stays cleared until something sets it again.
		if(dirty)
		{
			switch(windType)
			{
			case WindType.NORMAL:
				SetNormalWindParams();
				break;
			case WindType.NOISE:
				SetNoiseWindParams();
				break;
			case WindType.VECTORS:
				SetVectorWindParams();
				break;
			}
			dirty = false;
		}
	}
		
	/// <summary>
	/// Reloads grassShader by name only when the wind type changed since the last call, then
	/// assigns it and the mode's properties to each container's shared material. Containers of one
	/// collection share a material, so it is written once per container with identical values. With
	/// no grass containers only grassShader may change.
	/// </summary>
	void SetShrubberyShaderAndParams (string name, System.Action<Material> setParams)
	{
		if(windType != lastWindType)
		{
			grassShader = Shader.Find(name);
			lastWindType = windType;
		}
		if(grasses!=null) foreach(Grass grass in grasses)
		{
			grass.renderer.sharedMaterial.shader = grassShader;
			setParams(grass.renderer.sharedMaterial);
		}
	}
	
	void SetNormalWindParams ()
	{
		// Plain wind: bend amount, distortion strength and direction.
		SetShrubberyShaderAndParams("Shrubbery/Grass and Wind", (mat)=>{
				mat.SetFloat("_BendMod", bendyness);
				mat.SetFloat("_NoiseMod", effectiveness);
				mat.SetVector("_WindDir", windDirection);
			});
	}
	
	void SetNoiseWindParams ()
	{
		// Noise wind adds the noise texture and its UV scale to the plain-wind properties.
		SetShrubberyShaderAndParams("Shrubbery/Grass and Wind (Noise)", (mat)=>{
				mat.SetFloat("_BendMod", bendyness);
				mat.SetFloat("_NoiseMod", effectiveness);
				mat.SetVector("_WindDir", windDirection);
				mat.SetTexture("_NoiseTex", noiseTexture);
				mat.SetVector("_NoiseScale", noiseScale);
			});
	}
	
	void SetVectorWindParams ()
	{
		// Vector-field wind drives bending from a texture, and its strength goes to
		// _WindTexStrength instead of _NoiseMod.
		SetShrubberyShaderAndParams("Shrubbery/Grass and Wind (Vector Field)", (mat)=>{
				mat.SetTexture("_WindTex", windVectors);
				mat.SetFloat("_BendMod", bendyness);
				mat.SetVector("_WindTexOffset", windTextureOffset);
				mat.SetVector("_WindTexScale", windTextureScale);
				mat.SetFloat("_WindTexStrength", effectiveness); 
			});
	}
	
	//
	// Manage the sets of Grasses
	//
	public void AddGrass(Texture2D texture) { AddGrass(texture, Vector2.zero, Vector2.one, -1, Vector4.zero); }
	/// <summary>
	/// Unlightmapped overload: lightmap index -1 and zero tiling.
	/// </summary>
	public void AddGrass(Texture2D texture, Vector2 offset, Vector2 scale) { AddGrass(texture, offset, scale, -1, Vector4.zero); }
	/// <summary>
	/// Creates one grass container and files it under a collection. The container is appended at
	/// the end of grasses, and its index is appended to the collection whose material already has
	/// the same texture, offset and scale, otherwise to a new collection with a new material.
	/// AddGrassInstance and ReinsertGrassInstances rely on this when they read the collection's
	/// last index after calling it. The mesh is preallocated for 16383 quads: 65532 vertices, just
	/// under 65535, and 98298 index entries.
	/// </summary>
	public void AddGrass(Texture2D texture, Vector2 offset, Vector2 scale, int lightmapIndex, Vector4 lightmapTiling)
	{
		Grass grass;
		Material mat = null;
		
		// First container: both arrays are created together, with collection 0 listing container
		// 0.
		if(grasses == null)
		{
			grasses=new Grass[1];
			grasses[0] = new Grass();
			
			grass = grasses[0];
			
			grassCollections = new GrassCollection[1];
			grassCollections[0] = new GrassCollection();
			grassCollections[0].indices.Add(0);
			grassCollections[0].selectorStyle.margin = new RectOffset(4, 4, 4, 4);
			grassCollections[0].selectorStyle.padding = new RectOffset(3,3,3,3);
			grassCollections[0].scale = 1;
			grassCollections[0].variation = 0.5f;
			
			// The material starts on the plain-wind shader with the current fade and max
			// distances; the texture stored on the collection is the key the texture-based methods
			// search for.
			mat = new Material(Shader.Find("Shrubbery/Grass and Wind"));
			mat.name = texture.name+"_material";
			mat.mainTexture = texture;
			mat.mainTextureOffset = offset;
			mat.mainTextureScale = scale;
			mat.SetFloat("_FadeDistance", fadeDistance);
			mat.SetFloat("_MaxDistance", maxDistance);
			grassCollections[0].material = mat;
			grassCollections[0].texture = texture;
		}
		else
		{
			// Grows the array by one; existing containers keep their positions, so every
			// collection's index list stays valid.
			Grass[] grassArray = new Grass[grasses.Length+1];
			for(int i = 0; i < grasses.Length; i++)
				grassArray[i] = grasses[i];
			
			grasses = grassArray;
			grasses[grasses.Length-1] = new Grass();
			grass = grasses[grasses.Length-1];
			
			bool found = false;
			for(int i = 0; i < grassCollections.Length; i++)
			{
				// Matching is on the material's current texture, offset and scale, not on
				// collection.texture; the first match wins and the new container shares that
				// material.
				if(grassCollections[i].material.mainTexture == texture && grassCollections[i].material.mainTextureOffset == offset && grassCollections[i].material.mainTextureScale == scale) {
					mat = grassCollections[i].material;
					grassCollections[i].indices.Add(grasses.Length-1);
					found = true;
					break;
				}
			}
			
			if(!found)
			{
				int gcc = grassCollections.Length;
				GrassCollection[] gca = new GrassCollection[gcc+1];
				for(int i = 0; i < gcc; i++)
					gca[i] = grassCollections[i];
				grassCollections = gca;
				
				grassCollections[grassCollections.Length-1] = new GrassCollection();
				grassCollections[gcc].texture = texture;
				grassCollections[gcc].indices.Add(grasses.Length-1);
				grassCollections[gcc].selectorStyle.margin = new RectOffset(4, 4, 4, 4);
				grassCollections[gcc].selectorStyle.padding = new RectOffset(3,3,3,3);
				grassCollections[gcc].scale = 1;
				grassCollections[gcc].variation = 0.5f;
				
				mat = new Material(Shader.Find("Shrubbery/Grass and Wind"));
				mat.name = texture.name+"_material";
				mat.mainTexture = texture;
				mat.mainTextureOffset = offset;
				mat.mainTextureScale = scale;
				mat.SetFloat("_FadeDistance", fadeDistance);
				mat.SetFloat("_MaxDistance", maxDistance);
				grassCollections[gcc].material = mat;
			}
		}
		
		// The container records its own texture, offset and scale so AddGrassInstance can create a
		// sibling with identical settings once all existing containers are full.
		grass.texture = texture;
		grass.offset = offset;
		grass.scale = scale;

		// A lightmap suffix tells containers of the same texture on different lightmaps apart by
		// name.
		string gobjName = texture.name+"_grassControl";
		if (lightmapIndex >= 0) {
			gobjName += "_lm" + lightmapIndex;
		}
		grass.gobject = new GameObject(gobjName);
		// With an identity local transform, container space equals shrubberyObject space, which is
		// why AddGrassInstance compares centroids after shrubberyObject.TransformPoint.
		grass.gobject.transform.parent = shrubberyObject;
		grass.gobject.transform.localPosition = Vector3.zero;
		grass.gobject.transform.localRotation = Quaternion.identity;
		grass.gobject.transform.localScale = Vector3.one;

		// The sub component gets a back reference to this record and the current maxDistance.
		grass.sub = grass.gobject.AddComponent<ShrubberySub>();
		grass.sub.grass = grass;
		grass.sub.goParent = null;
		grass.sub.maxDistance = maxDistance;
		
		grass.container = grass.gobject.AddComponent<MeshFilter>();
		grass.container.sharedMesh = new Mesh();
		// MarkDynamic tells Unity the buffers will be rewritten often, as happens on every paint
		// and erase.
		grass.container.sharedMesh.MarkDynamic();
		grass.container.sharedMesh.name = texture.name+"_container";

		grass.allocated = 16383;
		grass.container.sharedMesh.vertices = new Vector3[4*grass.allocated];
		grass.container.sharedMesh.normals = new Vector3[4*grass.allocated];
		grass.container.sharedMesh.colors = new Color[4*grass.allocated];
		grass.container.sharedMesh.uv = new Vector2[4*grass.allocated];
		grass.container.sharedMesh.uv2 = new Vector2[4*grass.allocated];
		// The index buffer starts all zeros, so every slot is a degenerate triangle at vertex 0
		// and draws nothing. The code keeps this convention: a slot whose six indices are zero is
		// empty, and CleanGrassAvailability detects empty slots this way.
		grass.container.sharedMesh.triangles = new int[6*grass.allocated];

		grass.renderer = grass.gobject.AddComponent<MeshRenderer>();
		grass.renderer.lightmapIndex = lightmapIndex;
		grass.renderer.lightmapScaleOffset = lightmapTiling;
		grass.renderer.sharedMaterial = mat;
		
		// Free list of slot numbers released by RemoveGrassByDict; AddGrassInstance and
		// ReinsertGrassInstances fill these before appending at count.
		grass.available = new LinkedList<int>();
		grass.count = 0;

		// centroid is a running mean of instance root positions in container space, used to pick
		// the nearest container.
		grass.centroid = Vector3.zero;
		grass.centroid = Vector3.zero;
	}
	
	/// <summary>
	/// Tints the shared material of each collection with this texture, which changes all of that
	/// collection's containers at once.
	/// </summary>
	public void TintGrass (Texture2D texture, Color tint, Color wavingTint)
	{
		if(grassCollections != null) foreach(GrassCollection collection in grassCollections)
		{
			if(collection.texture == texture) {
				collection.material.SetColor("_NormalTint", tint);
				collection.material.SetColor("_WavingTint", wavingTint);
			}
		}
	}
	
	/// <summary>
	/// Retargets the first collection whose texture is oldTexture: its material and each container
	/// record get the new texture, offset and scale, while the quads keep their 0..1 UVs so the
	/// material's offset and scale take effect. When oldTexture is null or nothing matched, a new
	/// container is added instead; with a null oldTexture that happens even if a collection matched
	/// and was edited.
	/// </summary>
	public void EditGrass(Texture2D oldTexture, Texture2D newTexture, Vector2 off, Vector2 scale)
	{
		bool found = false;
		if(grassCollections != null) foreach(GrassCollection collection in grassCollections)
		{
			if(collection.texture == oldTexture) {
				collection.texture = newTexture;
				collection.material.name = newTexture.name+"_material";
				collection.material.mainTexture = newTexture;
				collection.material.mainTextureOffset = off;
				collection.material.mainTextureScale = scale;
				foreach(int index in collection.indices)
				{
					Grass go = grasses[index];
					go.texture = newTexture;
					go.offset = off;
					go.scale = scale;
				}
				found = true;
				break;
			}
		}
		
		if(oldTexture == null || !found)
		{
			AddGrass(newTexture, off, scale);
		}
	}
	
	/// <summary>
	/// Selects exactly the collections with this texture and clears every other selection flag, so
	/// any selection made elsewhere is overwritten before removal.
	/// </summary>
	public void RemoveGrass (Texture2D grass)
	{
		if(grassCollections != null)
		{
			foreach(GrassCollection collection in grassCollections) 
			{
				if(collection.texture == grass)
					collection.selected = true;
				else
					collection.selected = false;
			}
			
			RemoveSelectedGrasses();
		}
	}

	/// <summary>
	/// Immediate destruction suits edit-mode objects; the overload accepts another function, for
	/// example Object.Destroy.
	/// </summary>
	public void RemoveSelectedGrasses()
	{
		RemoveSelectedGrasses(UnityEngine.Object.DestroyImmediate);
	}
	
	/// <summary>
	/// c counts selected collections and count their containers. If every container is selected,
	/// all are destroyed and both arrays become null; otherwise new arrays keep the unselected
	/// collections in order with renumbered indices. Example: collections A{0,2} and B{1} with B
	/// selected gives count 1, the new grasses holds old 0 and 2, and A's indices become {0,1}.
	/// grassCollections must not be null here.
	/// </summary>
	public void RemoveSelectedGrasses(System.Action<UnityEngine.Object> destroyImmediateFunc)
	{
		int c=0, count=0;
		foreach(GrassCollection gc in grassCollections) 
		{ 
			if(gc.selected) { c++; count += gc.indices.Count; }
		}
		
		// Every container is going, so each one's mesh, material and GameObject are destroyed.
		if(count == grasses.Length)
		{
			for(int i = 0; i < grasses.Length; i++)
			{
				destroyImmediateFunc(grasses[i].container.sharedMesh);
				destroyImmediateFunc(grasses[i].renderer.sharedMaterial);
				destroyImmediateFunc(grasses[i].gobject);
			}
			grasses = null;
			grassCollections = null;
		}
		else
		{
			Grass[] nga = new Grass[grasses.Length-count];
			GrassCollection[] ngca = new GrassCollection[grassCollections.Length-c];
			
			int nga_i=0, ngca_i=0;
			
			// Kept containers are copied in collection order, and each index is rewritten to the
			// container's new position as it is copied.
			for(int i = 0; i < grassCollections.Length; i++)
			{
				if(!grassCollections[i].selected)
				{
					ngca[ngca_i++] = grassCollections[i];
					for(int j = 0; j < grassCollections[i].indices.Count; j++) {
						nga[nga_i] = grasses[grassCollections[i].indices[j]];
						grassCollections[i].indices[j] = nga_i;
						nga_i++;
					}
				}
				else
				{
					// Removed containers lose their mesh, material and GameObject.
					for(int j = 0; j < grassCollections[i].indices.Count; j++) {
						destroyImmediateFunc(grasses[grassCollections[i].indices[j]].container.sharedMesh);
						destroyImmediateFunc(grasses[grassCollections[i].indices[j]].renderer.sharedMaterial);
						destroyImmediateFunc(grasses[grassCollections[i].indices[j]].gobject);
					}
				}
			}
			
			grasses = nga;
			grassCollections = ngca;
		}
	}
	
	//
	// Manage the instances of Grasses
	//
	public void AddGrassInstances(Texture2D grass, Vector3[] positions, Vector3[] norms)
	{
		// Finds the collection by texture, the last match winning. If none exists a container is
		// created and the call repeats once, now finding it. Otherwise zero lightmap coordinates
		// and zero distances are supplied, so no position is skipped; positions and norms are
		// overwritten in place by AddGrassInstance.
		GrassCollection grassStuff=null;
		if(grassCollections != null) foreach(GrassCollection gc in grassCollections) if(gc.texture == grass) grassStuff = gc;
		if(grassStuff == null) 
		{
			AddGrass(grass);
			AddGrassInstances(grass, positions, norms);
		}
		else
		{
			Vector2[] lightmapCoords = new Vector2[positions.Length];
			float[] distances = new float[positions.Length];
			for(int i = 0; i < positions.Length; i++)
				distances[i] = 0.0f;
			AddGrassInstance(grassStuff, positions, norms, -1, Vector4.zero, lightmapCoords, distances);
		}
	}
	
	/// <summary>
	/// Rebuilds the collection's octree from scratch over the mesh data already written to its
	/// containers.
	/// </summary>
	public void BuildTree(GrassCollection collection)
	{
		// A default Bounds is a zero-size box at the origin, so the union also contains this
		// transform's local origin as well as every collider.
		Bounds bounds = new Bounds();
		foreach(MeshCollider collider in colliders)
		{
			Bounds local = GetLocalBounds(collider.bounds);
			bounds.Encapsulate(local);
		}
		bounds.Expand(Vector3.one*0.1f);
		
		// Every slot below count in every container is inserted by its root, the midpoint of base
		// vertices 0 and 3, tagged with container index and slot.
		collection.tree = new OctTree<Ident>(bounds.center, bounds.size, maxOcttreeNode);
		int totalInList = 0;
		foreach(int i in collection.indices)
		{
			Vector3[] verts = grasses[i].container.sharedMesh.vertices;
			for(int j = 0; j < grasses[i].count; j++)
			{
				int vj = j*4;
				Vector3 center = (verts[vj+0]+verts[vj+3])*0.5f;
				// On refusal the node capacity doubles and the whole tree is rebuilt; return stops
				// this loop from filling the discarded tree.
				if(!collection.tree.AddMember(center, new Ident(i, j, center)))
				{
					maxOcttreeNode *= 2;
					BuildTree(collection);
					return ;
				}
			}
			totalInList += grasses[i].count;
		}
	}
	
	/// <summary>
	/// Names one grass instance by container index and slot, keeping its root point so RemoveMember
	/// can locate it again; equality ignores the point.
	/// </summary>
	public class Ident
	{
		public int index;
		public int offset;
		public Vector3 center;
		
		public Ident(int i, int o, Vector3 v)
		{
			index = i;
			offset = o;
			center = v;
		}
		
		public override string ToString()
		{
			return index+":"+offset;
		}
		
		/// <summary>
		/// XOR of the two numbers, e.g. 3^5 = 6. Pairs such as (1,2) and (2,1) both hash to 3, and
		/// Equals tells them apart.
		/// </summary>
		public override int GetHashCode()
		{
			return index^offset;
		}
		
		/// <summary>
		/// Equal only to another Ident with the same container index and slot.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null) return false;
			
			Ident i = obj as Ident;
			if(i == null) return false;
			
			return i.index == index && i.offset == offset;
		}
	}
	
	/// <summary>
	/// One grass type. selected drives RemoveSelectedGrasses; scale and variation size new and
	/// rescaled quads; texture is the lookup key; material is shared by all of its containers; tree
	/// is built lazily by BuildTree and cleared when slots shift.
	/// </summary>
	[System.Serializable]
	public class GrassCollection
	{
		public bool selected;
		public bool popup;
		public GUIStyle selectorStyle;
		public List<int> indices;
		public float scale;
		public float variation;
		public Texture2D texture;
		public Material material;
		public OctTree<Ident> tree;
		
		public GrassCollection()
		{
			indices = new List<int>();
			selectorStyle = new GUIStyle();
			tree = null;
		}
	}
	
	/// <summary>
	/// One grass container. allocated is the capacity in quads and count the number of live quads;
	/// because removals leave holes recorded in available, occupied slots can reach count plus
	/// available.Count minus one. radius is twice the mean root distance from centroid, set by
	/// CalculateCentroids, and centroid_last holds the centroid after the latest clustering.
	/// </summary>
	[System.Serializable]
	public class Grass
	{
		public Texture2D texture;
		public Vector2 offset;
		public Vector2 scale;
		public GameObject gobject;
		public ShrubberySub sub;
		public MeshFilter container;
		public MeshRenderer renderer;
		public LinkedList<int> available;
		public Vector3 centroid;
		public Vector3 centroid_last;
		public float radius;
		public int allocated;
		public int count;
	}
	
	/// <summary>
	/// One detail type with no material of its own: lookups compare the material and mesh of its
	/// first container.
	/// </summary>
	[System.Serializable]
	public class DetailCollection
	{
		public bool selected;
		public bool popup;
		public GUIStyle selectorStyle;
		public List<int> indices;
		public float scale;
		public float variation;
		public Texture2D preview;
		public OctTree<Ident> tree;
		
		public DetailCollection()
		{
			indices = new List<int>();
			selectorStyle = new GUIStyle();
			tree = null;
		}
	}
	
	/// <summary>
	/// One detail container. Instance i owns vertices from i*vertCount and index entries from
	/// i*triCount, packed without gaps; vertInd and triInd are the next free write positions.
	/// triCount is the length of the source index array, three entries per triangle. The
	/// per-instance arrays keep container-space data so geometry can be regenerated when rescaling
	/// and moved when clustering.
	/// </summary>
	[System.Serializable]
	public class Detail
	{
		public Material material;
		public Mesh mesh;
		public int vertCount;
		public int triCount;
		public float size;
		public Texture2D preview;
		public GameObject gobject;
		public MeshFilter container;
		public MeshRenderer renderer;
		public Vector3 centroid;
		public Vector3 centroid_last;
		public float radius;
		public Vector3[] positions;
		public Vector3[] normals;
		public float[] rotations;
		public float[] scales;
		public int allocated;
		public int count;
		public int vertInd;
		public int triInd;
		public ShrubberyDetailSub sub;
	}
	
	/// <summary>
	/// Writes a batch of grass quads into one container of the collection. A candidate needs room
	/// for the whole batch under 16383 quads and the same lightmap index; the one whose centroid is
	/// nearest the batch mean wins, and when none qualifies a sibling is created from the first
	/// container's settings. Positions whose distance is Infinity are skipped.
	/// </summary>
	public void AddGrassInstance(GrassCollection collection, Vector3[] positions, Vector3[] norms, int lightmapIndex, Vector4 lightmapTiling, Vector2[] lightmapCoords, float[] distances)
	{
		if(collection.tree == null) BuildTree(collection);
		
		// The batch center is the plain mean of the world positions.
		Vector3 center = Vector3.zero;
		for(int i = 0; i < positions.Length; i++)
			center += positions[i];
		center /= positions.Length;
		
		float minDist = Mathf.Infinity;
		int grassInd = -1;
		foreach(int i in collection.indices)
		{
			if(grasses[i].count+positions.Length > 16383 || grasses[i].renderer.lightmapIndex != lightmapIndex) continue;
			float tDist;
			// Centroids are kept in container space, so each is moved to world space before
			// comparing with the world-space batch center.
			tDist = (shrubberyObject.TransformPoint(grasses[i].centroid)-center).sqrMagnitude;
			if(tDist < minDist) {
				minDist = tDist;
				grassInd = i;
			}
		}
		
		if(grassInd < 0)
		{
			// AddGrass with the first container's texture, offset and scale joins this collection
			// and appends the new index last, which is read back here.
			Grass first = grasses[collection.indices[0]];
			AddGrass(first.texture, first.offset, first.scale, lightmapIndex, lightmapTiling);
			grassInd = collection.indices[collection.indices.Count-1];
		}
		Grass grass = grasses[grassInd];
		
		// Mesh array getters return copies, so edits happen on these arrays and are assigned back
		// after the loop.
		Vector3[] verts = grass.container.sharedMesh.vertices;
		Vector3[] norm = grass.container.sharedMesh.normals;
		Color[] cols = grass.container.sharedMesh.colors;
		Vector2[] uv1 = grass.container.sharedMesh.uv;
		Vector2[] uv2 = grass.container.sharedMesh.uv2;
		int[] tris = grass.container.sharedMesh.triangles;

		int vi,ti;
		for(int i = 0; i < positions.Length; i++)
		{
			if(distances[i] == Mathf.Infinity) continue;
			// Use a dynamic normal to give the illusion of radius. At lean = 0, the normals face up, at lean = 1, the normals are held true.
			norms[i] = Vector3.Slerp(Vector3.up, norms[i], lean);
			// The random jitter grows with the collection scale; normalizing afterwards restores a
			// unit normal.
			norms[i] += Random.insideUnitSphere*jitter * collection.scale;
			norms[i].Normalize();
			
			// Width direction: perpendicular to the normal, with a length that is the sine of its
			// angle to the random vector, so widths vary even before par. par is the size: scale
			// times 1 plus or minus variation, e.g. scale 1, variation 0.5 and Random.value 0.25
			// give 0.75.
			Vector3 dir = Vector3.Cross(Random.onUnitSphere, norms[i]);
			float par = (1+(Random.value*2-1)*collection.variation)*collection.scale;
			dir *= 0.5f*par;
			
			// Reuse a freed slot first, otherwise append after the last live slot.
			int insert;
			if(grass.available != null && grass.available.Count > 0) {
				insert = grass.available.First.Value;
				grass.available.RemoveFirst();
			} else
				insert = grass.count;
			
			vi = insert*4;
			ti = insert*6;
			
			// Corners 0 and 3 sit on the ground at plus and minus dir, corners 1 and 2 are raised
			// along the normal by par; everything is stored in the container's local space.
			Vector3 norm_i = grass.gobject.transform.InverseTransformDirection(norms[i]);
			verts[vi+0] = grass.gobject.transform.InverseTransformPoint(positions[i]+dir);
			verts[vi+1] = grass.gobject.transform.InverseTransformPoint(positions[i]+dir + norms[i]*par);
			verts[vi+2] = grass.gobject.transform.InverseTransformPoint(positions[i]-dir + norms[i]*par);
			verts[vi+3] = grass.gobject.transform.InverseTransformPoint(positions[i]-dir);
			norm[vi+0] = norm_i;
			norm[vi+1] = norm_i;
			norm[vi+2] = norm_i;
			norm[vi+3] = norm_i;
			// Alpha is 0 on the root corners and par on the top corners; ApplyScaleToGrass
			// rewrites it the same way.
			cols[vi+0] = new Color(1,1,1, 0);
			cols[vi+1] = new Color(1,1,1, par);
			cols[vi+2] = new Color(1,1,1, par);
			cols[vi+3] = new Color(1,1,1, 0);
			uv1[vi+0] = Vector2.zero;
			uv1[vi+1] = Vector2.zero + Vector2.up;
			uv1[vi+2] = Vector2.zero + Vector2.up + Vector2.right;
			uv1[vi+3] = Vector2.zero + Vector2.right;
			// All four corners share the instance's single lightmap coordinate.
			uv2[vi+0] = lightmapCoords[i];
			uv2[vi+1] = lightmapCoords[i];
			uv2[vi+2] = lightmapCoords[i];
			uv2[vi+3] = lightmapCoords[i];
			// Two triangles, 0-1-2 and 0-2-3, cover the quad; these nonzero indices are what mark
			// the slot as occupied.
			tris[ti+0] = vi+0;
			tris[ti+1] = vi+1;
			tris[ti+2] = vi+2;
			tris[ti+3] = vi+0;
			tris[ti+4] = vi+2;
			tris[ti+5] = vi+3;
			
			// The caller's array now holds the container-space root, the same point the octree
			// stores.
			positions[i] = grass.gobject.transform.InverseTransformPoint(positions[i]);
			if(!collection.tree.AddMember(positions[i], new Ident(grassInd, insert, positions[i])))
			{
				maxOcttreeNode *= 2;
				BuildTree(collection);
				collection.tree.AddMember(positions[i], new Ident(grassInd, insert, positions[i]));
			}
			
			// Running mean: with count 2, centroid (1,0,0) and root (4,0,0), the new centroid is
			// ((4,0,0)+(2,0,0))/3 = (2,0,0).
			grass.centroid = (positions[i]+grass.centroid*grass.count)/(grass.count+1);
			grass.count++;
		}
		grass.container.sharedMesh.vertices = verts;
		grass.container.sharedMesh.normals = norm;
		grass.container.sharedMesh.colors = cols;
		grass.container.sharedMesh.uv = uv1;
		grass.container.sharedMesh.uv2 = uv2;
		grass.container.sharedMesh.triangles = tris;
		// Bounds are recomputed so culling sees the new quads.
		grass.container.sharedMesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Puts back quads that are already in container space, four vertices per quad copied verbatim
	/// with normals, colors and UVs. More than 65535 vertices are refused outright. The target must
	/// fit count plus inVertices.Count/4 quads, e.g. 400 vertices need 100 free quads, and match
	/// the lightmap index. The octree and centroid are not updated here; UpdateClusters recomputes
	/// both.
	/// </summary>
	public void ReinsertGrassInstances(GrassCollection collection, IList<Vector3> inVertices, IList<Vector3> inNormals, IList<Color> inColors, IList<Vector2> inUVs, IList<Vector2> inLMCs, int lightmapIndex, Vector4 lightmapTiling)
	{
		if(inVertices.Count > 65535)
		{
			Debug.LogError("Too many vertices to reinsert!");
			return;
		}
		if(collection.tree == null) BuildTree(collection);
		
		Vector3 center = Vector3.zero;
		for(int i = 0; i < inVertices.Count; i++)
			center += inVertices[i];
		center /= inVertices.Count;
		
		float minDist = Mathf.Infinity;
		int grassInd = -1;
		foreach(int i in collection.indices)
		{
			if(grasses[i].count + inVertices.Count/4 > 16383 || grasses[i].renderer.lightmapIndex != lightmapIndex) continue;
			float tDist;
			// The input is already in container space, so centroids are compared directly without
			// TransformPoint.
			tDist = (grasses[i].centroid-center).sqrMagnitude;
			if(tDist < minDist) {
				minDist = tDist;
				grassInd = i;
			}
		}
		
		if(grassInd < 0)
		{
			Grass first = grasses[collection.indices[0]];
			AddGrass(first.texture, first.offset, first.scale, lightmapIndex, lightmapTiling);
			grassInd = collection.indices[collection.indices.Count-1];
		}
		Grass grass = grasses[grassInd];
		
		Vector3[] verts = grass.container.sharedMesh.vertices;
		Vector3[] norm = grass.container.sharedMesh.normals;
		Color[] cols = grass.container.sharedMesh.colors;
		Vector2[] uv1 = grass.container.sharedMesh.uv;
		Vector2[] uv2 = grass.container.sharedMesh.uv2;
		int[] tris = grass.container.sharedMesh.triangles;
		
		int vi,ti;
		// Each iteration consumes one quad, four vertices.
		for(int i = 0; i < inVertices.Count; i+=4)
		{
			int insert = grass.count;
			if(grass.available != null && grass.available.Count > 0) {
				insert = grass.available.First.Value;
				grass.available.RemoveFirst();
			}
			
			vi = insert*4;
			ti = insert*6;
			
			verts[vi+0] = inVertices[i+0];
			verts[vi+1] = inVertices[i+1];
			verts[vi+2] = inVertices[i+2];
			verts[vi+3] = inVertices[i+3];
			norm[vi+0] = inNormals[i+0];
			norm[vi+1] = inNormals[i+1];
			norm[vi+2] = inNormals[i+2];
			norm[vi+3] = inNormals[i+3];
			cols[vi+0] = inColors[i+0];
			cols[vi+1] = inColors[i+1];
			cols[vi+2] = inColors[i+2];
			cols[vi+3] = inColors[i+3];
			uv1[vi+0] = inUVs[i+0];
			uv1[vi+1] = inUVs[i+1];
			uv1[vi+2] = inUVs[i+2];
			uv1[vi+3] = inUVs[i+3];
			uv2[vi+0] = inLMCs[i+0];
			uv2[vi+1] = inLMCs[i+1];
			uv2[vi+2] = inLMCs[i+2];
			uv2[vi+3] = inLMCs[i+3];
			tris[ti+0] = vi+0;
			tris[ti+1] = vi+1;
			tris[ti+2] = vi+2;
			tris[ti+3] = vi+0;
			tris[ti+4] = vi+2;
			tris[ti+5] = vi+3;
			
			grass.count++;
		}
		grass.container.sharedMesh.vertices = verts;
		grass.container.sharedMesh.normals = norm;
		grass.container.sharedMesh.colors = cols;
		grass.container.sharedMesh.uv = uv1;
		grass.container.sharedMesh.uv2 = uv2;
		grass.container.sharedMesh.triangles = tris;
		grass.container.sharedMesh.RecalculateBounds();
	}
	
	//
	// Changers of grass settings
	//
	public void Rescale (Texture2D grass, float scale)
	{
		// Rescales every collection with this texture; each call draws fresh random size factors
		// for all its quads.
		if(grassCollections != null) foreach(GrassCollection collection in grassCollections) if(collection.texture == grass) {
				collection.scale = scale;
				ApplyScaleToGrass(collection);
			}
	}
	
	/// <summary>
	/// Rebuilds each quad from its root (midpoint of vertices 0 and 3), its normalized base
	/// direction and the stored normal, with a freshly drawn par. Normalizing drops the width
	/// variation of the original cross product, so the width now equals par; scale 2 with variation
	/// 0.5 gives par between 1 and 3. Normals stay unchanged; alpha is rewritten to 0 and par.
	/// </summary>
	public void ApplyScaleToGrass(GrassCollection collection)
	{
		foreach(int index in collection.indices)
		{
			Grass grass = grasses[index];
			
			Vector3[] verts = grass.container.sharedMesh.vertices;
			Vector3[] norms = grass.container.sharedMesh.normals;
			Color[] cols = grass.container.sharedMesh.colors;
			
			for(int i = 0; i < grass.count; i++)
			{
				int vi = i*4;
				
				Vector3 center = (verts[vi+0] + verts[vi+3])*0.5f;
				Vector3 dir = (verts[vi+0]-center).normalized;
				Vector3 n = norms[vi+0];
				float par = (1+(Random.value*2-1)*collection.variation)*collection.scale;
				dir *= 0.5f*par;
				
				verts[vi+0] = center + dir;
				verts[vi+1] = center + dir + n * par;
				verts[vi+2] = center - dir + n * par;
				verts[vi+3] = center - dir;
				
				cols[vi+0].a = 0;
				cols[vi+1].a = par;
				cols[vi+2].a = par;
				cols[vi+3].a = 0;
			}
			
			grass.container.sharedMesh.vertices = verts;
			grass.container.sharedMesh.colors = cols;
			grass.container.sharedMesh.RecalculateBounds();
		}
	}
	
	/// <summary>
	/// Empties every container of the collection by zeroing the indices of slots below count;
	/// vertex data stays but is no longer drawn. The free list is emptied because count 0 makes new
	/// instances start at slot 0 again, and the octree is cleared to match.
	/// </summary>
	public void RemoveGrassInstances(GrassCollection collection)
	{
		foreach(int index in collection.indices)
		{
			Grass grass = grasses[index];
			
			int[] tris = grass.container.sharedMesh.triangles;
			
			for(int i = 0; i < grass.count; i++)
			{
				int ti = i * 6;
				for(int j = 0; j < 6; j++)
					tris[ti+j] = 0;
			}
			
			grass.container.sharedMesh.triangles = tris;
			grass.container.sharedMesh.RecalculateBounds();
			
			if(grass.available == null)
				grass.available = new LinkedList<int>();
			else
				grass.available.Clear();
			
			grass.count = 0;
		}
		if(collection.tree != null) collection.tree.Clear();
	}
	
	/// <summary>
	/// Frees the listed slots: their indices are zeroed and each slot joins the free list. offsets
	/// maps container index to slot numbers, sorted descending first. The centroid mean drops each
	/// root: count 3, centroid (2,0,0) and root (4,0,0) give (6-4)/2 = (1,0,0). When a container
	/// empties, its free list is cleared because the next insert starts at slot 0.
	/// </summary>
	void RemoveGrassByDict(Dictionary<int, List<int>> offsets, GrassCollection collection)
	{
		foreach(int grassIndex in offsets.Keys)
		{
			Grass grass = grasses[grassIndex];
			// Containers that are already empty are skipped.
			if(grass.count == 0) continue;
			
			if(grass.available == null) 
				grass.available = new LinkedList<int>();
			
			Vector3[] verts = grass.container.sharedMesh.vertices;
			Vector3[] norms = grass.container.sharedMesh.normals;
			Color[] cols = grass.container.sharedMesh.colors;
			Vector2[] uvs = grass.container.sharedMesh.uv;
			Vector2[] uv2s = grass.container.sharedMesh.uv2;
			int[] tris = grass.container.sharedMesh.triangles;
			List<int> target = offsets[grassIndex];
			target.Sort((x, y) => y - x);
			foreach(int i in offsets[grassIndex])
			{
				int vi = i*4;
				int ti = i*6;
				
				for(int ti_t = 0; ti_t < 6; ti_t++) tris[ti+ti_t] = 0;
				
				Vector3 center = (verts[vi+0]+verts[vi+3])*0.5f;
				if(grass.count == 1) grass.centroid = Vector3.zero;
				else grass.centroid = (grass.centroid*grass.count-center)/(grass.count-1);
				grass.count--;
				
				if(grass.count > 0)
					grass.available.AddLast(i);
				else grass.available.Clear();
			}
			
			// A negative count means more slots were freed than were live, for example the same
			// slot listed twice.
			if(grass.count < 0) Debug.LogError("Removed too many");
			
			grass.container.sharedMesh.vertices = verts;
			grass.container.sharedMesh.normals = norms;
			grass.container.sharedMesh.colors = cols;
			grass.container.sharedMesh.uv = uvs;
			grass.container.sharedMesh.uv2 = uv2s;
			grass.container.sharedMesh.triangles = tris;
		}
	}
	
	/// <summary>
	/// Coarse sphere test for octree nodes, with the largest size component standing in for the
	/// node's radius. Example: center at the origin, size (2,1,1), point 2.5 away, radius 0.01
	/// gives 2.5 - 2 - 0.01 = 0.49 &gt; 0, so out of range.
	/// </summary>
	bool InRange(Vector3 center, Vector3 size, Vector3 position, float radius)
	{
		float hl = Mathf.Max(size.x, Mathf.Max(size.y, size.z));
		return Vector3.Distance(center, position)-hl-radius <= 0;
	}
	/// <summary>
	/// Screen-space version for brush erasing; Camera.current must be set, as during scene-view
	/// drawing. The node's largest size is offset along the camera's right and up axes and
	/// projected, so its pixel distance from the projected center serves as the node's screen
	/// radius; position and radius are in pixels.
	/// </summary>
	bool InRange(Vector3 center, Vector3 size, Vector2 position, float radius)
	{
		Vector2 wpos = Camera.current.WorldToScreenPoint(center);
		float dist = 0;
		float hl = Mathf.Max(size.x, Mathf.Max(size.y, size.z));
		if(hl > 0)
		{
			Vector2 rpos = Camera.current.WorldToScreenPoint(center+Camera.current.transform.right*hl+Camera.current.transform.up*hl);
			dist = Vector2.Distance(rpos, wpos);
		}
		return Vector2.Distance(wpos, position)-dist-radius <= 0;
	}
	
	/// <summary>
	/// Erases grass of this texture at given world points: each point queries the octree with a
	/// 0.01 reach, every returned Ident is grouped by container and taken out of the tree, and
	/// RemoveGrassByDict then frees the slots. The last collection with this texture is used;
	/// nothing happens if there is none.
	/// </summary>
	public void RemoveGrassInstances(Texture2D grass, Vector3[] positions)
	{
		GrassCollection collection = null;
		if(grassCollections != null) foreach(GrassCollection gc in grassCollections) if(gc.texture == grass) collection = gc;
		if(collection == null) return;
		
		if(collection.tree == null) BuildTree(collection);
		
		Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
		
		// Node centers go to world space through TransformPoint and sizes are divided by
		// localScale; Update holds that scale at one, so the factor is normally one.
		float iscaleX = 1.0f/shrubberyObject.localScale.x, iscaleY = 1.0f/shrubberyObject.localScale.y, iscaleZ = 1.0f/shrubberyObject.localScale.z;
		Vector3 invShrubbery = new Vector3(iscaleX, iscaleY, iscaleZ);
		
		foreach(Vector3 position in positions)
		{
			// FindAll(pos) to the Offsets dictionary
			List<Ident> items = collection.tree.FindAll((c, s)=>InRange(shrubberyObject.TransformPoint(c), Vector3.Scale(s, invShrubbery), position, 0.01f));
			foreach(Ident i in items)
			{
				if(!offsets.ContainsKey(i.index))
					offsets.Add(i.index, new List<int>());
				offsets[i.index].Add(i.offset);
				if(!collection.tree.RemoveMember(i.center, i))
				{
					Debug.LogError("Couldn't remove a member!!!");
				}
			}
		}
		
		RemoveGrassByDict(offsets, collection);
	}
	
	/// <summary>
	/// Brush erase: the same grouping as the position overload, but nodes are tested against a
	/// screen point and a pixel radius through the screen-space InRange.
	/// </summary>
	public void RemoveGrassInstances(GrassCollection collection, Vector2 position, float radius)
	{
		if(collection.tree == null) BuildTree(collection);
		
		Dictionary<int, List<int>> offsets = new Dictionary<int, List<int>>();
		
		float iscaleX = 1.0f/shrubberyObject.localScale.x, iscaleY = 1.0f/shrubberyObject.localScale.y, iscaleZ = 1.0f/shrubberyObject.localScale.z;
		Vector3 invShrubbery = new Vector3(iscaleX, iscaleY, iscaleZ);
			
		List<Ident> items = collection.tree.FindAll((c, s) => InRange(shrubberyObject.TransformPoint(c), Vector3.Scale(s, invShrubbery), position, radius));
		foreach(Ident i in items)
		{
			if(!offsets.ContainsKey(i.index))
				offsets.Add(i.index, new List<int>());
			offsets[i.index].Add(i.offset);
			if(!collection.tree.RemoveMember(i.center, i))
			{
				Debug.LogError("Couldn't remove a member!!!");
			}
		}
		
		RemoveGrassByDict(offsets, collection);
	}
	
	/// <summary>
	/// Closes the holes left by removals so live quads fill slots 0 to count-1. For each free slot,
	/// the highest occupied slot is found by scanning down from count plus available.Count minus 1,
	/// and its quad moves into the hole. Slot numbers change, so the octree is cleared first;
	/// UpdateClusters rebuilds it afterwards.
	/// </summary>
	public void CleanGrassAvailability(GrassCollection collection)
	{
		if(collection.tree != null) collection.tree.Clear();
		
		foreach(int gi in collection.indices)
		{
			Grass grass = grasses[gi];
			if(grass.available == null) continue;
			
			Vector3[] verts = grass.container.sharedMesh.vertices;
			Vector3[] norms = grass.container.sharedMesh.normals;
			Color[] cols = grass.container.sharedMesh.colors;
			Vector2[] uvs = grass.container.sharedMesh.uv;
			Vector2[] uv2s = grass.container.sharedMesh.uv2;
			int[] tris = grass.container.sharedMesh.triangles;
			
			while(grass.available.Count > 0)
			{
				int insert = grass.available.First.Value;
				int ivi = insert*4;
				int iti = insert*6;
				
				// The occupied test reads the second index: a live quad at slot 0 has indices
				// 0,1,2,0,2,3, so its first index is legitimately 0 but its second never is.
				int lasti = grass.count+grass.available.Count-1;
				int lti = lasti*6;
				while(tris[lti+1] == 0)
				{
					lasti--;
					lti -= 6;
				}
				
				// The free slot lies above every live quad, so nothing has to move and it simply
				// drops off the end.
				if(lasti < insert) {
					grass.available.RemoveFirst();
					continue;
				}
				
				// Example: count 3 with free slot 1 and slot 3 occupied gives lasti 3; slot 3's
				// quad moves into slot 1 and slot 3's indices are zeroed, leaving slots 0 to 2.
				int lvi = lasti*4;
				
				for(int i = 0; i < 4; i++)
				{
					verts[ivi+i] = verts[lvi+i];
					norms[ivi+i] = norms[lvi+i];
					cols[ivi+i] = cols[lvi+i];
					uvs[ivi+i] = uvs[lvi+i];
					uv2s[ivi+i] = uv2s[lvi+i];
				}
				
				// The new indices point at the hole's own vertices, and the source slot's indices
				// are zeroed so it reads as empty.
				tris[iti]=ivi; tris[iti+1]=ivi+1; tris[iti+2]=ivi+2; 
				tris[iti+3]=ivi; tris[iti+4]=ivi+2; tris[iti+5]=ivi+3;
				
				for(int i = 0; i < 6; i++)
					tris[lti+i] = 0;
				
				grass.available.RemoveFirst();
			}
			
			grass.container.sharedMesh.vertices = verts;
			grass.container.sharedMesh.normals = norms;
			grass.container.sharedMesh.colors = cols;
			grass.container.sharedMesh.uv = uvs;
			grass.container.sharedMesh.uv2 = uv2s;
			grass.container.sharedMesh.triangles = tris;
			
			grass.container.sharedMesh.RecalculateBounds();
		}
	}
	
	//
	// Manage sets of Details
	//
	public void AddDetail (Material material, Mesh mesh) { AddDetail(material, mesh, (Texture2D)null); }
	/// <summary>
	/// Creates one detail container for a caller-owned material and source mesh and files it under
	/// a collection, as AddGrass does for grass. vertCount, triCount and size come from the source
	/// mesh. A single budget of 65535 entries is preallocated and shared by the vertex and index
	/// arrays; with 24 vertices and 36 index entries per instance, AddDetailInstance fits 1820
	/// instances before the index budget runs out.
	/// </summary>
	public void AddDetail (Material mat, Mesh mesh, Texture2D preview, int lightmapIndex = -1, Vector4 lightmapTiling = default(Vector4))
	{
		Detail detail;		
		
		if(details == null)
		{
			details=new Detail[1];
			details[0] = new Detail();
			
			detail = details[0];
			
			detailCollections = new DetailCollection[1];
			detailCollections[0] = new DetailCollection();
			detailCollections[0].preview = preview;
			detailCollections[0].indices.Add(0);
			detailCollections[0].selectorStyle.margin = new RectOffset(4, 4, 4, 4);
			detailCollections[0].selectorStyle.padding = new RectOffset(3,3,3,3);
			detailCollections[0].scale = 1;
			detailCollections[0].variation = 0.5f;
		}
		else
		{
			Detail[] detailArray = new Detail[details.Length+1];
			for(int i = 0; i < details.Length; i++)
				detailArray[i] = details[i];
			
			details = detailArray;
			details[details.Length-1] = new Detail();
			detail = details[details.Length-1];
			
			bool found = false;
			for(int i = 0; i < detailCollections.Length; i++)
			{
				// Detail collections are grouped by the preview reference and the material and mesh
				// of their first detail.
				if(detailCollections[i].preview == preview && detailCollections[i].indices.Count > 0 && details[detailCollections[i].indices[0]].material == mat && details[detailCollections[i].indices[0]].mesh == mesh) {
					detailCollections[i].indices.Add(details.Length-1);
					found = true;
					break;
				}
			}
			
			if(!found)
			{
				int dcc = detailCollections.Length;
				DetailCollection[] dca = new DetailCollection[dcc+1];
				for(int i = 0; i < dcc; i++)
					dca[i] = detailCollections[i];
				detailCollections = dca;
				
				detailCollections[detailCollections.Length-1] = new DetailCollection();
				detailCollections[dcc].preview = preview;
				detailCollections[dcc].indices.Add(details.Length-1);
				detailCollections[dcc].selectorStyle.margin = new RectOffset(4, 4, 4, 4);
				detailCollections[dcc].selectorStyle.padding = new RectOffset(3,3,3,3);
				detailCollections[dcc].scale = 1;
				detailCollections[dcc].variation = 0.5f;
			}
		}
		
		detail.material = mat;
		detail.mesh = mesh;
		// size ends as twice the largest distance of any vertex from the vertex mean, a
		// diameter-like extent of the source mesh.
		var v = detail.mesh.vertices;
		detail.vertCount = v.Length;
		var center = Vector3.zero;
		for(int i = 0; i < v.Length; i++)
			center += v[i];
		center /= v.Length;
		detail.size = 0;
		for(int i = 0; i < v.Length; i++)
		{
			float mag = Vector3.Distance(center, v[i]);
			if(mag > detail.size)
				detail.size = mag;
		}
		detail.size *= 2;
		detail.triCount = detail.mesh.triangles.Length;
		detail.preview = preview;
		
		string dgobjName = mat.name+"_detailControl";
		if (lightmapIndex >= 0) {
			dgobjName += "_lm" + lightmapIndex;
		}
		detail.gobject = new GameObject(dgobjName);
		detail.gobject.transform.parent = shrubberyObject;
		detail.gobject.transform.localPosition = Vector3.zero;
		detail.gobject.transform.localRotation = Quaternion.identity;
		detail.gobject.transform.localScale = Vector3.one;

		detail.sub = detail.gobject.AddComponent<ShrubberyDetailSub>();
		detail.sub.detail = detail;
		detail.sub.goParent = null;
		detail.sub.maxDistance = maxDistance;
		
		detail.container = detail.gobject.AddComponent<MeshFilter>();
		detail.container.sharedMesh = new Mesh();
		detail.container.sharedMesh.MarkDynamic();
		detail.container.sharedMesh.name = mat.name+"_container";

		// allocated counts array entries here, whereas for grass it counts quads.
		detail.allocated = 65535;
		detail.container.sharedMesh.vertices = new Vector3[detail.allocated];
		detail.container.sharedMesh.normals = new Vector3[detail.allocated];
		detail.container.sharedMesh.colors = new Color[detail.allocated];
		detail.container.sharedMesh.uv = new Vector2[detail.allocated];
		detail.container.sharedMesh.uv2 = new Vector2[detail.allocated];
		detail.container.sharedMesh.triangles = new int[detail.allocated];
		if(mesh.tangents != null) detail.container.sharedMesh.tangents = new Vector4[detail.allocated];

		detail.renderer = detail.gobject.AddComponent<MeshRenderer>();
		detail.renderer.lightmapIndex = lightmapIndex;
		detail.renderer.lightmapScaleOffset = lightmapTiling;
		detail.renderer.sharedMaterial = detail.material;
		
		// The per-instance arrays share this length; the vertex and index budget runs out long
		// before they do.
		detail.positions = new Vector3[detail.allocated];
		detail.normals = new Vector3[detail.allocated];
		detail.rotations = new float[detail.allocated];
		detail.scales = new float[detail.allocated];
		detail.count = 0;
		detail.vertInd = 0;
		detail.triInd = 0;
		
		detail.centroid = Vector3.zero;
		detail.centroid = Vector3.zero;
	}
	
	public void RemoveDetail (Material material, Mesh mesh)
	{
		// Selects collections whose first container uses this material and mesh, then removes
		// them; empty collections are skipped and keep their previous flag.
		if(detailCollections != null)
		{
			foreach(DetailCollection dc in detailCollections)
			{
				if(dc.indices.Count == 0) continue;
				Detail d = details[dc.indices[0]];
				if(d.material == material && d.mesh == mesh)
					dc.selected = true;
				else
					dc.selected = false;
			}
			
			RemoveSelectedDetails();
		}
	}

	public void RemoveSelectedDetails()
	{
		RemoveSelectedDetails(UnityEngine.Object.DestroyImmediate);
	}
	
	/// <summary>
	/// Same renumbering as RemoveSelectedGrasses. Only container meshes and GameObjects are
	/// destroyed; materials and source meshes came from the caller through AddDetail and are left
	/// alone.
	/// </summary>
	public void RemoveSelectedDetails(System.Action<UnityEngine.Object> destroyImmediateFunc)
	{
		int dc=0, count=0;
		foreach(DetailCollection gc in detailCollections) 
		{ 
			if(gc.selected) { dc++; count += gc.indices.Count; }
		}
		
		if(count == details.Length)
		{
			for(int i = 0; i < details.Length; i++)
			{
				destroyImmediateFunc(details[i].container.sharedMesh);
				destroyImmediateFunc(details[i].gobject);
			}
			details = null;
			detailCollections = null;
		}
		else
		{
			Detail[] nda = new Detail[details.Length-count];
			DetailCollection[] ndca = new DetailCollection[detailCollections.Length-dc];
			
			int nda_i=0, ndca_i=0;
			
			for(int i = 0; i < detailCollections.Length; i++)
			{
				DetailCollection dcmo = detailCollections[i];
				if(!dcmo.selected)
				{
					ndca[ndca_i++] = dcmo;
					for(int j = 0; j < dcmo.indices.Count; j++) {
						nda[nda_i] = details[dcmo.indices[j]];
						dcmo.indices[j] = nda_i;
						nda_i++;
					}
				}
				else
				{
					for(int j = 0; j < dcmo.indices.Count; j++) {
						destroyImmediateFunc(details[dcmo.indices[j]].container.sharedMesh);
						destroyImmediateFunc(details[dcmo.indices[j]].gobject);
					}
				}
			}
			
			details = nda;
			detailCollections = ndca;
		}
	}
	
	//
	// Manage instances of details
	//
	public void AddDetailInstances(Material material, Mesh mesh, Vector3[] positions, Vector3[] norms)
	{
		// The first matching collection wins here, compared by its first container's material and
		// mesh, with empty collections skipped. With no match a container is created and the call
		// repeats once.
		DetailCollection detailStuff=null;
		if(detailCollections != null) foreach(DetailCollection dc in detailCollections) 
		{
			if(dc.indices.Count == 0) continue;
			Detail d = details[dc.indices[0]];
			if(d.material == material && d.mesh == mesh) {
				detailStuff = dc; break;
			}
		}
		if(detailStuff == null) 
		{
			AddDetail(material, mesh);
			AddDetailInstances(material, mesh, positions, norms);
		}
		else
		{
			Vector2[] lightmapCoords = new Vector2[positions.Length];
			float[] distances = new float[positions.Length];
			for(int i = 0; i < positions.Length; i++)
				distances[i] = 0.0f;
			AddDetailInstance(detailStuff, positions, norms, -1, Vector4.zero, lightmapCoords, distances);
		}
	}
	
	/// <summary>
	/// Appends a batch of detail copies to one container. A candidate must keep both vertInd and
	/// triInd below 65535 after the whole batch and share the lightmap index; of those the nearest
	/// centroid wins, otherwise a sibling is created from the first container's material, mesh and
	/// preview.
	/// </summary>
	public void AddDetailInstance(DetailCollection collection, Vector3[] positions, Vector3[] norms, int lightmapIndex, Vector4 lightmapTiling, Vector2[] lightmapCoords, float[] distances)
	{
		
		Vector3 center = Vector3.zero;
		for(int i = 0; i < positions.Length; i++)
			center += positions[i];
		center /= positions.Length;
		
		float minDist = Mathf.Infinity;
		int detailInd = -1;
		foreach(int i in collection.indices)
		{
			if(details[i].vertInd+details[i].vertCount*positions.Length >= 65535 || details[i].triInd+details[i].triCount*positions.Length >= 65535 || details[i].renderer.lightmapIndex != lightmapIndex) continue;
			float tDist;
			tDist = (shrubberyObject.TransformPoint(details[i].centroid)-center).sqrMagnitude;
			if(tDist < minDist) {
				minDist = tDist;
				detailInd = i;
			}
		}
		
		if(detailInd < 0)
		{
			Detail first = details[collection.indices[0]];
			AddDetail(first.material, first.mesh, first.preview, lightmapIndex, lightmapTiling);
			detailInd = collection.indices[collection.indices.Count-1];
		}
		Detail detail = details[detailInd];
		
		// Source mesh arrays, read once per batch and copied into each instance.
		Vector3[] dverts = detail.mesh.vertices;
		Vector3[] dnorms = detail.mesh.normals;
		Vector4[] dtangents = detail.mesh.tangents;
		Vector2[] duvs = detail.mesh.uv;
		int[] dtris = detail.mesh.triangles;
		
		Vector3[] verts = detail.container.sharedMesh.vertices;
		Vector3[] norm = detail.container.sharedMesh.normals;
		Vector2[] uv1 = detail.container.sharedMesh.uv;
		Vector2[] uv2 = detail.container.sharedMesh.uv2;
		Vector4[] tangents = null;
		if(dtangents != null) tangents = detail.container.sharedMesh.tangents;
		int[] tris = detail.container.sharedMesh.triangles;
		
		for(int i = 0; i < positions.Length; i++)
		{
			if(distances[i] == Mathf.Infinity) continue;
			// Each instance gets a container-space position, a leaned and jittered normal, a
			// random spin of 0 to 360 degrees and a random scale from the collection settings.
			detail.positions[detail.count] = detail.gobject.transform.InverseTransformPoint(positions[i]);
			detail.normals[detail.count] = detail.gobject.transform.InverseTransformDirection(Vector3.Slerp(Vector3.up, norms[i], lean));
			detail.normals[detail.count] += Random.insideUnitSphere*jitter * collection.scale;
			detail.normals[detail.count].Normalize();
			detail.rotations[detail.count] = Random.value*360;
			
			// The rotation turns about the instance normal by the stored angle; ApplyScaleToDetail
			// and ReinsertDetailInstances rebuild the same rotation from normal and angle.
			Quaternion rot = Quaternion.AngleAxis(detail.rotations[detail.count], detail.normals[detail.count]);
			detail.scales[detail.count] = (1+(Random.value*2-1)*collection.variation) * collection.scale;
			
			int baseVtx = detail.vertInd;
			for(int j = 0; j < dverts.Length; j++)
			{
				// Vertex = instance position + rotated source vertex times instance scale.
				verts[detail.vertInd] = detail.positions[detail.count] + rot*dverts[j] * detail.scales[detail.count];
				norm[detail.vertInd] = rot * dnorms[j];
				if(dtangents != null) tangents[detail.vertInd] = rot*dtangents[j];
				uv1[detail.vertInd] = duvs[j];
				uv2[detail.vertInd] = lightmapCoords[i];
				detail.vertInd++;
			}
			// Source indices are shifted by the instance's first vertex: with a 24-vertex mesh the
			// second instance has baseVtx 24, so source index 5 becomes 29.
			for(int j = 0; j < dtris.Length; j++)
			{
				tris[detail.triInd] = dtris[j] + baseVtx;
				detail.triInd++;
			}
			
			// Running mean of instance positions, updated the same way as for grass.
			detail.centroid = (detail.positions[detail.count]+detail.centroid*detail.count)/(detail.count+1);
			detail.count++;
		}
		
		detail.container.sharedMesh.vertices = verts;
		detail.container.sharedMesh.normals = norm;
		if(dtangents != null) detail.container.sharedMesh.tangents =  tangents;
		detail.container.sharedMesh.uv = uv1;
		detail.container.sharedMesh.uv2 = uv2;
		detail.container.sharedMesh.triangles = tris;
		
		detail.container.sharedMesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Re-adds detail instances from stored container-space position, normal, spin and scale,
	/// rebuilding their geometry from the source mesh. The first guard refuses a batch too large
	/// for one empty container; target selection then works as in AddDetailInstance but compares
	/// centroids without TransformPoint, since inputs are already in container space.
	/// </summary>
	public void ReinsertDetailInstances(DetailCollection collection, IList<Vector3> inPositions, IList<Vector3> inNormals, IList<Vector2> inLMCs, IList<float> inRotations, IList<float> inScales, int lightmapIndex, Vector4 lightmapTiling)
	{
		if(details[collection.indices[0]].vertCount*inPositions.Count >= 65535 || details[collection.indices[0]].triCount*inPositions.Count >= 65535)
		{
			Debug.LogError("Too many instances to handle");
			return ;
		}
		
		Vector3 center = Vector3.zero;
		for(int i = 0; i < inPositions.Count; i++)
			center += inPositions[i];
		center /= inPositions.Count;
		
		float minDist = Mathf.Infinity;
		int detailInd = -1;
		foreach(int i in collection.indices)
		{
			if(details[i].vertInd+details[i].vertCount*inPositions.Count >= 65535 || details[i].triInd+details[i].triCount*inPositions.Count >= 65535 || details[i].renderer.lightmapIndex != lightmapIndex) continue;
			float tDist;
			tDist = (details[i].centroid-center).sqrMagnitude;
			if(tDist < minDist) {
				minDist = tDist;
				detailInd = i;
			}
		}
		
		if(detailInd < 0)
		{
			Detail first = details[collection.indices[0]];
			AddDetail(first.material, first.mesh, first.preview, lightmapIndex, lightmapTiling);
			detailInd = collection.indices[collection.indices.Count-1];
		}
		
		Detail detail = details[detailInd];
		
		Vector3[] dverts = detail.mesh.vertices;
		Vector3[] dnorms = detail.mesh.normals;
		Vector4[] dtangents = detail.mesh.tangents;
		Vector2[] duvs = detail.mesh.uv;
		int[] dtris = detail.mesh.triangles;
		
		Vector3[] verts = detail.container.sharedMesh.vertices;
		Vector3[] norm = detail.container.sharedMesh.normals;
		Vector2[] uv1 = detail.container.sharedMesh.uv;
		Vector2[] uv2 = detail.container.sharedMesh.uv2;
		Vector4[] tangents = null;
		if(dtangents != null) tangents = detail.container.sharedMesh.tangents;
		int[] tris = detail.container.sharedMesh.triangles;
		
		for(int i = 0; i < inPositions.Count; i++)
		{
			detail.positions[detail.count] = inPositions[i];
			detail.normals[detail.count] = inNormals[i];
			detail.rotations[detail.count] = inRotations[i];
			
			Quaternion rot = Quaternion.AngleAxis(detail.rotations[detail.count], detail.normals[detail.count]);
			detail.scales[detail.count] = inScales[i];
			
			int baseVtx = detail.vertInd;
			for(int j = 0; j < dverts.Length; j++)
			{
				verts[detail.vertInd] = detail.positions[detail.count] + rot*dverts[j] * detail.scales[detail.count];
				norm[detail.vertInd] = rot * dnorms[j];
				if(dtangents != null) tangents[detail.vertInd] = rot*dtangents[j];
				uv1[detail.vertInd] = duvs[j];
				uv2[detail.vertInd] = inLMCs[i];
				detail.vertInd++;
			}
			for(int j = 0; j < dtris.Length; j++)
			{
				tris[detail.triInd] = dtris[j] + baseVtx;
				detail.triInd++;
			}
			
			detail.centroid = (detail.positions[detail.count]+detail.centroid*detail.count)/(detail.count+1);
			detail.count++;
		}
		
		detail.container.sharedMesh.vertices = verts;
		detail.container.sharedMesh.normals = norm;
		if(dtangents != null) detail.container.sharedMesh.tangents =  tangents;
		detail.container.sharedMesh.uv = uv1;
		detail.container.sharedMesh.uv2 = uv2;
		detail.container.sharedMesh.triangles = tris;
		
		detail.container.sharedMesh.RecalculateBounds();
	}
	
	//
	// Changers of details 
	//
	public void Rescale(Material material, Mesh mesh, float scale)
	{
		// Applies to each collection whose first container matches the material and mesh; sizes
		// are redrawn at random each time.
		if(detailCollections != null) foreach(DetailCollection dc in detailCollections)
		{
			if(dc.indices.Count == 0) continue;
			Detail d = details[dc.indices[0]];
			if(d.material == material && d.mesh == mesh) {
				dc.scale = scale;
				ApplyScaleToDetail(dc);
			}
		}
	}
	
	/// <summary>
	/// Regenerates every instance's vertices with a newly drawn scale, keeping position, normal and
	/// spin; instance i is taken to start at vertex i times the source vertex count. Normals and
	/// tangents are not touched, since a uniform scale leaves their directions unchanged.
	/// </summary>
	public void ApplyScaleToDetail(DetailCollection collection)
	{
		foreach(int index in collection.indices)
		{
			Detail detail = details[index];
			
			Vector3[] dverts = detail.mesh.vertices;
			Vector3[] verts = detail.container.sharedMesh.vertices;
			
			for(int i = 0; i < detail.count; i++)
			{
				int baseVtx = i*dverts.Length;
				
				Quaternion rot = Quaternion.AngleAxis(detail.rotations[i], detail.normals[i]);
				detail.scales[i] = (1+(Random.value*2-1)*collection.variation) * collection.scale;
				
				for(int j = 0; j < dverts.Length; j++)
				{
					verts[baseVtx] = detail.positions[i] + rot*dverts[j] * detail.scales[i];
					baseVtx++;
				}
			}
			detail.container.sharedMesh.vertices = verts;
			detail.container.sharedMesh.RecalculateBounds();
		}
	}
	
	/// <summary>
	/// Hides all detail instances of the collection by zeroing indices below triInd and resets
	/// count and write positions, so the next instance overwrites from the start.
	/// </summary>
	public void RemoveDetailInstances(DetailCollection collection)
	{
		foreach(int index in collection.indices)
		{
			Detail detail = details[index];
			
			int[] tris = detail.container.sharedMesh.triangles;
			
			for(int i = 0; i < detail.triInd; i++)
				tris[i] = 0;
			
			detail.container.sharedMesh.triangles = tris;
			detail.container.sharedMesh.RecalculateBounds();
			
			detail.count = 0;
			detail.vertInd = 0;
			detail.triInd = 0;
		}
		if(collection.tree != null) collection.tree.Clear();
	}
	
	/// <summary>
	/// Removes instances whose stored position equals one of the given points. Stored positions are
	/// in container space and Vector3 == is Unity's approximate comparison, so points must be given
	/// in that space.
	/// </summary>
	public void RemoveDetailInstances (Material material, Mesh mesh, Vector3[] positions)
	{
		List<int> indices =null;
		if(detailCollections != null) foreach(DetailCollection dc in detailCollections)
		{
			if(dc.indices.Count == 0) continue;
			Detail d = details[dc.indices[0]];
			if(d.material == material && d.mesh == mesh) {
				indices = dc.indices;
				break;
			}
		}

		if(indices == null) return;

		foreach(int index in indices)
		{
			Detail detail = details[index];
			if(detail.count == 0) continue;
			
			Vector3[] verts = detail.container.sharedMesh.vertices;
			Vector3[] norms = detail.container.sharedMesh.normals;
			Vector4[] tangents = null;
			if(detail.mesh.tangents != null) tangents = detail.container.sharedMesh.tangents;
			Vector2[] uvs = detail.container.sharedMesh.uv;
			Vector2[] uv2s = detail.container.sharedMesh.uv2;
			int[] tris = detail.container.sharedMesh.triangles;
			
			for(int i = 0; i < detail.count; i++)
			{
				int vi = i*detail.vertCount;
				int ti = i*detail.triCount;
				bool contains = false;
				for(int j = 0; j < positions.Length; j++) {
					if(positions[j] == detail.positions[i]) {
						contains = true;
						break;
					}
				}
				
				// Removal swaps the last instance in. Example: count 5 with instance 1 matched
				// drops count to 4, copies instance 4's data, vertices and index entries into slot
				// 1, zeroes slot 4's index entries, and i-- makes the loop test the moved
				// instance.
				if(contains)
				{
					// The removed position is taken out of the centroid mean; the last instance
					// resets it to zero.
					if(detail.count == 1) detail.centroid = Vector3.zero;
					else detail.centroid = (detail.centroid*detail.count-detail.positions[i])/(detail.count-1);
					
					detail.count--;
					detail.positions[i] = detail.positions[detail.count];
					detail.normals[i] = detail.normals[detail.count];
					detail.rotations[i] = detail.rotations[detail.count];
					detail.scales[i] = detail.scales[detail.count];
					i--;
					
					detail.vertInd -= detail.vertCount;
					for(int j = 0; j < detail.vertCount; j++)
					{
						verts[vi+j] = verts[detail.vertInd+j];
						norms[vi+j] = norms[detail.vertInd+j];
						if(detail.mesh.tangents != null) tangents[vi+j] = tangents[detail.vertInd+j];
						uvs[vi+j] = uvs[detail.vertInd+j];
						uv2s[vi+j] = uv2s[detail.vertInd+j];
					}
					
					detail.triInd -= detail.triCount;
					for(int j = 0; j < detail.triCount; j++)
					{
						tris[ti+j] = tris[detail.triInd+j];
						tris[detail.triInd+j] = 0;
					}
				}
			}
			
			detail.container.sharedMesh.vertices = verts;
			detail.container.sharedMesh.normals = norms;
			detail.container.sharedMesh.uv = uvs;
			detail.container.sharedMesh.uv2 = uv2s;
			detail.container.sharedMesh.triangles = tris;
			
			detail.container.sharedMesh.RecalculateBounds();
		}
	}
	
	/// <summary>
	/// Brush erase for details: each instance's world position is projected with Camera.current and
	/// removed when within radius pixels of position. Squared distances avoid a square root: radius
	/// 20 gives r2 400, so an instance 15 pixels away (225) is removed.
	/// </summary>
	public void RemoveDetailInstances (DetailCollection collection, Vector2 position, float radius)
	{
		float r2 = radius*radius;
		foreach(int index in collection.indices)
		{
			Detail detail = details[index];
			if(detail.count == 0) continue;
			
			Vector3[] verts = detail.container.sharedMesh.vertices;
			Vector3[] norms = detail.container.sharedMesh.normals;
			Vector4[] tangents = null;
			if(detail.mesh.tangents != null) tangents = detail.container.sharedMesh.tangents;
			Vector2[] uvs = detail.container.sharedMesh.uv;
			Vector2[] uv2s = detail.container.sharedMesh.uv2;
			int[] tris = detail.container.sharedMesh.triangles;
			
			for(int i = 0; i < detail.count; i++)
			{
				int vi = i*detail.vertCount;
				int ti = i*detail.triCount;
				
				Vector2 dp = (Vector2)Camera.current.WorldToScreenPoint(shrubberyObject.TransformPoint(detail.positions[i])) - position;
				float dist = dp.sqrMagnitude;
				if(dist < r2) {
					if(detail.count == 1) detail.centroid = Vector3.zero;
					else detail.centroid = (detail.centroid*detail.count-detail.positions[i])/(detail.count-1);
					detail.count--;
					
					detail.positions[i] = detail.positions[detail.count];
					detail.normals[i] = detail.normals[detail.count];
					detail.rotations[i] = detail.rotations[detail.count];
					detail.scales[i] = detail.scales[detail.count];
					i--;
					
					detail.vertInd -= detail.vertCount;
					for(int j = 0; j < detail.vertCount; j++)
					{
						verts[vi+j] = verts[detail.vertInd+j];
						norms[vi+j] = norms[detail.vertInd+j];
						if(detail.mesh.tangents != null) tangents[vi+j] = tangents[detail.vertInd+j];
						uvs[vi+j] = uvs[detail.vertInd+j];
						uv2s[vi+j] = uv2s[detail.vertInd+j];
					}
					
					detail.triInd -= detail.triCount;
					for(int j = 0; j < detail.triCount; j++)
					{
						tris[ti+j] = tris[detail.triInd+j];
						tris[detail.triInd+j] = 0;
					}
				}
			}
			
			detail.container.sharedMesh.vertices = verts;
			detail.container.sharedMesh.normals = norms;
			detail.container.sharedMesh.tangents = tangents;
			detail.container.sharedMesh.uv = uvs;
			detail.container.sharedMesh.uv2 = uv2s;
			detail.container.sharedMesh.triangles = tris;
			
			detail.container.sharedMesh.RecalculateBounds();
		}
	}
	
	//
	// Shuffle around instances of grasses based on their centroids
	//
	public void UpdateClusters()
	{
		// For each grass collection: fill the holes, recompute centroids and, with more than one
		// container, repeat reassigning quads to the nearest centroid until a pass moves fewer
		// than 100 or 100 passes have run; the octree is rebuilt because slots moved. Detail
		// collections skip hole filling, since their removal already packs instances, and stop
		// when a pass moves nothing or after 100 passes.
		if(grassCollections != null) foreach(GrassCollection collection in grassCollections)
			{
				// Empty all available triangles.
				CleanGrassAvailability(collection);
				
				// Compute the centroids.
				CalculateCentroids(collection);
				if(collection.indices.Count > 1) {
				//Compute shuffles
				iterations = 0;
				while(ShuffleInstances(collection) > 0 && iterations < 100)
				{
					CalculateCentroids(collection);
					iterations++;
				}
				
				// Records each container's settled centroid.
				foreach(int index in collection.indices) {
					grasses[index].centroid_last = grasses[index].centroid;
				}
				}
				BuildTree(collection);
			}
		if(detailCollections != null) foreach(DetailCollection collection in detailCollections)
			{
				CalculateCentroids(collection);
				
				// A single container has nowhere to move its instances to.
				if(collection.indices.Count == 1) continue;
				detailIterations = 0;
				while(ShuffleInstances(collection) > 0 && detailIterations < 100)
				{
					CalculateCentroids(collection);
					detailIterations++;
				}
				
				foreach(int index in collection.indices) {
					details[index].centroid_last = details[index].centroid;
				}
			}
	}
	
	/// <summary>
	/// Pass counters for the grass and detail loops, reset before each collection.
	/// </summary>
	int iterations = 0;
	int detailIterations = 0;
	
	// Move the instances to the container whose centroid is nearest
	int ShuffleInstances(GrassCollection collection)
	{
		// One reassignment pass using the centroids from the last CalculateCentroids. Mesh arrays
		// of all containers are copied out, indexed by position k in collection.indices, the
		// numbering NearestCentroid returns. A quad whose nearest container is another one is
		// appended at that container's count, its hole is filled with its own container's last
		// quad, and j-- rechecks the moved quad. It expects no holes, which UpdateClusters ensures
		// by calling CleanGrassAvailability first.
		int count = 0;

		Vector3[][] verts = new Vector3[collection.indices.Count][];
		Vector3[][] norms = new Vector3[collection.indices.Count][];
		Color[][] cols = new Color[collection.indices.Count][];
		Vector2[][] uvs = new Vector2[collection.indices.Count][];
		Vector2[][] uv2s = new Vector2[collection.indices.Count][];
		int[][] tris = new int[collection.indices.Count][];
		
		int k = 0;
		foreach(int i in collection.indices)
		{
			Grass grass = grasses[i];
			verts[k] = grass.container.sharedMesh.vertices;
			norms[k] = grass.container.sharedMesh.normals;
			cols[k] = grass.container.sharedMesh.colors;
			uvs[k] = grass.container.sharedMesh.uv;
			uv2s[k] = grass.container.sharedMesh.uv2;
			tris[k] = grass.container.sharedMesh.triangles;
			k++;
		}
		
		k = 0;
		foreach(int i in collection.indices)
		{
			Grass grass = grasses[i];
			for(int j = 0; j < grass.count; j++)
			{
				int vi = j*4;
				Vector3 ctr = (verts[k][vi+0]+verts[k][vi+3])*0.5f;
				// For each of the grass instances, find the nearest collection centroid
				int gInd = NearestCentroid(ctr, collection, grass.renderer.lightmapIndex);
				
				// If this instance is in a collection that isn't the nearest, move it to that collection.
				if(gInd >= 0 && collection.indices[gInd] != i)
				{
					int ni = collection.indices[gInd];
					count++;
					
					// Room exists because NearestCentroid skips containers whose count has reached
					// allocated.
					int insert = grasses[ni].count*4;
					int tinsert = grasses[ni].count*6;
					grasses[ni].count++;
					for(int x = 0; x < 4; x++)
					{
						verts[gInd][insert+x] = verts[k][vi+x]; norms[gInd][insert+x] = norms[k][vi+x]; cols[gInd][insert+x] = cols[k][vi+x]; 
						uvs[gInd][insert+x] = uvs[k][vi+x]; uv2s[gInd][insert+x] = uv2s[k][vi+x];
					}
					tris[gInd][tinsert]=insert; tris[gInd][tinsert+1]=insert+1; tris[gInd][tinsert+2]=insert+2;
					tris[gInd][tinsert+3]=insert; tris[gInd][tinsert+4]=insert+2; tris[gInd][tinsert+5]=insert+3;
					
					grass.count--;
					int vj = grass.count*4;
					int tj = grass.count*6;
					for(int x = 0; x < 4; x++)
					{
						verts[k][vi+x] = verts[k][vj+x]; norms[k][vi+x] = norms[k][vj+x]; cols[k][vi+x] = cols[k][vj+x];
						uvs[k][vi+x] = uvs[k][vj+x]; uv2s[k][vi+x] = uv2s[k][vj+x];
					}
					
					for(int x = 0; x < 6; x++)
					{
						tris[k][tj+x] = 0;
					}
					
					j--;
					
				}
			}
			k++;
		}
		
		// Meshes are written back only when something moved.
		if(count > 0)
		{
			// Reassign all vertex data, then recalculate the bounds
			k = 0;
			foreach(int i in collection.indices)
			{
				Grass grass = grasses[i];
				grass.container.sharedMesh.vertices = verts[k];
				grass.container.sharedMesh.normals = norms[k];
				grass.container.sharedMesh.colors = cols[k];
				grass.container.sharedMesh.uv = uvs[k];
				grass.container.sharedMesh.uv2 = uv2s[k];
				grass.container.sharedMesh.triangles = tris[k];
				
				grass.container.sharedMesh.RecalculateBounds();
				k++;
			}
		}
		// Fewer than 100 moves count as settled, which ends the loop in UpdateClusters.
		if(count < 100) count = 0;
		return count;
	}
	
	int ShuffleInstances(DetailCollection collection)
	{
		// Same pass for details, which also moves each instance's position, normal, spin and scale
		// between the per-instance arrays.
		int count = 0;

		Vector3[][] verts = new Vector3[collection.indices.Count][];
		Vector3[][] norms = new Vector3[collection.indices.Count][];
		Vector4[][] tangents = new Vector4[collection.indices.Count][];
		Vector2[][] uvs = new Vector2[collection.indices.Count][];
		Vector2[][] uv2s = new Vector2[collection.indices.Count][];
		int[][] tris = new int[collection.indices.Count][];
		int[][] dtris = new int[collection.indices.Count][];
		
		int k = 0;
		foreach(int i in collection.indices)
		{
			Detail detail = details[i];
			verts[k] = detail.container.sharedMesh.vertices;
			norms[k] = detail.container.sharedMesh.normals;
			tangents[k] = detail.container.sharedMesh.tangents;
			uvs[k] = detail.container.sharedMesh.uv;
			uv2s[k] = detail.container.sharedMesh.uv2;
			tris[k] = detail.container.sharedMesh.triangles;
			dtris[k] = detail.mesh.triangles;
			k++;
		}
		
		k = 0;
		foreach(int i in collection.indices)
		{
			Detail detail = details[i];
			for(int j = 0; j < detail.count; j++)
			{
				int vi = j*detail.vertCount;
				int gInd = NearestCentroid(detail.positions[j], collection, detail.renderer.lightmapIndex);
				if(gInd >= 0 && collection.indices[gInd] != i)
				{
					int ni = collection.indices[gInd];
					Detail detail2 = details[ni];
					
					count++;
					
					detail2.positions[detail2.count] = detail.positions[j];
					detail2.normals[detail2.count] = detail.normals[j];
					detail2.rotations[detail2.count] = detail.rotations[j];
					detail2.scales[detail2.count] = detail.scales[j];
					
					int baseVtx = detail2.vertInd;
					for(int x = 0; x < detail.vertCount; x++)
					{
						verts[gInd][detail2.vertInd] = verts[k][vi+x];
						norms[gInd][detail2.vertInd] = norms[k][vi+x];
						if(detail.mesh.tangents != null) tangents[gInd][detail2.vertInd] = tangents[k][vi+x];
						uvs[gInd][detail2.vertInd] = uvs[k][vi+x];
						uv2s[gInd][detail2.vertInd] = uv2s[k][vi+x];
						detail2.vertInd++;
					}
					for(int x = 0; x < detail.triCount; x++)
					{
						// Target indices come from the target's own source mesh, offset by its
						// first new vertex; containers of one collection are created with the same
						// mesh.
						tris[gInd][detail2.triInd] = dtris[gInd][x] + baseVtx;
						detail2.triInd++;
					}
					
					detail2.count++;
					
					
					detail.count--;
					detail.positions[j] = detail.positions[detail.count];
					detail.normals[j] = detail.normals[detail.count];
					detail.rotations[j] = detail.rotations[detail.count];
					detail.scales[j] = detail.scales[detail.count];
					
					// Because instances are packed, slot j's index entries already point at
					// vertices vi onward, so only the last instance's vertices move into them; the
					// last slot's indices are then zeroed and its instance data cleared.
					detail.vertInd -= detail.vertCount;
					for(int x = 0; x < detail.vertCount; x++)
					{
						verts[k][vi+x] = verts[k][detail.vertInd+x];
						norms[k][vi+x] = norms[k][detail.vertInd+x];
						if(detail.mesh.tangents != null) tangents[k][vi+x] = tangents[k][detail.vertInd+x];
						uvs[k][vi+x] = uvs[k][detail.vertInd+x];
						uv2s[k][vi+x] = uv2s[k][detail.vertInd+x];
					}
					detail.positions[detail.count] = Vector3.zero;
					detail.normals[detail.count] = Vector3.zero;
					detail.rotations[detail.count] = 0;
					detail.scales[detail.count] = 0;
					
					detail.triInd -= detail.triCount;
					for(int x = 0; x < detail.triCount; x++)
					{
						tris[k][detail.triInd+x] = 0;
					}
					
					j--;
				}
			}
			k++;
		}
		
		if(count > 0)
		{
			k = 0;
			foreach(int i in collection.indices)
			{
				Detail detail = details[i];
				detail.container.sharedMesh.vertices = verts[k];
				detail.container.sharedMesh.normals = norms[k];
				detail.container.sharedMesh.tangents = tangents[k];
				detail.container.sharedMesh.uv = uvs[k];
				detail.container.sharedMesh.uv2 = uv2s[k];
				detail.container.sharedMesh.triangles = tris[k];
				
				detail.container.sharedMesh.RecalculateBounds();
				
				k++;
			}
		}
		return count;
	}
	
	//---- Support functions for cluster updating
	int NearestCentroid(Vector3 position, GrassCollection collection, int lightmapIndex)
	{
		// Returns a position within collection.indices, not a container index, or -1 when no
		// container has a free quad and the same lightmap index. Distances are squared and
		// measured in container space.
		float min = Mathf.Infinity;
		int mini = -1;
		for(int i = 0; i < collection.indices.Count; i++)
		{
			int gi = collection.indices[i];
			
			if(grasses[gi].count >= grasses[gi].allocated || grasses[gi].renderer.lightmapIndex != lightmapIndex) continue;
			
			float dist = (grasses[gi].centroid-position).sqrMagnitude;
			if(dist < min)
			{
				min = dist;
				mini = i;
			}
		}
		
		return mini;
	}
	
	int NearestCentroid(Vector3 position, DetailCollection collection, int lightmapIndex)
	{
		// Needs room for one more instance in both arrays: with 24 vertices and allocated 65535,
		// count 2729 passes (2730*24 = 65520) and count 2730 fails (65544).
		float min = Mathf.Infinity;
		int mini = -1;
		for(int i = 0; i < collection.indices.Count; i++)
		{
			int gi = collection.indices[i];
			
			if((details[gi].count+1)*details[gi].vertCount >= details[gi].allocated || (details[gi].count+1)*details[gi].triCount >= details[gi].allocated || details[gi].renderer.lightmapIndex != lightmapIndex)
				continue;
			
			float dist = (details[gi].centroid-position).sqrMagnitude;
			if(dist < min)
			{
				min = dist;
				mini = i;
			}
		}
		
		return mini;
	}
	
	// Calculate the centroids of all instances of all types of grasses
	void CalculateCentroids(GrassCollection collection)
	{
		// The centroid is the mean root over slots below count, and radius is twice the mean root
		// distance from it: roots at (0,0,0) and (2,0,0) give centroid (1,0,0), mean distance 1,
		// radius 2.
		foreach(int index in collection.indices)
		{
			Grass grass = grasses[index];
			
			Vector3[] verts = grass.container.sharedMesh.vertices;
			
			grass.centroid = Vector3.zero;
			for(int i = 0; i < grass.count; i++)
			{
				int vi = i*4;
				Vector3 center = (verts[vi+0] + verts[vi+3])*0.5f;
				grass.centroid += center;
			}
			grass.centroid /= grass.count;
			
			grass.radius = 0;
			for(int i = 0; i < grass.count; i++)
			{
				int vi = i*4;
				Vector3 center = (verts[vi+0] + verts[vi+3])*0.5f;
				float dist = Vector3.Distance(center, grass.centroid);
				grass.radius += dist;
			}
			grass.radius /= grass.count;
			grass.radius *= 2;
		}
	}
	
	void CalculateCentroids(DetailCollection collection)
	{
		// Same computation from the stored instance positions.
		foreach(int index in collection.indices)
		{
			Detail detail = details[index];
			
			detail.centroid = Vector3.zero;
			for(int i = 0; i < detail.count; i++)
			{
				detail.centroid += detail.positions[i];
			}
			detail.centroid /= detail.count;
			
			detail.radius = 0;
			for(int i = 0; i < detail.count; i++)
			{
				float dist = Vector3.Distance(detail.positions[i], detail.centroid);
				detail.radius += dist;
			}
			detail.radius /= detail.count;
			detail.radius *= 2;
		}
	}
	
	//
	// Optimize all grasses by removing all empty resides
	//
	public void OptimizeGrass()
	{
		// Shrinks each container to exactly count quads by copying slots below count into new
		// arrays, which assumes holes were filled first. allocated then equals count, so
		// NearestCentroid treats the container as full afterwards. Triangles are assigned before
		// vertices so the index array never refers past the shorter vertex array.
		if(grasses != null) foreach(Grass grass in grasses)
		{
			if(grass.count < grass.allocated)
			{
				grass.allocated = grass.count;
				
				Vector3[] verts = grass.container.sharedMesh.vertices;
				Vector3[] norms = grass.container.sharedMesh.normals;
				Color[] cols = grass.container.sharedMesh.colors;
				Vector2[] uvs = grass.container.sharedMesh.uv;
				Vector2[] uv2s = grass.container.sharedMesh.uv2;
				int[] tris = grass.container.sharedMesh.triangles;
				
				Vector3[] nverts = new Vector3[4*grass.allocated];
				Vector3[] nnorms = new Vector3[4*grass.allocated];
				Color[] ncols = new Color[4*grass.allocated];
				Vector2[] nuvs = new Vector2[4*grass.allocated];
				Vector2[] nuv2s = new Vector2[4*grass.allocated];
				int[] ntris = new int[6 * grass.allocated];
				
				for(int i = 0; i < grass.count; i++)
				{
					int vi = 4*i;
					for(int j = 0; j < 4; j++)
					{
						nverts[vi+j] = verts[vi+j];
						nnorms[vi+j] = norms[vi+j];
						ncols[vi+j] = cols[vi+j];
						nuvs[vi+j] = uvs[vi+j];
						nuv2s[vi+j] = uv2s[vi+j];
					}
					int ti = 6*i;
					for(int j = 0; j < 6; j++)
					{
						ntris[ti+j] = tris[ti+j];
					}
				}
				
				grass.container.sharedMesh.triangles = ntris;
				grass.container.sharedMesh.vertices = nverts;
				grass.container.sharedMesh.normals = nnorms;
				grass.container.sharedMesh.colors = ncols;
				grass.container.sharedMesh.uv = nuvs;
				grass.container.sharedMesh.uv2 = nuv2s;
				
				grass.container.sharedMesh.RecalculateBounds();
				grass.container.sharedMesh.Optimize();
			}
		}
	}
	
	//
	// Optimize all details by removing all empty reside
	//
	public void OptimizeDetails()
	{
		// allocated becomes count times the larger of vertex and index counts, the shared budget
		// used in AddDetail: 10 instances with 24 vertices and 36 index entries give 360. Copying
		// the first count instances assumes they are packed, and triangles are assigned before
		// vertices for the same reason as in OptimizeGrass.
		if(details != null) foreach(Detail detail in details)
		{
			int vc = detail.mesh.vertices.Length;
			int tc = detail.mesh.triangles.Length;
			
			if(detail.allocated > detail.count*Mathf.Max(vc, tc))
			{
				detail.allocated = detail.count*Mathf.Max(vc, tc);
				
				Vector3[] verts = detail.container.sharedMesh.vertices;
				Vector3[] norms = detail.container.sharedMesh.normals;
				Vector2[] uvs = detail.container.sharedMesh.uv;
				Vector2[] uv2s = detail.container.sharedMesh.uv2;
				int[] tris = detail.container.sharedMesh.triangles;
				
				Vector3[] nverts = new Vector3[detail.allocated];
				Vector3[] nnorms = new Vector3[detail.allocated];
				Vector2[] nuvs = new Vector2[detail.allocated];
				Vector2[] nuv2s = new Vector2[detail.allocated];
				int[] ntris = new int[detail.allocated];
				
				int vi = 0;
				int ti = 0;
				for(int i = 0; i < detail.count; i++)
				{
					for(int j = 0; j < vc; j++)
					{
						nverts[vi] = verts[vi];
						nnorms[vi] = norms[vi];
						nuvs[vi] = uvs[vi];
						nuv2s[vi] = uv2s[vi];
						vi++;
					}
					for(int j = 0; j < tc; j++)
					{
						ntris[ti] = tris[ti];
						ti++;
					}
				}
				
				detail.container.sharedMesh.triangles = ntris;
				detail.container.sharedMesh.vertices = nverts;
				detail.container.sharedMesh.normals = nnorms;
				detail.container.sharedMesh.uv = nuvs;
				detail.container.sharedMesh.uv2 = nuv2s;
				
				detail.container.sharedMesh.RecalculateBounds();
				detail.container.sharedMesh.Optimize();
			}
		}
	}
	
	//
	// Editor painting utility functions
	//
	public static float gBrushSize = -1;
	public static float gBrushStrength = -1;
	public static float gMaxPaintAngle = -1;
	public static float gLean = -1;
	public static float gJitter = -1;
	
	//
	// Paint details!!! Yay!
	//
	public float brushSize = 10f;
	public float brushStrength = 50f;
	public float maxPaintAngle = 90;
	/// <summary>
	/// Read directly by AddGrassInstance and AddDetailInstance; only the GrassLean and JitterNormal
	/// setters clamp them to 0..1.
	/// </summary>
	public float lean = 0.5f;
	public float jitter = 0.05f;
	public bool ignoreGrass = true;
	public bool hideContainers = true;
	
//--------------------------//
//--- Culling by distance --//
//--------------------------//
	public float fadeDistance = 450.0f;
	/// <summary>
	/// Copied into each new grass material and each new container's sub component at creation.
	/// </summary>
	public float maxDistance = 500.0f;
	/// <summary>
	/// Turns a world-space box into a box in this transform's local space by transforming all eight
	/// corners and enclosing them; under rotation the result is larger than the original. Starting
	/// from a default Bounds also encloses the local origin.
	/// </summary>
	private Bounds GetLocalBounds (Bounds other)
	{
		Vector3 wmin = other.min;
		Vector3 wmax = other.max;
		Vector3 p000 = new Vector3(wmin.x, wmin.y, wmin.z);
		Vector3 p001 = new Vector3(wmin.x, wmin.y, wmax.z);
		Vector3 p010 = new Vector3(wmin.x, wmax.y, wmin.z);
		Vector3 p011 = new Vector3(wmin.x, wmax.y, wmax.z);
		Vector3 p100 = new Vector3(wmax.x, wmin.y, wmin.z);
		Vector3 p101 = new Vector3(wmax.x, wmin.y, wmax.z);
		Vector3 p110 = new Vector3(wmax.x, wmax.y, wmin.z);
		Vector3 p111 = new Vector3(wmax.x, wmax.y, wmax.z);
		
		Bounds lbs = new Bounds();
		lbs.Encapsulate(transform.InverseTransformPoint(p000));
		lbs.Encapsulate(transform.InverseTransformPoint(p001));
		lbs.Encapsulate(transform.InverseTransformPoint(p010));
		lbs.Encapsulate(transform.InverseTransformPoint(p011));
		lbs.Encapsulate(transform.InverseTransformPoint(p100));
		lbs.Encapsulate(transform.InverseTransformPoint(p101));
		lbs.Encapsulate(transform.InverseTransformPoint(p110));
		lbs.Encapsulate(transform.InverseTransformPoint(p111));
		
		return lbs;
	}
}
