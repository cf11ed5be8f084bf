using UnityEngine;
using System.Collections.Generic;

///Adds randomization to colors in shaders that support the names "_ColorR"
public class VehColorRandomizer : GARRETRAMonoBehaviour
{
    private struct ColorMatNameKey
    {
        public string matName;
        public Color matColor;
    }

    /// <summary>
    /// Shared by all instances. Vehicles that draw the same colour for the same material reuse one
    /// material copy instead of each making their own. Entries are never removed here.
    /// </summary>
    private static Dictionary<ColorMatNameKey, Material> _matCache = new Dictionary<ColorMatNameKey, Material>();

    public Renderer carMesh;
    public Shader supportedShader;

    protected override void onStart()
    {
        if(carMesh != null)
        {
            Material[] sharedMats = carMesh.sharedMaterials;
            for (int i = 0; i < sharedMats.Length; i++)
            {
                if(sharedMats[i] == null)
                {
                    continue;
                }
                // supportedShader must be assigned. Shaders are matched by name, not by reference.
                if (supportedShader.name != sharedMats[i].shader.name)
                {
                    continue;
                }
                //we're only interested in randomizing materials of a certain type
                Color randomColor = Config.data.carColors[Random.Range(0, Config.data.carColors.Count)];

                //read from cache if this material type with the chosen color has been created already
                Material mat;
                ColorMatNameKey key = new ColorMatNameKey { matName = sharedMats[i].name, matColor = randomColor };
                if (_matCache.TryGetValue(key, out mat))
                {
                    sharedMats[i] = mat;
                    continue;
                }
                mat = Instantiate(sharedMats[i]);
                mat.SetColor("_ColorR", randomColor);
                _matCache[key] = mat;
                sharedMats[i] = mat;
            }
            // The sharedMaterials getter returns a copy of the array, so the edited array has to
            // be assigned back.
            carMesh.sharedMaterials = sharedMats;
        }
    }
}
