/*
 * Switches a material between opaque and premultiplied-alpha transparent rendering, and turns
 * texture-dependent shader keywords on or off to match the textures assigned.
 * SetupMaterialWithBlendMode sets blend factors, depth writing, keywords and render queue
 * together. SetMaterialKeywords enables each map keyword only when its texture is set.
 */
using UnityEngine;

public static class MaterialHelper
{
	public enum BlendMode
	{
		Opaque,
		Transparent
	}

	public enum WorkflowMode
	{
		Specular,
		Metallic
	}

	public static void SetupMaterialWithBlendMode(Material material, BlendMode blendMode)
	{
		bool transparent = blendMode == BlendMode.Transparent;
		material.SetFloat("_Mode", (float)blendMode);
		material.SetFloat("_SrcBlend", 1f);						// One
		material.SetFloat("_DstBlend", transparent ? 10f : 0f);	// OneMinusSrcAlpha : Zero
		material.SetFloat("_ZWrite", transparent ? 0f : 1f);
		setKeyword(material, "_ALPHATEST_ON", false);
		setKeyword(material, "_ALPHABLEND_ON", false);
		setKeyword(material, "_ALPHAPREMULTIPLY_ON", transparent);
		// A render queue of -1 makes the material use its shader's own queue.
		material.renderQueue = transparent ? 3000 : -1;
	}

	public static void SetMaterialKeywords(Material material, WorkflowMode workflowMode)
	{
		setKeyword(material, "_NORMALMAP", material.GetTexture("_BumpMap") != null);
		// Only the keyword of the chosen workflow is touched; the other workflow's keyword keeps
		// its current state.
		if (workflowMode == WorkflowMode.Specular)
			setKeyword(material, "_SPECGLOSSMAP", material.GetTexture("_SpecGlossMap") != null);
		else
			setKeyword(material, "_METALLICGLOSSMAP", material.GetTexture("_MetallicGlossMap") != null);
	}

	private static void setKeyword(Material material, string keyword, bool on)
	{
		if (on)
			material.EnableKeyword(keyword);
		else
			material.DisableKeyword(keyword);
	}
}
