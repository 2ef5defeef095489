/*
 * Launches a bullet with a forward impulse of 600 and removes it after two seconds. On impact it
 * shows the Bomb child and hides its particle, mesh, collider and trail.
 */
using UnityEngine;
namespace Base.CONTROL
{
	public class VirtualBullet : MonoBehaviour
	{
		private void Start()
		{
			GetComponent<Rigidbody>().AddForce(base.transform.forward * 600f, ForceMode.Impulse);
			Object.Destroy(base.gameObject, 2f);
		}

		private void OnCollisionEnter(Collision collision)
		{
			base.transform.Find("Particle").gameObject.SetActive(value: false);
			base.transform.Find("Bomb").gameObject.SetActive(value: true);
			GetComponent<Renderer>().enabled = false;
			GetComponent<Collider>().enabled = false;
			GetComponent<TrailRenderer>().enabled = false;
		}
	}
}
