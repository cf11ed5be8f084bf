using UnityEngine;

public class BUSMecanimController : GARRETRAMonoBehaviour
{
    protected Animator _anim;

    protected override void onAwake()
    {
        // The Animator needs a float parameter named "LoopAnimationOffset".
        _anim = GetComponentInChildren<Animator>();

        //  Offset usual start values to prevent characters from doing the same idle animation (when 0,0 is the offset).
        float c = Random.Range(0.0f, 0.2f);
        _anim.SetFloat("LoopAnimationOffset", c);
    }
}
