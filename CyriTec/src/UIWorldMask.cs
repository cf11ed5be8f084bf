/*
 * Feeds a mask texture and its placement (this object's world position as the pivot, plus scale,
 * rotation and offset) into the Image's material on every render, in edit mode as well. In play
 * mode, start first replaces the material with a copy, so later changes do not affect the shared
 * material.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIWorldMask : GARRETRAMonoBehaviour
{
    public Texture2D worldMask;
    [Range(0, Mathf.PI * 2)]
    public float rotation = 0;
    public float scale = 1;
    public Vector2 offset = Vector.Zero2;

    private Image _img;
    private Image _image { get { if (_img == null) { _img = GetComponent<Image>(); } return _img; } }

    protected override void onStart()
    {
        base.onStart();
        if (Application.isPlaying)
        {
            _image.material = new Material(_image.material);
        }
    }

    void OnRenderObject()
    {
        updateMask();
    }

    public void updateMask()
    {
        // Without a material, one is created from the "UI/Default Masked" shader. The property
        // names set below must exist in whatever shader the material uses.
        if (_image.material == null)
        {
            _image.material = new Material(Shader.Find("UI/Default Masked"));
        }
        _image.material.SetTexture("_Mask", worldMask);
        _image.material.SetVector("_WorldSpacePivot", transform.position);
        _image.material.SetFloat("_MaskScale", scale);
        _image.material.SetFloat("_MaskRotation", rotation);
        _image.material.SetVector("_MaskOffset", offset);
    }
}
