/*
 * Builds light-shaft geometry by rendering the scene from the light's direction with a depth-only
 * shader into a small square render texture, then reading those pixels back as depths. Sobel edge
 * detection over the depths finds silhouette pixels, and short walks along each edge pick pixel
 * pairs that become quads extruded away from the light. Call generateLightShafts first.
 * processRenderTexture then consumes the render exactly once, builds the mesh into the MeshFilter,
 * and releases the render target. Results are queried through wasLastCreationSuccessful and
 * getLightShaftCount.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
[AddComponentMenu("selrolix-studios/Effects/Light Shaft Creator")]
public class LightShaftCreator : GARRETRAMonoBehaviour
{
	/// <summary>
	/// Used as the delay in seconds before processRenderTexture runs outside the editor.
	/// </summary>
	public const float lightshaftThicknessVariance = 0.2f;

	#region vars
	[Header("Initial Setup")]
	public Light lightSrc;
	[HideInInspector]
	public Shader depthOnlyShader;
	[Tooltip("Positive and negative values are allowed to move the starting point of the light-shaft geometry back and" +
		"forth in the direction of the shafts. Use this to tweak the starting point of the shafts")]
	public float lightShaftOffset = 0;

	/// <summary>
	/// Created on each generateLightShafts call and released in cleanup.
	/// </summary>
	private RenderTexture _renderTarget;
	/// <summary>
	/// Set once a render has been issued, so processRenderTexture runs only once per generation.
	/// </summary>
	private bool _initializedRendering = false;
	private Camera _cam;
	private bool _lastCreationSuccessful = false;
	/// <summary>
	/// Serialized so the count survives reloads without regenerating.
	/// </summary>
	[SerializeField] [HideInInspector]
	private int _lightshaftCount = 0;
	#endregion vars

	/// <summary>
	/// Width and height of the square render texture and of every per-pixel array built from it.
	/// </summary>
	public int lightMapResolution = 64;
	[Range(0, 1)]
	[Header("Visual Tweaking Options")]
	public float creationThreshold = 0.3f;
	/// <summary>
	/// x is the minimum and y the maximum random extrusion length of each shaft.
	/// </summary>
	public Vector2 minMaxLightshaftLength = new Vector2(8, 15);

	[Range(1, 40)]
	[Tooltip("Defines how thick the individual (possibly overlapping) lightshafts should be. The smaller" +
		"this value here, the more individual lightshafts will be generated. " +
		"NOTE: if this value is too high it might be" +
		"that no more lightshafts can be generated (because there is not enough room to place them correctly.")]
	public int lightshaftThickness = 1;

	#region public methods
	public bool wasLastCreationSuccessful()
	{
		return _lastCreationSuccessful;
	}

	public int getLightShaftCount()
	{
		return _lightshaftCount;
	}

	/// <summary>
	/// Clears the success flag first, so a later failure or warning leaves it false.
	/// </summary>
	public void generateLightShafts()
	{
		_lastCreationSuccessful = false;

		//try get a lightsource
		if(!lightSrc)
		{
			lightSrc = GetComponent<Light>();
		}
		if(!lightSrc)
		{
			Debug.LogError("Lightshafts: No light-source has been specified!");
			return;
		}

		// Reuses an existing camera or adds a square orthographic one; it stays disabled and only
		// renders when told to.
		_cam = gameObject.GetComponent<Camera>();
		if(!_cam)
		{
			_cam = gameObject.AddComponent<Camera>();
			_cam.orthographic = true;
			_cam.nearClipPlane = 0.01f;
			_cam.farClipPlane = 20;
			_cam.aspect = 1;
		}
		_cam.enabled = false;

		_renderTarget = new RenderTexture(lightMapResolution, lightMapResolution, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);

		_cam.targetTexture = _renderTarget;

		// Aims the camera along the light, so each pixel's depth is the distance from the light
		// plane to the first surface.
		transform.forward = lightSrc.transform.forward;

		// A white clear colour marks pixels where nothing was hit.
		_cam.backgroundColor = Color.white;
		_cam.clearFlags = CameraClearFlags.SolidColor;
		_cam.useOcclusionCulling = false;
		
		_initializedRendering = true;
		Shader.SetGlobalFloat("orthographicFactor", _cam.orthographic ? 1 : 0);
		//render with the depth-shader
		_cam.RenderWithShader(depthOnlyShader, string.Empty);

		// In the editor this method does not schedule the read-back.
		if(!Application.isEditor)
		{
			Invoke("processRenderTexture", lightshaftThicknessVariance);
		}
	}

	public void processRenderTexture()
	{
		// Without a pending render there is nothing to read back.
		if(!_initializedRendering)
		{
			return;
		}

		_initializedRendering = false;

		// ReadPixels copies from the active render texture, so the target is made active first.
		RenderTexture.active = null;
		RenderTexture.active = _renderTarget;
		Texture2D depthTexture = new Texture2D(lightMapResolution, lightMapResolution, TextureFormat.ARGB32, false);
		depthTexture.ReadPixels(new Rect(0, 0, lightMapResolution, lightMapResolution), 0, 0);
		depthTexture.Apply(false);

		// Depths are scaled to this range; with the defaults it is 20 - 0.01 = 19.99.
		float cameraLenght = _cam.farClipPlane - _cam.nearClipPlane;

		Color[] pixels = depthTexture.GetPixels(0, 0, lightMapResolution, lightMapResolution);
		float[,] depths = new float[lightMapResolution, lightMapResolution];

		for(int layer = 0;layer < lightMapResolution;++layer)
		{
			for(int row = 0;row < lightMapResolution;++row)
			{
				// Uncovered (white) pixels get the full camera length, which the edge pass treats
				// as empty and skips.
				if(pixels[layer * lightMapResolution + row] == Color.white)
				{
					depths[layer, row] = 1 * cameraLenght;
				}
				else
				{
					depths[layer,row] = HelperFunctions.DecodeFloatRGBA(pixels[layer * lightMapResolution + row]) * cameraLenght;
				}
			}
		}

		// The render target is released after mesh creation, even if no triangles were made.
		createLightShafts(depths);
		
		cleanup();
	}
	#endregion

	#region private methods
	private void createLightShafts(float[,] depths)
	{
		float maxSobel = 0;
		float cameraLenght = _cam.farClipPlane - _cam.nearClipPlane;

		float[,] sobel = new float[lightMapResolution, lightMapResolution];
		for(int i=0;i<lightMapResolution;i++)
		{
			// Border pixels stay 0, because the 3x3 kernel needs all eight neighbours.
			sobel[i,0] = sobel[0,i] = sobel[lightMapResolution - 1, i] = sobel[i, lightMapResolution - 1] = 0;
		}

		//for local edge detection
		for(int layer = 1;layer < lightMapResolution - 1;++layer)
		{
			for(int row = 1;row < lightMapResolution - 1;++row)
			{
				//ignore transparent fragments
				if(depths[layer,row] >= cameraLenght)
				{
					continue;
				}

				// gx compares the column to the left (row-1) with the one to the right (row+1),
				// weighting the centre row by 2; gy does the same for the row above (layer+1)
				// against the row below (layer-1).
				float gx = depths[layer-1,row-1] +  2 * depths[layer,row-1] +  depths[layer+1,row-1] -  depths[layer+1,row+1] - 2 * depths[layer,row+1] - depths[layer-1,row+1];
				float gy = depths[layer+1,row-1] + 2 * depths[layer+1,row] + depths[layer+1,row+1] - depths[layer-1,row-1] - 2 * depths[layer-1,row] - depths[layer-1,row+1];
				sobel[layer,row] = Mathf.Sqrt(gx * gx + gy * gy);

				maxSobel = Mathf.Max(sobel[layer,row], maxSobel);
			}
		}

		//normalize sobel
		for(int layer = 0;layer < lightMapResolution;++layer)
		{
			for(int row = 0;row < lightMapResolution;++row)
			{
				// After this the strongest edge is 1, so creationThreshold is a fraction of it;
				// the default 0.3 keeps edges at least 30% as strong.
				sobel[layer,row] /= maxSobel;
			}		
		}

		// For example, thickness 10 gives a range of 8 to 12 walked pixels; thickness 1 gives 1 to
		// 1.
		int minDistance = Mathf.Max(1, Mathf.RoundToInt(lightshaftThickness * 0.8f));
		int maxDistance = Mathf.Max(1, Mathf.RoundToInt(lightshaftThickness * 1.2f));

	 	List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> indicies = new List<int>();

		bool limitReached = false;
		for(int layer = 1;layer < lightMapResolution - 1;++layer)
		{
			for(int row = 1;row < lightMapResolution - 1;++row)
			{
				//ignore unwanted fragments
				if(sobel[layer, row] < creationThreshold)
				{
					continue;
				}
				//no more space for triangles
				else if(indicies.Count / 3 > 64900 || vertices.Count > 64900)
				{
					// Vertex and triangle counts stay under the 65535 limit of 16-bit mesh
					// indices; break leaves only the inner row loop.
					limitReached = true;
					break;
				}

				int x = row;
				int y = layer;
				int ox = -1;
				int oy = -1;
				int neighborPixels = 0;

				//start walking in edge direction to find neighboring edges
				while(findEdgeNeighbor(x, y, out x, out y, sobel) && neighborPixels < maxDistance)
				{
					// ox and oy hold the last edge pixel that was counted; the walk stops once
					// maxDistance pixels have been counted.
					++neighborPixels;
					ox = x;
					oy = y;
				}

				//not enough or too many pixels walked
				if(neighborPixels == 0 || neighborPixels < minDistance || neighborPixels > maxDistance)
				{
					continue;
				}

				//cant create a shaft with no direction
				if(row == ox && layer == oy)
				{
					continue;
				}

				//calculate position in world-space + depth for current pixel and it's neighbor
				addLightShaft(row, layer, ox, oy, vertices, uvs, indicies, depths);
			}
		}

		if(limitReached)
		{
			//some shafts were not created
			Debug.LogWarning("Lightshafts: Not all light shafts have been created, because there were too much triangles!");
		}

		if(indicies.Count <= 0)
		{
			Debug.LogWarning("Lightshafts: No triangles could be extruded!");
			return;
		}

		// Each shaft adds two triangles (six indices): 60 indices give 20 triangles and 10 shafts.
		_lightshaftCount = (indicies.Count / 3) / 2;

		Mesh mesh = new Mesh();
		mesh.name = "LightshaftGeometry";
		//vertices
		Vector3[] vertArr = new Vector3[vertices.Count];
		vertices.CopyTo(vertArr);
		mesh.vertices = vertArr;
		//uvs
		Vector2[] uvArr = new Vector2[uvs.Count];
		uvs.CopyTo(uvArr);
		mesh.uv = uvArr;
		//trinagles
		int[] indArr = new int[indicies.Count];
		indicies.CopyTo(indArr);
		mesh.SetTriangles(indArr, 0);
		//some operations
		mesh.RecalculateBounds();
		mesh.RecalculateNormals();
		mesh.Optimize();

		GetComponent<MeshFilter>().sharedMesh = mesh;
		_lastCreationSuccessful = true;
	}

	/// <summary>
	/// Steps right, up, down-right or up-right, in that order, onto the first neighbour whose sobel
	/// value passes the threshold; it never steps left, so walks always move forward or sideways.
	/// </summary>
	private bool findEdgeNeighbor(int x, int y, out int nx, out int ny, float[,] sobel)
	{
		//right
		if(sobel[y, x + 1] >= creationThreshold)
		{
			nx = x + 1;
			ny = y;
			return true;
		}
		//top
		if(sobel[y - 1, x] >= creationThreshold)
		{
			nx = x;
			ny = y - 1;
			return true;
		}
		//bottomright
		if(sobel[y + 1, x + 1] >= creationThreshold)
		{
			nx = x + 1;
			ny = y + 1;
			return true;
		}
		//topright
		if(sobel[y - 1, x + 1] >= creationThreshold)
		{
			nx = x + 1;
			ny = y - 1;
			return true;
		}

		nx = -1;
		ny = -1;
		return false;
	}

	private void addLightShaft(int x1, int y1, int x2, int y2, List<Vector3> vertices, List<Vector2> uvs, List<int> indicies, float[,] depths)
	{
		//create a world-space ray which points from the camera to the calculated pixel
		Ray ray1 = _cam.ScreenPointToRay(new Vector3(x1, y1, 0));
		//convert this ray back to local-space
		ray1.origin = transform.InverseTransformPoint(ray1.origin);
		// Working in local space places the vertices directly in this object's mesh.
		ray1.direction = Vector3.Normalize(transform.InverseTransformDirection(ray1.direction));
		//go in direction of this ray for a length specified by the depth-map
		Vector3 p1 = ray1.origin + ray1.direction * (depths[y1,x1] + lightShaftOffset);

		//same for neighbor
		Ray ray2 = _cam.ScreenPointToRay(new Vector3(x2, y2, 0));
		ray2.origin = transform.InverseTransformPoint(ray2.origin);
		ray2.direction = Vector3.Normalize(transform.InverseTransformDirection(ray2.direction));
		Vector3 p2 = ray2.origin + ray2.direction * (depths[y2,x2] + lightShaftOffset);

		//choose a random lenght for the lightshaft
		float lightShaftLength = Random.Range(minMaxLightshaftLength.x, minMaxLightshaftLength.y);
		//the current index for the triangle
		int currIndex = vertices.Count;

		//store the vertices in the order
		//0 1
		//2 3
		vertices.Add(p1);
		vertices.Add(p2);
		//create the extruded version by moving into the correct direction for local-light or global-light
		Vector3 v0 = Vector.Forward;
		// Non-directional lights extrude along the direction from the local origin through the
		// point, so the shafts spread out from it.
		if(lightSrc.type != LightType.Directional)
		{
			v0 = Vector3.Normalize(p1);
		}
		vertices.Add(p1 + v0 * lightShaftLength);
		Vector3 v1 = Vector.Forward;
		if(lightSrc.type != LightType.Directional)
		{
			v1 = Vector3.Normalize(p2);
		}
		vertices.Add(p2 + v1 * lightShaftLength);
		//same order as above
		uvs.Add(new Vector2(0, 0));
		uvs.Add(new Vector2(1, 0));
		uvs.Add(new Vector2(0, 1));
		uvs.Add(new Vector2(1, 1));
		//create triangles
		indicies.Add(currIndex);
		indicies.Add(currIndex + 1);
		indicies.Add(currIndex + 2);

		indicies.Add(currIndex + 1);
		indicies.Add(currIndex + 3);
		indicies.Add(currIndex + 2);
	}

	private void cleanup()
	{
		// Deactivated before release so the freed texture is no longer the active one.
		RenderTexture.active = null;
		_renderTarget.Release();
		DestroyImmediate(_renderTarget);
	}
	#endregion
}
