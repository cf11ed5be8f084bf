/*
 * Simulates instance velocities on the GPU the same way MIPositionUpdater simulates positions. Two
 * RenderTextures are used in turn, and each step blits the previous velocities through
 * updateMaterial with the instancer's current position texture bound. The result goes to the
 * MIPositionUpdater on the same GameObject, so both components need an MIInstancer beside them.
 * Subclasses can hook in through postInit, called after the textures are created, and through
 * preUpdate, called just before each blit.
 */
using System;
using System.Collections;
using UnityEngine;


public class MIVelocityUpdater : GARRETRAMonoBehaviour
{
    [SerializeField]
    private bool updateAtEndOfFrame = true;
    public Material updateMaterial;



    protected MIInstancer _instancer;
    protected MIPositionUpdater _posUpdater;
    private RenderTexture[] _velocityTextures = new RenderTexture[2];
    private int _currVelTex = 0;


    private Action<Material> _performUpdateCallback;



    public void registerUpdateCallback(Action<Material> c)
    {
        _performUpdateCallback += c;
    }
    public void unregisterUpdateCallback(Action<Material> c)
    {
        _performUpdateCallback -= c;
    }




    public void setUpdateAtEndOfFrame(bool b)
    {
        updateAtEndOfFrame = b;
    }






    protected override void onStart()
    {
        base.onStart();

        _instancer = GetComponent<MIInstancer>();
        _posUpdater = GetComponent<MIPositionUpdater>();


        int maxInstanceTexRes = _instancer.getPositionTexResolution();
        for (int i = 0; i < 2; i++)
        {
            // The size matches the position textures, so texel i holds the velocity of the same
            // instance as the position texel.
            _velocityTextures[i] = new RenderTexture(maxInstanceTexRes, maxInstanceTexRes, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear);
            _velocityTextures[i].Create();
            _velocityTextures[i].filterMode = FilterMode.Point;
            _velocityTextures[i].wrapMode = TextureWrapMode.Repeat;
        }


        postInit();
    }
    protected virtual void postInit()
    {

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


            // Update Velocity
            int oldTex = _currVelTex;
            _currVelTex = (_currVelTex + 1) % 2;

            updateMaterial.SetTexture("_VelocityTex", _velocityTextures[oldTex]);
            updateMaterial.SetTexture("_PositionTex", _instancer.getPositionTexture());
            // The timestep fallback is 0.0001 here, while the position updater uses 0.00001.
            updateMaterial.SetFloat("timestep", Time.deltaTime > 0.0f ? Time.deltaTime : 0.0001f);

            if (_performUpdateCallback != null)
                GARRETRADelegateExecutor.Execute(_performUpdateCallback, updateMaterial);

            // Runs after the registered callbacks, so a subclass has the final say over the
            // material parameters.
            preUpdate(updateMaterial);

            Graphics.Blit(_velocityTextures[oldTex], _velocityTextures[_currVelTex], updateMaterial);
            // The position updater reads this texture on its next step.
            _posUpdater.setVelocityTexture(_velocityTextures[_currVelTex]);
        }
    }

    protected virtual void preUpdate(Material m)
    {

    }
}
