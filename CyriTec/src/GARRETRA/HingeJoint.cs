/*
 * Extends BallSocketJoint into a hinge. In each physics step, the body's rotation relative to the
 * socket keeps its own Y Euler angle but takes X and Z from the offset captured when the socket
 * was set. An OrientationController then turns the gap into a torque toward that rotation. The
 * socket's up axis, drawn as a gizmo, marks the free axis.
 */
using UnityEngine;

namespace GARRETRA
{
    public class HingeJoint : BallSocketJoint
    {

        // filling the references for the axis through this object
        public virtual void setAnchorAxisTransform(Transform s)
        {
            setSocketTransform(s);
        }

        Quaternion _initialLocalRotation;
        public OrientationController rotationController = new OrientationController(0.5f, 0.1f, 0.02f);

        public override void setSocketTransform(Transform s)
        {
            if (s == null)
                return;

            base.setSocketTransform(s);

            // compute init rotation relative to the socket
            _initialLocalRotation = HelperFunctions.conjugateQuaternion(s.rotation) * _trans.rotation;
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            Transform trans = getSocketTransform();

            if (trans == null)
            {
                return;
            }

            Quaternion localRotation = HelperFunctions.conjugateQuaternion(trans.rotation) * _trans.rotation;

            Vector3 localEuler = localRotation.eulerAngles;
            // Only the Y angle follows the body; overwriting X and Z pins the other two axes to
            // their start values.
            localEuler.x = _initialLocalRotation.eulerAngles.x;
            localEuler.z = _initialLocalRotation.eulerAngles.z;


            Quaternion recomputedRotation = Quaternion.Euler(localEuler);
            recomputedRotation = trans.rotation * recomputedRotation;

            Vector3 diffOrientation = rotationController.apply(_trans.rotation, recomputedRotation, Time.fixedDeltaTime);
                
            // VelocityChange applies the controller output directly as a change of angular
            // velocity, ignoring the body's inertia.
            _rb.AddTorque(diffOrientation, ForceMode.VelocityChange);
        }
        
        void OnDrawGizmosSelected()
        {
            Transform trans = getSocketTransform();

            if (trans == null)
            {
                return;
            }

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(trans.position, trans.position + trans.up);
        }
    }
}
