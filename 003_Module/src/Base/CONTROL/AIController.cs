/*
 * Drives the IVirtualRobot component on the same GameObject in one of two ways. In Control mode,
 * Update reads keyboard and mouse every frame and sends movement, infrared and fire commands. In
 * AI mode, Start launches three endless coroutines that share mTarget. SearchTarget picks or drops
 * the target every half second, TraceTarget turns the robot toward it, and AttackTarget fires when
 * it is roughly straight ahead. Type is checked in Start for AI, so switching to AI later starts
 * no coroutines, and None makes the component do nothing.
 */
using System.Collections;
using UnityEngine;

namespace Base.CONTROL
{
    public class AIController : MonoBehaviour
    {
        public enum ControlType
        {
            None,
            Control,   // 可操作
            AI
        }

        /// <summary>
        /// Read once in Start to decide whether the AI coroutines run, and again in every Update to
        /// decide whether player input is applied.
        /// </summary>
        public ControlType Type;
        private IVirtualRobot mRobot;
        private Transform mTarget;
        /// <summary>
        /// Serves both as the radius for picking a new target and as the distance beyond which the
        /// current target is dropped.
        /// </summary>
        private float mRange = 3;
        // Use this for initialization
        void Start()
        {
            // Fetched in Start, so Update and the coroutines rely on an IVirtualRobot being
            // present on this GameObject.
            mRobot = GetComponent<IVirtualRobot>();
            if (Type == ControlType.AI)
            {
                StartCoroutine(SearchTarget());
                StartCoroutine(TraceTarget());
                StartCoroutine(AttackTarget());
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (Type == ControlType.Control)
            {
                // Escape only makes the cursor visible, and the lock state stays as it was; a held
                // left button hides and locks it again.
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Cursor.visible = true;
                }
                else  if (Input.GetMouseButton(0))
                {
                    Cursor.visible = false;
                    Cursor.lockState = CursorLockMode.Locked;
                }

                float x = 0;
                float z = 0;
                float yawSpeed = 0;
                float pitchSpeed = 0;
                if (Input.GetKey(KeyCode.W))
                {
                    x = 30f;
                }
                // Later checks overwrite earlier ones, so holding W and S together gives x = -30,
                // and holding A and D together gives z = -20.
                if (Input.GetKey(KeyCode.S))
                {
                    x = -30f;
                }
                if (Input.GetKey(KeyCode.A))
                {
                    z = 20f;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    z = -20f;
                }

                if(Input.GetKeyDown(KeyCode.Alpha1))
                {
                    mRobot.SendInfraredRay(4, 1);
                }

                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    mRobot.SendInfraredRay(1, 6);
                }

                // Fire is sent every frame, with 1 while the left button is held and 0 otherwise,
                // so firing stops as soon as the button is released.
                if (Input.GetMouseButton(0))
                {
                    mRobot.Fire(1);
                }
                else
                {
                    mRobot.Fire(0);
                }

                // Mouse axes are negated and scaled, so a Mouse Y of 0.5 gives a pitch speed of -5
                // and a Mouse X of 0.5 gives a yaw speed of -2.5.
                pitchSpeed = -Input.GetAxis("Mouse Y") * 10f;
                yawSpeed = -Input.GetAxis("Mouse X") * 5f;
                // Called every frame even with no input, so all-zero values actively stop the
                // robot.
                mRobot.Move(x, z, pitchSpeed, yawSpeed, UnderpanMode.UnderpanModeYawFollow);
            }
        }

        private IEnumerator SearchTarget()
        {
            while (true)
            {
                if (mTarget != null)
                {
                    // A target that moves more than mRange away is released here, so the block
                    // below can choose a new one in the same pass.
                    if (Vector3.Distance(transform.position, mTarget.position) > mRange)
                    {
                        mTarget = null;
                    }
                }

                if (mTarget == null)
                {
                    // Only robots closer than mRange qualify, so this start value never limits the
                    // choice. With robots at 2.5 and 1.2, the one at 1.2 wins.
                    float min = 10000;
                    GameObject[] robots = GameObject.FindGameObjectsWithTag("VirtualRobot");
                    for (int i = 0; i < robots.Length; i++)
                    {
                        // Skips this robot so it never targets itself.
                        if (gameObject != robots[i])
                        {
                            float dis = Vector3.Distance(transform.position, robots[i].transform.position);
                            if (dis < mRange && dis < min)
                            {
                                min = dis;
                                mTarget = robots[i].transform;
                            }
                        }
                    }
                }
                // Because of this wait, a target change can lag by up to half a second, while
                // tracing and firing still run every frame.
                yield return new WaitForSeconds(0.5f);
            }
        }

        private IEnumerator TraceTarget()
        {
            while (true)
            {
                if (mTarget == null)
                {
                    // With no target, zero speeds are sent each frame, which holds the robot
                    // still.
                    mRobot.Move(0f, 0f, 0, 0f, UnderpanMode.UnderpanModeYawFollow);
                }
                else
                {
                    float yawMoveSpeed = TOOL.MathHelpers.AngleSigned(transform.forward, (mTarget.position - transform.position).normalized, Vector3.up);
                    // The signed angle is scaled by -0.1 to give a yaw speed, so an angle of 30
                    // gives -3 and the turn slows as the robot lines up.
                    mRobot.Move(0f, 0f, 0, -yawMoveSpeed * .1f, UnderpanMode.UnderpanModeYawFollow);
                }
                yield return true;
            }
        }

        private IEnumerator AttackTarget()
        {
            while (true)
            {
                if (mTarget != null)
                {
                    float dire = TOOL.MathHelpers.AngleSigned(transform.forward, (mTarget.position - transform.position).normalized, Vector3.up);
                    // Fires only while the angle is strictly between -5 and 5. For example, 4
                    // gives Fire(1), and 5 gives Fire(0).
                    mRobot.Fire((dire < 5 && dire > -5) ? 1 : 0);
                }
                else
                {
                    mRobot.Fire(0);
                }

                yield return true;
            }
        }

    }
}
