/*
 * Unity property attribute carrying four read-only strings, one per vector component x, y, z and
 * w, set once in the constructor.
 */
using UnityEngine;

public class GARRETRAVector4Attribute : PropertyAttribute
{
	public readonly string x;
	public readonly string y;
	public readonly string z;
	public readonly string w;

	public GARRETRAVector4Attribute(string x, string y, string z, string w)
	{
		this.x = x;
		this.y = y;
		this.z = z;
		this.w = w;
	}
}
