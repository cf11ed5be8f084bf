/*
 * Simulates instance positions on the GPU with two RenderTextures used in turn. Each coroutine
 * step waits until the end of the frame or the next frame, then blits the previous texture into
 * the other one through updateMaterial. The material receives the velocity texture, the timestep,
 * the instancing parameters, the spawn position and any registered parameters. The result is
 * handed to the MIInstancer on the same GameObject, whose position-texture resolution must already
 * be set when onStart runs.
 */
using System;
using System.Collections;
using UnityEngine;



public class MIPositionUpdater : GARRETRAMonoBehaviour
{
    [SerializeField]
    private bool updateAtEndOfFrame = true;
    public Material updateMaterial;



    private MIInstancer _instancer;
    private RenderTexture[] _positionTextures = new RenderTexture[2];
    private int _currPosTex = 0;

    private Texture _velocityTex;

    private Action<Material> _additionalParamsCallback;



    public Texture getVelocityTexture()
    {
        return _velocityTex;
    }
    public void setVelocityTexture(Texture v)
    {
        _velocityTex = v;
    }

    public void setUpdateAtEndOfFrame(bool b)
    {
        updateAtEndOfFrame = b;
    }


    public void registerAdditionShaderParamCallback(Action<Material> c)
    {
        _additionalParamsCallback += c;
    }
    public void unregisterAdditionShaderParamCallback(Action<Material> c)
    {
        _additionalParamsCallback -= c;
    }




    protected override void onStart()
    {
        base.onStart();

        _instancer = GetComponent<MIInstancer>();


        int maxInstanceTexRes = _instancer.getPositionTexResolution();
        for (int i = 0; i < 2; i++)
        {
            // Half-float linear textures with point filtering, so each texel holds one instance's
            // value without blending from its neighbours.
            _positionTextures[i] = new RenderTexture(maxInstanceTexRes, maxInstanceTexRes, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear);
            _positionTextures[i].Create();
            _positionTextures[i].filterMode = FilterMode.Point;
            _positionTextures[i].wrapMode = TextureWrapMode.Repeat;
        }
    }


    protected override void onEnable()
    {
        base.onEnable();
        StartCoroutine(updateCo());
    }

    private IEnumerator updateCo()
    {
        while (true)
        {
            if (updateAtEndOfFrame)
                yield return new WaitForEndOfFrame();
            else
                yield return null;

            // Update Position
            int oldTex = _currPosTex;
            // Alternates between 0 and 1, so the texture read this step is the one written in the
            // previous step.
            _currPosTex = (_currPosTex + 1) % 2;

            // This texture is normally supplied each step by MIVelocityUpdater through
            // setVelocityTexture.
            updateMaterial.SetTexture("_VelocityTex", _velocityTex);
            updateMaterial.SetTexture("_PositionTex", _positionTextures[oldTex]);

            // A zero deltaTime is replaced by a small positive value, so the shader never receives
            // a zero timestep.
            updateMaterial.SetFloat("timestep", Time.deltaTime > 0.0f ? Time.deltaTime : 0.00001f);
            _instancer.setInstancingParam(updateMaterial);
            updateMaterial.SetVector("_SpawnPosition", _instancer.spawnPosition);
            // Registered callbacks run last, so they can overwrite any of the parameters set
            // above.
            if (_additionalParamsCallback != null)
                GARRETRADelegateExecutor.Execute(_additionalParamsCallback, updateMaterial);

            Graphics.Blit(_positionTextures[oldTex], _positionTextures[_currPosTex], updateMaterial);
            // The newly written texture becomes the source of the next step and the one the
            // instancer binds.
            _instancer.setPositionTexture(_positionTextures[_currPosTex]);
        }
    }
}
