/*
 * Cycles the virtual camera through modes 0, 1, 2 and 3, then back to 0, on each switch request.
 */
using UnityEngine;
namespace Base.CONTROL
{
	public class UISimulator : MonoBehaviour
	{
		private int camMode = 0;

		public void OnSwitchCamera()
		{
			camMode = ((camMode > 2) ? 0 : (camMode + 1));
			TOOL.U3DSingleton<VirtualCamera>.Instance.Mode = (CameraMode)camMode;
		}
	}
}
