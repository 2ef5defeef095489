/*
 * On start, casts one ray from the bullet's transform against the Target layer with no distance
 * limit, and calls Hit on a target component it reaches.
 */
using MathEx;
using UnityEngine;
using UnityEngineEx;
using static UnityEngineEx.RaycastHitEx;
namespace Base.CONTROL
{
	public class VirtualBulletRay : VirtualBulletBase
	{
		private void Start()
		{
			Ray r = base.transform.Ray();
			if (Physics.Raycast(r, out var hitInfo, float.PositiveInfinity, LayerMask.GetMask("Target")))
			{
				VirtualTargetBase target = hitInfo.GetComponent<VirtualTargetBase>();
				if (target != null)
				{
					target.Hit();
				}
			}
		}
	}
}
