/*
 * Empty base class that VirtualBulletRay derives from.
 */
using UnityEngine;
namespace Base.CONTROL
{
	public class VirtualBulletBase : MonoBehaviour
	{
	}
}
