/*
 * Drives one wheel of a chassis each frame. Update pushes the Torque, Angle and brake state set by
 * other code into the child "Wheel" WheelCollider, spins the child "Model" by Offset and moves it
 * to the wheel's world position. Brake state latches on: every Update ends by setting it true, so
 * the wheel brakes again unless IsBreak is cleared before the next frame. Awake expects both
 * children and a Rigidbody on the grandparent transform.
 */
using UnityEngine;

namespace Base.CONTROL
{
    public class MecanumWheel : MonoBehaviour
    {
        [SerializeField] private bool isInit;
        private float mTorque;
        private float mAngle;
        private float mOffset;
        private bool isBrake;

        private WheelCollider mWheel;
        private Transform mModel;
        private Rigidbody mUnderpen;

        public bool IsBreak
        {
            get { return isBrake; }
            set { isBrake = value; }
        }

        public float Torque
        {
            get { return mTorque; }
            set { mTorque = value; }
        }

        public float Angle
        {
            get { return mAngle; }
            set { mAngle = value; }
        }

        public float Offset
        {
            get { return mOffset; }
            set { mOffset = value; }
        }

        void Awake()
        {
            mWheel = transform.Find("Wheel").GetComponent<WheelCollider>();
            mModel = transform.Find("Model");
            // The grandparent's Rigidbody is the chassis body, whose velocity drives the spin
            // shown while braking.
            mUnderpen = transform.parent.parent.GetComponent<Rigidbody>();
        }

        void Update()
        {
            if (isBrake)
            {
                // While braking, Offset is replaced by the chassis speed, signed by whether it
                // moves along its forward axis. For example, speed 2 moving backward gives -2.
                mOffset = mUnderpen.velocity.magnitude * (Vector3.Dot(mUnderpen.velocity, mUnderpen.transform.forward) > 0 ? 1 : -1);
            }

            mWheel.motorTorque = mTorque;
            mWheel.brakeTorque = isBrake ? 500 : 0;
            mWheel.steerAngle = mAngle;
            Quaternion quat;
            Vector3 position;
            mWheel.GetWorldPose(out position, out quat);
            // The visual spin depends only on Offset and frame time, not on the collider's own
            // rotation.
            mModel.RotateAround(mModel.right, mOffset * Time.deltaTime * 10);
            mModel.position = position;

            // Reset every frame so that a wheel nobody drives this frame brakes.
            isBrake = true;
        }
    }
}
