/*
 * Forwards Unity's OnRectTransformDimensionsChange message to registered callbacks and passes this
 * object's RectTransform. With no callbacks registered, the message is ignored.
 */
using UnityEngine;

public class RectTransformDimensionChangeDelegate : GARRETRAMonoBehaviour {

    private System.Action<RectTransform> _callbacks;
    public void registerDelegate(System.Action<RectTransform> c)
    {
        _callbacks += c;
    }

    public void unregisterDelegate(System.Action<RectTransform> c)
    {
        _callbacks -= c;
    }

    void OnRectTransformDimensionsChange()
    {
        if(_callbacks != null)
        {
            _callbacks(this.transform as RectTransform);
        }
    }
}
