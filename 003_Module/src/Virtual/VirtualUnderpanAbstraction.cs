/*
 * Turns chassis commands from the web page into calls on the robot controller mControl, inherited
 * from VirtualMessageAbstraction. OnReceivedMessage dispatches on the message path, parses that
 * command's arguments, and calls a helper. Each helper sends only while mControl reports a
 * connection and otherwise drops the command silently. A position move also subscribes to
 * task-status updates so the page can be told to continue. That listener is removed when the
 * abstraction is destroyed, and Stop halts the chassis.
 */
using UnityEngine;
using BRIREREL;
using Base.CONTROL;
using Base.TOOL;
using UnityEngine.UI;
using Base;

namespace Virtual
{
	public class VirtualUnderpanAbstraction : VirtualMessageAbstraction
	{
		public override void OnDestroyAbstraction()
		{
			base.OnDestroyAbstraction();
			mControl.RemoveListener(BRIRERELKeys.CA_BRIRERELLeftWheelSpeed, OnUpdateTaskStatus, this);
		}

		public override void Stop(params object[] args)
		{
			MoveStop();
		}

		public override void OnReceivedMessage(VirtualWebMessage msg)
		{
			string path = msg.Path;
			switch (path)
			{
				case "move":
					{
						// float.Parse uses the invariant culture, and a missing key or bad number
						// throws out of OnReceivedMessage.
						float speedX = float.Parse(msg.Args["speedX"], System.Globalization.CultureInfo.InvariantCulture);
						float speedY = float.Parse(msg.Args["speedY"], System.Globalization.CultureInfo.InvariantCulture);
						MoveWithSpeed(speedX, speedY, 0);
						break;
					}

				case "movePosition":
					{
						float positionX = float.Parse(msg.Args["positionX"], System.Globalization.CultureInfo.InvariantCulture);
						float positionY = float.Parse(msg.Args["positionY"], System.Globalization.CultureInfo.InvariantCulture);
						MoveWithPostion(positionX, positionY, 0);
						break;
					}

				case "moveStop":
					{
						MoveStop();
						break;
					}

				case "rotate":
					{
						float speedZ = float.Parse(msg.Args["speedZ"], System.Globalization.CultureInfo.InvariantCulture);
						// Rotation reuses the speed command with both linear speeds set to zero.
						MoveWithSpeed(0, 0, speedZ);
						break;
					}

				case "openLED":
					{
						string sDirection = msg.Args["direction"];
						string sColor = msg.Args["color"];
						// int.Parse throws if flashRate is missing or is not an integer, and the
						// exception leaves OnReceivedMessage.
						int flashRate = int.Parse(msg.Args["flashRate"]);
						OpenLED(DeviceIDMaskFromDirection(sDirection), flashRate, sColor);
						break;
					}

				case "closeLED":
					{
						string direction = msg.Args["direction"];
						CloseLED(DeviceIDMaskFromDirection(direction));
						break;
					}

				case "setMode":
					{
						int mode = int.Parse(msg.Args["mode"]);
						SetMode(mode);
						break;
					}

				// An unknown path is ignored without any reply.
				default:
					break;
			}
		}

		private void SetMode(int mode)
		{
			// Only mode 1 selects yaw-follow; any other integer, including 0, selects
			// angular-velocity mode.
			UnderpanMode dMode = UnderpanMode.UnderpanModeAngularVelocity;
			if (mode == 1)
				dMode = UnderpanMode.UnderpanModeYawFollow;
			if (mControl.IsConnect())
				mControl.SendUnderpanMode(dMode);
		}

		private void MoveWithSpeed(float speedX, float speedY, float speedZ)
		{
			if (mControl.IsConnect())
				mControl.SendUnderpanMove(speedX, speedY, speedZ);
		}

		private void MoveWithPostion(float positionX, float positionY, float positionZ)
		{
			if (mControl.IsConnect())
			{
				mControl.SendUnderpanPosition(positionX, positionY, positionZ);
				// After the position is sent, the page is resumed through OnUpdateTaskStatus; the
				// listener is added only while connected.
				mControl.AddListener(BRIRERELKeys.CA_BRIRERELLeftWheelSpeed, OnUpdateTaskStatus, this);
			}
		}

		private void OnUpdateTaskStatus(params object[] args)
		{
			// args[0] must be the task type and args[2] the status; args[1] is not read.
			var type = (BRIRERELTaskType)args[0];
			var status = (BRIRERELTaskStatus)args[2];
			// Any MoveAction status other than Cancelled calls continueNextStep in the page.
			if (status != BRIRERELTaskStatus.Cancelled && type == BRIRERELTaskType.MoveAction)
			{
				webView.EvaluateJS("continueNextStep();");
			}
		}

		private void MoveStop()
		{
			if (mControl.IsConnect())
				mControl.SendUnderpanStop();
		}

		private BRIRERELArmorLED DeviceIDMaskFromDirection(string direction)
		{
			// A null or unrecognised direction falls back to all armor LEDs.
			BRIRERELArmorLED deviceID = BRIRERELArmorLED.armor_led_id_all;
			switch (direction)
			{
				case "armorplate_all":
					deviceID = BRIRERELArmorLED.armor_led_id_all;
					break;
				case "armorplate_1":
					deviceID = BRIRERELArmorLED.armor_led_id_1;
					break;
				case "armorplate_2":
					deviceID = BRIRERELArmorLED.armor_led_id_2;
					break;
				case "armorplate_3":
					deviceID = BRIRERELArmorLED.armor_led_id_3;
					break;
				case "armorplate_4":
					deviceID = BRIRERELArmorLED.armor_led_id_4;
					break;
				case "armorplate_5":
					deviceID = BRIRERELArmorLED.armor_led_id_5;
					break;
				case "armorplate_6":
					deviceID = BRIRERELArmorLED.armor_led_id_6;
					break;
			}
			return deviceID;
		}

		private void OpenLED(BRIRERELArmorLED deviceID, int flashRate, string sColor)
		{
			float rof = 0;
			float gof = 0;
			float bof = 0;
			// Expects "#RRGGBB". For "#FF8000", r is 1, g is 128/255, about 0.502, and b is 0.
			// Text without a leading "#" gives black, and a string shorter than seven characters
			// throws from Substring.
			if (sColor.StartsWith("#"))
			{
				rof = System.Convert.ToByte("0x" + sColor.Substring(1, 2), 16) / 255.0f;
				gof = System.Convert.ToByte("0x" + sColor.Substring(3, 2), 16) / 255.0f;
				bof = System.Convert.ToByte("0x" + sColor.Substring(5, 2), 16) / 255.0f;
			}

			Color color = new Color(rof, gof, bof);

			// Turns the rate into a period in milliseconds, truncated to an integer: a rate of 2
			// gives 500, and a rate of 3 gives 333.
			ushort ausFlashRate = (ushort)((1.0f / flashRate) * 1000);
			if (mControl.IsConnect())
				mControl.SendLEDColor(deviceID, ausFlashRate, color);
		}

		private void CloseLED(BRIRERELArmorLED deviceID)
		{
			if (mControl.IsConnect())
				mControl.SendLEDClose(deviceID);
		}
	}
}
