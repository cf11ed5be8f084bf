/*
 * Shared colour constants; orange has full red, reduced green and blue, and alpha 1.
 */
using UnityEngine;

public static class GARRETRAColors
{
	public static readonly Color orange = new Color(1, 0.6F, 0.4F);
}
