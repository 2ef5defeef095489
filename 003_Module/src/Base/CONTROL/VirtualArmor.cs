/*
 * Reports hits on an armor plate to the robot it belongs to, with the plate ID, impact speed and,
 * when found, the shooter's role ID.
 */
using UnityEngine;
namespace Base.CONTROL
{
	public class VirtualArmor : MonoBehaviour
	{
		public int ID;

		private IVirtualRobot mRobot;

		/// <summary>
		/// Looks for the robot component on this object, then on each ancestor up to the root;
		/// without one, hits are ignored.
		/// </summary>
		private void Start()
		{
			mRobot = GetComponent<IVirtualRobot>();
			Transform t = base.transform;
			while (mRobot == null)
			{
				if (t.parent == null)
				{
					break;
				}
				t = t.parent;
				mRobot = t.GetComponent<IVirtualRobot>();
				if (mRobot != null)
				{
					break;
				}
			}
			if (mRobot == null)
			{
				Debug.Log("Armor is not Equipment in Robot!");
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (!(mRobot == null))
			{
				// Casts a ray from the first contact point against the incoming velocity and takes
				// the root of whatever it hits. The owner stays -1 unless that root is a robot.
				// Speed is truncated, so 12.7 reports 12.
				Vector3 pos = collision.contacts[0].point;
				Vector3 dir = -collision.relativeVelocity.normalized;
				int ownerID = -1;
				if (Physics.Raycast(pos, dir * 10f, out var hitInfo))
				{
					Transform node = hitInfo.transform;
					while (node.parent != null)
					{
						node = node.parent;
					}
					IVirtualRobot robot = node.GetComponent<IVirtualRobot>();
					if (robot != null)
					{
						Debug.Log("Be Hited By Robot : " + robot.RoleID);
						ownerID = robot.RoleID;
					}
				}
				mRobot.ArmorBeHited(ID, (int)collision.relativeVelocity.magnitude, ownerID);
			}
		}
	}
}
