/*
 * Places one bus model at a spawn point for customization and orbits a child camera around that
 * point. spawnBus resets the orbit angles and removes any previous bus. It then creates the prefab
 * through the pool, freezes and configures it, applies customization data, and builds mesh
 * colliders on its exterior meshes, which it returns through the out parameters. orbitCamPoint and
 * zoomCamPoint change the shared angle and zoom state and then call updateCamera. _cam is set only
 * in onAwake, so camera calls depend on it having run.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomizationGarage : GARRETRAMonoBehaviour
{
	[SerializeField]
	private Transform busSpawnPoint;

	/// <summary>
	/// The upper bound is pi/2 minus 0.1. Because updateCamera measures theta from the vertical
	/// axis, this range keeps the camera between steeply overhead and just above horizontal.
	/// </summary>
	[Range(0.5f, 1.4707963f)]
	[SerializeField]
	private float defaultCamTheta = 1.15f;

	[Range(-3.1415927f, 3.1415927f)]
	[SerializeField]
	private float defaultCamPhi = 1.15f;

	[Tooltip("When entering the garage, the camera is set at this value between the minimum and maximum cam distance.")]
	[Range(0f, 1f)]
	[SerializeField]
	private float defaultZoom = 0.5f;

	[Tooltip("The maximum distance of the camera when zooming out.")]
	[SerializeField]
	private float maxCamDistance = 25f;

	private Camera _cam;

	private GameObject _busGO;

	private float _theta;

	private float _phi;

	private float _zoom;

	/// <summary>
	/// spawnBus replaces this with a value taken from the bus's size, so the zoomed-in distance
	/// scales with the model.
	/// </summary>
	private float _minCamDist = 10f;

	public Camera getCamera()
	{
		return _cam;
	}

	public void orbitCamPoint(float deltaTheta, float deltaPhi)
	{
		// Only theta is clamped. Phi grows without limit, which is harmless because updateCamera
		// uses it only through Sin and Cos.
		_theta = Mathf.Clamp(_theta + deltaTheta, 0.5f, 1.4707963f);
		_phi += deltaPhi;
		updateCamera();
	}

	public void zoomCamPoint(float deltaZoom)
	{
		// A zero delta returns early and skips the camera update.
		if (deltaZoom != 0f)
		{
			_zoom = Mathf.Clamp01(_zoom + deltaZoom);
			updateCamera();
		}
	}

	protected override void onAwake()
	{
		defaultZoom = Mathf.Clamp01(defaultZoom);
		_zoom = defaultZoom;
		_cam = GetComponentInChildren<Camera>();
	}

	protected override void onDestroy()
	{
		despawnBus();
		base.onDestroy();
	}

	public GameObject spawnBus(BusCustomization.Data data, string busModelID, out MeshCollider mainMeshCollider, out MeshCollider bendyMeshCollider)
	{
		mainMeshCollider = null;
		bendyMeshCollider = null;
		_theta = defaultCamTheta;
		_phi = defaultCamPhi;
		despawnBus();
		_busGO = (ObjectPoolController.Instantiate(Config.data.getBusModel(busModelID).prefab, busSpawnPoint.position, busSpawnPoint.rotation) as GameObject);
		if (_busGO == null)
		{
			Debug.LogError("Something went wrong when instantiating the bus!", base.gameObject);
			return null;
		}
		// The body is made kinematic so physics does not move the bus off the spawn point.
		_busGO.GetComponent<Rigidbody>().isKinematic = true;
		_busGO.transform.parent = busSpawnPoint;
		Bus component = _busGO.GetComponent<Bus>();
		if (component == null)
		{
			Debug.LogError("No Bus component found on bus prefab!");
			return null;
		}
		// After parenting, local z is relative to the spawn point. This shift puts the bus's
		// extents centre on the point, so the camera orbits the middle of the bus.
		_busGO.transform.setLocalZ(0f - component.getExtentsCenterLocal().z);
		// Example: local max extents (1.3, 1.6, 6) have magnitude of about 6.34, giving a minimum
		// distance of about 6.98.
		_minCamDist = component.getMaxExtentsLocal().magnitude * 1.1f;
		component.setVehicleLightState(VehicleLightState.Low);
		component.setIgnitionState(IgnitionState.Started);
		BusCustomization busCustomization = _busGO.GetComponent<BusCustomization>();
		if (busCustomization == null)
		{
			Debug.LogWarning("Bus had no customization component!", _busGO);
		}
		else
		{
			if (data != null)
			{
				busCustomization.apply(data);
			}
			// Both colliders are built only when the customization component exists; otherwise
			// both out parameters stay null.
			MeshFilter meshFilter = (!(component.mainExteriorMesh != null)) ? null : component.mainExteriorMesh.GetComponent<MeshFilter>();
			if ((bool)meshFilter)
			{
				createCustomizationCollider(meshFilter, out mainMeshCollider);
			}
			else
			{
				Debug.LogWarning("Bus had no MainMeshFilter, placing decals will not be possible!", component);
			}
			MeshFilter bendyMeshFilter = (!(component.bendyExteriorMesh != null)) ? null : component.bendyExteriorMesh.GetComponent<MeshFilter>();
			if ((bool)bendyMeshFilter)
			{
				createCustomizationCollider(bendyMeshFilter, out bendyMeshCollider);
			}
		}
		updateCamera();
		return _busGO;
	}

	private void createCustomizationCollider(MeshFilter meshFilter, out MeshCollider coll)
	{
		// An existing child is reused, so a second call on the same mesh does not add another
		// collider object.
		Transform existing = meshFilter.transform.Find("CustomizationCollider");
		GameObject gameObject = (existing != null) ? existing.gameObject : new GameObject("CustomizationCollider");
		gameObject.transform.SetParent(meshFilter.transform, false);
		coll = gameObject.GetComponent<MeshCollider>();
		if (coll == null)
		{
			coll = gameObject.AddComponent<MeshCollider>();
		}
		coll.sharedMesh = meshFilter.sharedMesh;
		// Non-convex keeps the exact mesh surface for picking. Unity allows this here because the
		// bus body was made kinematic.
		coll.convex = false;
	}

	public void despawnBus()
	{
		if ((bool)_busGO)
		{
			ObjectPoolController.Destroy(_busGO);
			_busGO = null;
		}
	}

	private void updateCamera()
	{
		Vector3 position = busSpawnPoint.position;
		// Example: with zoom 0.5, a minimum of 7 and a maximum of 25, the distance is 16.
		float camDistance = Mathf.Lerp(_minCamDist, maxCamDistance, _zoom);
		// These are spherical coordinates with y up. A theta near pi/2 puts the camera near the
		// height of the spawn point.
		position.x += camDistance * Mathf.Sin(_theta) * Mathf.Cos(_phi);
		position.y += camDistance * Mathf.Cos(_theta);
		position.z += camDistance * Mathf.Sin(_theta) * Mathf.Sin(_phi);
		_cam.transform.position = position;
		_cam.transform.LookAt(busSpawnPoint);
	}
}
