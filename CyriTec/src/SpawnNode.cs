/*
 * A street node that also stores the forward factor used in the near-player street search.
 */
using UnityEngine;

public class SpawnNode : StreetNode
{
	public float fwdToPlayer;
}
