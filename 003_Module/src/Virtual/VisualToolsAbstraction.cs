/*
 * Handles path-drawing commands from the web page for the simulated robot. startDraw, stopDraw and
 * setDrawColor call the PathDrawer singleton with the virtual robot's transform, and Stop ends
 * drawing. Both entry points do nothing unless the controller's type is exactly UnRealController,
 * because the GetType comparison does not accept subclasses.
 */
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;

namespace Virtual
{
	public class VisualToolsAbstraction : VirtualMessageAbstraction
	{
		public override void Stop(params object[] args)
		{
			if (mControl.GetType() != typeof(UnRealController))
				return;

			var unReal = (UnRealController)mControl;
			VirtualRobot virtualRob = unReal.GetVirtualRobot();
			U3DSingleton<PathDrawer>.Instance.StopDrawPath(virtualRob.transform);
		}

		public override void OnReceivedMessage(VirtualWebMessage msg)
		{
			if (mControl.GetType() != typeof(UnRealController))
				return;

			var unReal = (UnRealController)mControl;
			VirtualRobot virtualRob = unReal.GetVirtualRobot();

			string path = msg.Path;
			switch (path)
			{
				case "startDraw":
					{
						U3DSingleton<PathDrawer>.Instance.StartDrawPath(virtualRob.transform);
						break;
					}

				case "stopDraw":
					{
						U3DSingleton<PathDrawer>.Instance.StopDrawPath(virtualRob.transform);
						break;
					}

				case "setDrawColor":
					{
						string rgb = msg.Args["color"];

						float rof = 0;
						float gof = 0;
						float bof = 0;
						// Uses the same "#RRGGBB" parsing as the chassis LEDs; a colour without
						// "#" draws in black.
						if (rgb.StartsWith("#"))
						{
							rof = System.Convert.ToByte("0x" + rgb.Substring(1, 2), 16) / 255.0f;
							gof = System.Convert.ToByte("0x" + rgb.Substring(3, 2), 16) / 255.0f;
							bof = System.Convert.ToByte("0x" + rgb.Substring(5, 2), 16) / 255.0f;
						}

						U3DSingleton<PathDrawer>.Instance.SetColorRGB(virtualRob.transform, rof, gof, bof);
						break;
					}

				default:
					break;
			}
		}
	}
}
