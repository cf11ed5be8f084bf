/*
 * Drives the blend shapes of all child skinned meshes from the number keys. The first Update
 * gathers every blend shape into one list. Each frame, the shape at index i follows the key at
 * index i in the key list: holding the key targets weight 100, and releasing it targets 0.
 * Whenever the target changes, any running LeanTween on that shape is cancelled. A new tween then
 * moves the weight from its current value to the target over transitionDuration.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GARRETRA
{
    public class KeyboardBlendShapeMixer : GARRETRAMonoBehaviour
    {
        /// <summary>
        /// One blend shape on one renderer, plus the target it was last sent to and the id of the
        /// tween moving it.
        /// </summary>
        private class Info
        {
            public int shapeIndex = -1;
            public SkinnedMeshRenderer renderer;
            public float targetWeight = 0f;
            /// <summary>
            /// Zero means no tween has been started yet, so Update skips the cancel check.
            /// </summary>
            public int tweenID = 0;

            public float getWeight()
            {
                return renderer.GetBlendShapeWeight(shapeIndex);
            }
            public void setWeight(float f)
            {
                renderer.SetBlendShapeWeight(shapeIndex, f);
            }
        }

        /// <summary>
        /// Stays null until init runs; entry order (renderer order, then shape index) decides which
        /// key drives which shape.
        /// </summary>
        List<Info> _blendShapes;
#pragma warning disable 414
        [SerializeField] protected float transitionDuration = 1f;
#pragma warning restore 414

        /// <summary>
        /// Position in this list pairs with the same index in _blendShapes, so only the first 20
        /// shapes can ever be driven.
        /// </summary>
        List<KeyCode> _triggerKeys = new List<KeyCode>() { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0, KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4, KeyCode.Keypad5, KeyCode.Keypad6, KeyCode.Keypad7, KeyCode.Keypad8, KeyCode.Keypad9, KeyCode.Keypad0 };

        protected void init()
        {
            // Runs once; renderers added later are never collected.
            if (_blendShapes != null)
                return;

            _blendShapes = new List<Info>(16);
            foreach (SkinnedMeshRenderer SMR in base.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                // Renderers without a mesh contribute no shapes and take no key slot.
                if (SMR.sharedMesh == null)
                    continue;

                if (SMR.sharedMesh.blendShapeCount > 0)
                {
                    for (int i = 0; i < SMR.sharedMesh.blendShapeCount; i++)
                    {
                        _blendShapes.Add(new Info() { renderer = SMR, shapeIndex = i });
                    }
                }
            }
        }

        protected void Update()
        {
            if (_blendShapes == null)
                init();

            if (_blendShapes == null || _blendShapes.Count <= 0)
                return;

            for (int i = 0; i < _blendShapes.Count; i++)
            {
                // With 25 shapes, shapes 20 to 24 have no key and stay untouched.
                if (_triggerKeys.Count <= i)
                    continue;

                float updatedWeightTarget = Input.GetKey(_triggerKeys[i]) ? 100 : 0;
                // A tween starts only when the target flips, e.g. pressing the key moves it from 0
                // to 100; holding the key does not restart it each frame.
                if (HelperFunctions.abs(updatedWeightTarget - _blendShapes[i].targetWeight) > 0.001f)
                {
                    Info shape = _blendShapes[i];
                    shape.targetWeight = updatedWeightTarget;
                    // Cancelling stops two tweens from writing the same weight at once.
                    if (shape.tweenID != 0 && LeanTween.isTweening(shape.tweenID))
                        LeanTween.cancel(shape.tweenID);

                    // The tween starts from the live weight, so releasing the key mid-transition
                    // reverses from the current value; the lambda writes each step to the
                    // renderer.
                    var ltd = LeanTween.value(LeanTween.tweenEmpty, (x) => { shape.setWeight(x); }, _blendShapes[i].getWeight(), _blendShapes[i].targetWeight, transitionDuration);
                    shape.tweenID = ltd.uniqueId;
                }
            }
        }
    }
}
