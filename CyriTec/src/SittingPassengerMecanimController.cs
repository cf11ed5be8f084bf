/*
 * Sets the animator's SittingDown flag whenever the component is enabled.
 */
using UnityEngine;

public class SittingPassengerMecanimController : BUSMecanimController
{
    protected override void onEnable()
    {
		_anim.SetBool("SittingDown", true);
    }
}
