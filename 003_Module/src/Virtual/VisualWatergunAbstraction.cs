/*
 * Turns water-gun commands from the web page into controller calls. fire sends a shot count, and
 * fireWithFrequency starts a repeating clock that fires one shot on each tick. unfire and Stop
 * destroy that clock.
 */
using Base.CONTROL;
using Base.TOOL;
using UnityEngine;
using BRIREREL;

namespace Virtual
{
	public class VisualWatergunAbstraction : VirtualMessageAbstraction
	{
		string water_gun_frequency_key = "water_gun_frequency_key";

		public override void Stop(params object[] args)
		{
			StopFire();
		}

		public override void OnReceivedMessage(VirtualWebMessage msg)
		{
			string path = msg.Path;
			switch (path)
			{
				case "fire":
					{
						int fireTimes = int.Parse(msg.Args["fireTimes"]);
						OnFire(fireTimes);
						break;
					}

				case "unfire":
					{
						StopFire();
						break;
					}

				case "fireWithFrequency":
					{
						int frequency = int.Parse(msg.Args["frequency"]);
						// A frequency of 4 gives a 0.25-second period. A frequency of 0 gives an
						// infinite float, not an exception.
						float sec = (1.0f / frequency);
						OnFireWithDuration(sec);
						break;
					}

				default:
					break;
			}
		}

		// 射击子弹
		private void OnFire(int fireTimes)
		{
			// Shots are dropped while disconnected, including clock ticks; the loop itself keeps
			// running.
			if (mControl.IsConnect())
				mControl.SendWaterGunFire(fireTimes);
		}

		private void OnFireWithDuration(float duration)
		{
			// The shared key is destroyed first, so a new frequency replaces the running loop
			// instead of adding a second one.
			Singleton<ClockMachine>.It.DestroyClock(water_gun_frequency_key);
			Singleton<ClockMachine>.It.CreateLoopClock(water_gun_frequency_key, duration, SingleFire);
		}

		private void SingleFire()
		{
			OnFire(1);
		}

		private void StopFire()
		{
			Singleton<ClockMachine>.It.DestroyClock(water_gun_frequency_key);
		}
	}
}
