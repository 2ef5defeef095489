/*
 * Offers four static vibration levels, each of which passes a fixed system sound ID to
 * CreateVibrate. The level numbers do not follow the ID numbers: level 1 uses VibrateShort2 and
 * level 3 uses VibrateShort1. CreateVibrate logs the call and reads the controller mode and the
 * vibration option from SettingManager.
 */
using UnityEngine;
using BRIREREL;

namespace COMMON
{
	//震动提示

	public class HandheldVibrate : MonoBehaviour
	{
		//一级
		public static void CreateVibrateLevel1()
		{
			CreateVibrate(BRIRERELSystemSoundID.VibrateShort2);
		}

		//二级
		public static void CreateVibrateLevel2()
		{
			CreateVibrate(BRIRERELSystemSoundID.VibrateShort3);
		}

		//三级
		public static void CreateVibrateLevel3()
		{
			CreateVibrate(BRIRERELSystemSoundID.VibrateShort1);
		}

		//四级
		public static void CreateVibrateLevel4()
		{
			CreateVibrate(BRIRERELSystemSoundID.VibrateShort4);
		}

		static void CreateVibrate(BRIRERELSystemSoundID soundID)
		{
			Debug.Log("[UC] CreateVibrate");
			var controller = SettingManager.GetValue<int>(new string[] { "Control", "Controller" });	//触摸手柄模式（implementation变成None后，模式不变）
			var vibrateEnable = SettingManager.GetValue<bool>(new string[] { "Control", "HandheldVibrate" });	//震动选项
		}
	}
}
