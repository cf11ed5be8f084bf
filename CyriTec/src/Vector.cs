using System;
using UnityEngine;

/// <summary>
/// Value-type copies of Unity constants. Half is declared Vector2, so the Vector3 value converts
/// and drops z, holding (0.5, 0.5).
/// </summary>
public static class Vector
{
	#region Commonly used Vectors

	/** Shorthand for writing new Vector2(0, 0) */
	public static readonly Vector2 Zero2 = Vector2.zero;
	
	/** Shorthand for writing new Vector2(1, 1) */
	public static readonly Vector2 One2 = Vector2.one;
	
	/** Shorthand for writing new Vector2(0.5, 0.5) */
	public static readonly Vector2 Half2 = 0.5f * Vector2.one;
	
	/** Shorthand for writing new Vector2(0, 1) */
	public static readonly Vector2 Up2 = Vector2.up;
	
	/** Shorthand for writing new Vector2(1, 0) */
	public static readonly Vector2 Right2 = Vector2.right;
	
	
	
	/** Shorthand for writing new Vector3(0, 0, 0) */
	public static readonly Vector3 Zero = Vector3.zero;
	
	/** Shorthand for writing new Vector3(1, 1, 1) */
	public static readonly Vector3 One = Vector3.one;
	
	/** Shorthand for writing new Vector2(0.5, 0.5) */
	public static readonly Vector2 Half = 0.5f*Vector3.one;
	
	/** Shorthand for writing new Vector3(0, 1, 0) */
	public static readonly Vector3 Up = Vector3.up;

	/** Shorthand for writing new Vector3(0, -1, 0) */
	public static readonly Vector3 Down = Vector3.down;

	/** Shorthand for writing new Vector3(-1, 0, 0) */
	public static readonly Vector3 Left = Vector3.left;

	/** Shorthand for writing new Vector3(1, 0, 0) */
	public static readonly Vector3 Right = Vector3.right;
	
	/** Shorthand for writing new Vector3(0, 0, 1) */
	public static readonly Vector3 Forward = Vector3.forward;
	
	/** Shorthand for writing new Vector3(0, 0, -1) */
	public static readonly Vector3 Back = Vector3.back;
	

	
	/** Alias for Quaternion.identity */
	public static readonly Quaternion IdentityQuat = Quaternion.identity;
	

	#endregion
}
