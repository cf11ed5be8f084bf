/*
 * ScriptableObject that only holds serialized settings and has no methods. Its Vector2 fields are
 * min/max ranges: rotation defaults to 0–360, uniform scale to 0.8–1.2, and each axis scale to
 * 1–1. slots starts as ten empty GameObject entries, and the axis aligned with the normal defaults
 * to LocalY.
 */
using UnityEngine;

public class QuickClutterData : ScriptableObject{
	public enum NormalAxis{
		Normal,
		WorldX,
		WorldY,
		WorldZ
	}
	public enum Axis{
		LocalX,
		LocalY,
		LocalZ,
		LocalNegX,
		LocalNegY,
		LocalNegZ
	}
	
	public Transform parentTransform;
	public string parentTransformName = string.Empty;
	public float normalOffset;
	
	public bool randomizeRotationN;
	public Vector2 minMaxRotN = new Vector2(0, 360);

	public bool uniformScale;
	public Vector2 minMaxUniformScale = new Vector2(0.8f, 1.2f);
	public bool randomizeScaleX, randomizeScaleY, randomizeScaleZ;
	public Vector2 minMaxScaleX = Vector2.one;
	public Vector2 minMaxScaleY = Vector2.one;
	public Vector2 minMaxScaleZ = Vector2.one;
	public QuickClutterData.NormalAxis normalDirection;
	public GameObject[] slots = new GameObject[10];

	public Axis axisToAlignWithNormal = Axis.LocalY;
}
