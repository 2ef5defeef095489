/*
 * Holds an enable flag for an infrared ray, with no other behavior.
 */
using UnityEngine;
namespace Base.CONTROL
{
	public class VirtualInfraredRay : MonoBehaviour
	{
		private bool mEnable;

		public bool Enable
		{
			get
			{
				return mEnable;
			}
			set
			{
				mEnable = value;
			}
		}
	}
}
