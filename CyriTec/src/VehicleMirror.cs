/*
 * Renders a vehicle mirror image with a disabled camera into two alternating RenderTextures and
 * shows them on the registered mirror meshes. onStart fixes a reference point on the vehicle's
 * upper front, optionally at its left or right edge. It then places the camera and sizes the
 * textures. addMirrorRenderer must register meshes for them to receive the image. shouldRender
 * decides whether a render is worthwhile. update then renders into the next texture and blends the
 * two textures by the frames since the last render.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VehicleMirror : GARRETRAMonoBehaviour
{
	public enum ReferencePos
	{
		Left,
		Center,
		Right
	}

	[Serializable]
	public class MirrorImageParam
	{
		public MirrorType mirrorPos;

		public Vector2 texScale;

		public Vector2 texOffset;

		public MirrorImageParam()
		{
		}
	}

	private struct MirrorInfo
	{
		public MeshRenderer renderer;

		public MirrorType mirrorPos;
	}

	[SerializeField]
	protected List<MirrorImageParam> perMirrorImageParam = new List<MirrorImageParam>(3);

	public ReferencePos referenceAnchor = ReferencePos.Center;

	public float nearClip = 15f;

	public float leftRightStreetViewWidth = 1.5f;

	public Shader mirrorImageShader;

	public float vehicleHeightFactor = 1f;

	public float vehicleWidthFactor = 1f;

	public float cutInDistance = 1f;

	public float upPos = 1f;

	public float rightPos;

	public float targetPosUp = 0.5f;

	public float targetPosRight;

	public float resolutionFactor = 1f;

	private Camera _cam;

	private Vehicle _veh;

	private float _vehHeight;

	private float _vehWidth;

	private Vector3 _localReferencePoint;

	/// <summary>
	/// Two textures, so each render writes one while the other still holds the previous image.
	/// </summary>
	private RenderTexture[] _targetTex = new RenderTexture[2];

	private int _currRenderTarget;

	private int _framesSinceUpdate;

	private List<OnVisibilityChangeDelegate> _visibility = new List<OnVisibilityChangeDelegate>(4);

	private List<MirrorInfo> _mirrorMesh = new List<MirrorInfo>(4);

	/// <summary>
	/// Ensures the first update renders even when the caller passes false.
	/// </summary>
	private bool _forceMirrorUpdate = true;

	public Camera getMirrorCamera()
	{
		return _cam;
	}

	public void getTextureScaleOffset(MirrorType mirrorPos, out Vector2 texScale, out Vector2 texOffset)
	{
		texScale = Vector2.one;
		texOffset = Vector2.zero;
		// The first matching entry wins; with none, the scale is 1 and the offset is 0.
		MirrorImageParam mirrorImageParam = perMirrorImageParam.Find((MirrorImageParam x) => x.mirrorPos == mirrorPos);
		if (mirrorImageParam != null)
		{
			texScale = mirrorImageParam.texScale;
			texOffset = mirrorImageParam.texOffset;
		}
	}

	public MeshRenderer getMirrorMesh(MirrorType type)
	{
		for (int i = 0; i < _mirrorMesh.Count; i++)
		{
			MirrorInfo mirrorInfo = _mirrorMesh[i];
			if (mirrorInfo.mirrorPos == type)
			{
				return _mirrorMesh[i].renderer;
			}
		}
		return null;
	}

	protected override void onAwake()
	{
		_cam = GetComponent<Camera>();
		// Disabled so it renders only through the explicit Render call in update.
		_cam.enabled = false;
		_forceMirrorUpdate = true;
	}

	protected override void onStart()
	{
		_veh = GetComponentInParent<Vehicle>();
		_vehHeight = _veh.getTotalHeight();
		_vehWidth = _veh.getTotalWidth();
		Vector3 referencePoint = _veh.getPosition() + _veh.getSizeExtentFront() * _veh.transform.forward + _veh.getSizeExtentUpper() * _veh.transform.up;
		if (referenceAnchor == ReferencePos.Left)
		{
			referencePoint -= _veh.getSizeExtentLeft() * _veh.transform.right;
		}
		else if (referenceAnchor == ReferencePos.Right)
		{
			referencePoint += _veh.getSizeExtentRight() * _veh.transform.right;
		}
		_localReferencePoint = _veh.transform.InverseTransformPoint(referencePoint);
		setupMirrorCamera();
		foreach (MirrorInfo item in _mirrorMesh)
		{
			setupMirrorMaterial(item.renderer, item.mirrorPos);
		}
	}

	private void setupMirrorCamera()
	{
		_cam.nearClipPlane = nearClip;
		float scaledHeight = _vehHeight * vehicleHeightFactor;
		// Vertical field of view in degrees, covering the scaled height at the near plane. For
		// example, a height of 3 at nearClip 15 gives atan(0.2) ≈ 11.3°.
		_cam.fieldOfView = Mathf.Atan(scaledHeight / nearClip) * 57.29578f;
		float viewWidth = _vehWidth * vehicleWidthFactor + leftRightStreetViewWidth;
		// For example, a width of 2.5 plus the street margin of 1.5 gives 4, and 4 divided by a
		// height of 3 is an aspect of about 1.33.
		_cam.aspect = viewWidth / scaledHeight;
		Vector3 camPosition = _veh.transform.TransformPoint(_localReferencePoint);
		Vector3 lookTarget = camPosition;
		// Moves the camera nearClip minus cutInDistance ahead of the reference point. Apart from
		// the up and right offsets, the near plane then sits cutInDistance behind that point,
		// which clips away the body in front of it.
		camPosition += _veh.getForwardDirection() * (nearClip - cutInDistance) + _veh.transform.up * upPos + _veh.transform.right * rightPos;
		lookTarget += _veh.transform.up * targetPosUp + _veh.transform.right * targetPosRight;
		_cam.transform.position = camPosition;
		_cam.transform.rotation = Quaternion.LookRotation(lookTarget - camPosition, _veh.transform.up);
		// At a screen height of 1080 and a factor of 1, this gives 540 high and, at an aspect of
		// 1.33, 720 wide.
		int texHeight = Mathf.RoundToInt(0.5f * (float)Screen.height * resolutionFactor);
		int texWidth = Mathf.RoundToInt((float)texHeight * _cam.aspect);
		// Textures are rebuilt only when missing or when the size has changed.
		if (_targetTex == null || _targetTex[0] == null || _targetTex[0].width != texWidth || _targetTex[0].height != texHeight)
		{
			for (int i = 0; i < _targetTex.Length; i++)
			{
				_targetTex[i] = new RenderTexture(texWidth, texHeight, 16);
				_targetTex[i].Create();
			}
		}
	}

	public void addMirrorRenderer(MeshRenderer mesh, MirrorType mirrorPos)
	{
		setupMirrorMaterial(mesh, mirrorPos);
		OnVisibilityChangeDelegate onVisibilityChangeDelegate = mesh.GetComponent<OnVisibilityChangeDelegate>();
		if (onVisibilityChangeDelegate == null)
		{
			onVisibilityChangeDelegate = mesh.gameObject.AddComponent<OnVisibilityChangeDelegate>();
		}
		_mirrorMesh.Add(new MirrorInfo
		{
			renderer = mesh,
			mirrorPos = mirrorPos
		});
		_visibility.Add(onVisibilityChangeDelegate);
	}

	private void setupMirrorMaterial(MeshRenderer mesh, MirrorType mirrorPos)
	{
		// Keeps a material that already uses the mirror shader; otherwise it builds a new one.
		Material mirrorMaterial = ((mesh.material.shader == mirrorImageShader) ? mesh.material : new Material(mirrorImageShader));
		getTextureScaleOffset(mirrorPos, out var texScale, out var texOffset);
		mirrorMaterial.SetTextureScale("_MainTex", texScale);
		mirrorMaterial.SetTextureOffset("_MainTex", texOffset);
		mesh.material = mirrorMaterial;
	}

	public bool shouldRender()
	{
		if (Registry.TrailerOptions.mirrorsAlwaysOn)
		{
			return true;
		}
		bool renderMirror = true;
		if (!CustomSettings.data.alwaysUpdateVehicleMirrors)
		{
			// Without the always-update setting, mirrors render only for the player's own vehicle,
			// in camera mode 0 or in cashier mode.
			renderMirror = _veh.getDriver() == Registry.player && (CustomSettings.data.cameraMode == 0 || Registry.player.inCashierMode());
		}
		if (renderMirror)
		{
			bool anyMirrorVisible = false;
			for (int i = 0; i < _visibility.Count; i++)
			{
				if (_visibility[i] != null)
				{
					// Renders only if at least one registered mirror is seen by the main camera.
					anyMirrorVisible = anyMirrorVisible || _visibility[i].isRenderedBy(GARRETRACamera.main);
				}
			}
			renderMirror = anyMirrorVisible;
		}
		return renderMirror;
	}

	public void update(bool render)
	{
		if (_forceMirrorUpdate)
		{
			render = true;
			_forceMirrorUpdate = false;
		}
		if (render)
		{
			// Alternates between 0 and 1.
			_currRenderTarget = (_currRenderTarget + 1) % _targetTex.Length;
			_cam.targetTexture = _targetTex[_currRenderTarget];
			_cam.Render();
			_framesSinceUpdate = 0;
		}
		else
		{
			// When skipping a render, the camera's target is cleared and the frames since the last
			// render are counted.
			_cam.targetTexture = null;
			_framesSinceUpdate++;
		}
		for (int i = 0; i < _mirrorMesh.Count; i++)
		{
			Material material = _mirrorMesh[i].renderer.material;
			// The main texture is the other, older texture, and the blend texture is the newest.
			// The blend factor is 0 right after a render, 0.5 after one skipped frame and 1 from
			// two on.
			material.mainTexture = _targetTex[(_currRenderTarget + 1) % _targetTex.Length];
			material.SetTexture("_BlendTexture", _targetTex[_currRenderTarget]);
			material.SetFloat("_BlendFactor", Mathf.Clamp01((float)_framesSinceUpdate * 0.5f));
		}
	}

	public void renderWithoutDriver()
	{
		int cullingMask = _cam.cullingMask;
		// Removes the InvisibleToMainCam layer bit from the mask for this render; the original
		// mask is restored at the end.
		_cam.cullingMask = MaskHelper.maskDifference(cullingMask, 1 << LayerMask.NameToLayer("InvisibleToMainCam"));
		if (!Registry.player.isMeshHidden())
		{
			Registry.player.hideMesh(true);
		}
		update(render: true);
		// Shows the player mesh again after the render, even if it was hidden before the call.
		Registry.player.hideMesh(false);
		_cam.cullingMask = cullingMask;
	}
}
