/*
 * Gives the partial BUSLocaKeys class an empty public parameterless constructor.
 */
using UnityEngine;

public partial class BUSLocaKeys
{
	/// <summary>
	/// Any field initializers still run before this empty body.
	/// </summary>
	public BUSLocaKeys()
	{
		
	}
}
