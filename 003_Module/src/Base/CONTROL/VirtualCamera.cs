/*
 * Positions one scene camera relative to a virtual robot found by name. Once a robot is found, the
 * Mode setter attaches the camera: first- and third-person views go under the robot's Gimbal/Node
 * child at fixed local poses. The fixed view goes under the robot's parent, and Update turns it
 * toward the robot each frame. Until a target exists, setting Mode only stores it, and the search
 * reapplies it.
 */
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
namespace Base.CONTROL
{
	public class VirtualCamera : U3DSingleton<VirtualCamera>
	{
		[SerializeField]
		private CameraMode mMode;

		[SerializeField]
		private string mSearchName;

		private Transform mTarget;

		public Vector3 mOffset;

		/// <summary>
		/// The Fix case sets only position and leaves the rotation to LookAt in Update.
		/// </summary>
		public CameraMode Mode
		{
			get
			{
				return mMode;
			}
			set
			{
				mMode = value;
				if (!(mTarget == null))
				{
					switch (mMode)
					{
					case CameraMode.FPV:
						base.transform.parent = mTarget.Find("Gimbal/Node");
						base.transform.localRotation = Quaternion.Euler(4.5f, 0f, 0f);
						base.transform.localPosition = new Vector3(0f, 0.8f, 0.4f);
						break;
					case CameraMode.TPV:
						base.transform.parent = mTarget.Find("Gimbal/Node");
						base.transform.localRotation = Quaternion.Euler(23f, 0f, 0f);
						base.transform.localPosition = new Vector3(0.83f, 3.6f, -2.9f);
						break;
					case CameraMode.Fix:
						base.transform.parent = mTarget.parent;
						base.transform.localPosition = new Vector3(0f, 1.5f, 0f);
						break;
					}
				}
			}
		}

		public bool IsRenderToTexture
		{
			get
			{
				// Returns true when a target texture is set.
				return GetComponent<Camera>().targetTexture != null;
			}
			// Needs a target texture assigned on the Camera: true creates its resource and false
			// releases it.
			set
			{
				if (value)
				{
					GetComponent<Camera>().targetTexture.Create();
				}
				else
				{
					GetComponent<Camera>().targetTexture.Release();
				}
			}
		}

		public string SearchName
		{
			get
			{
				return mSearchName;
			}
			set
			{
				mSearchName = value;
				// Clears the current target and searches again with the new name.
				mTarget = null;
				StartCoroutine(SearchTargetWithName());
			}
		}

		private void Start()
		{
			Mode = mMode;
			base.tag = "VirtualCamera";
			StartCoroutine(SearchTargetWithName());
		}

		private void Update()
		{
			switch (mMode)
			{
			case CameraMode.Fix:
				base.transform.LookAt(mTarget, Vector3.up);
				break;
			}
		}

		/// <summary>
		/// An empty or null search name accepts the first tagged object. The 0.5 s wait also
		/// follows a match, so the mode is applied about half a second after the robot is found.
		/// </summary>
		private IEnumerator SearchTargetWithName()
		{
			while (mTarget == null)
			{
				GameObject[] gos = GameObject.FindGameObjectsWithTag("VirtualRobot");
				foreach (GameObject go in gos)
				{
					if (go != null && (go.name == mSearchName || mSearchName == "" || mSearchName == null))
					{
						mTarget = go.transform;
						break;
					}
				}
				yield return new WaitForSeconds(0.5f);
			}
			Mode = mMode;
		}
	}
}
