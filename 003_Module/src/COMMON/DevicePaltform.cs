/*
 * Applies a quality level by switching the graphics tier and the post-processing profile of the
 * first PostProcessingBehaviour found.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Rendering;

namespace COMMON
{
	//画质设置
	public static class DevicePaltform
	{
		public static void SetAPPQuality(int level)
		{
			// Levels are zero-based: 0 selects Tier1 and PostProcessing_Profile_1; a level outside
			// 0–2 leaves the tier unchanged but still loads a profile by its number.
			level++;
			switch (level)
			{
				case 1:
					Graphics.activeTier = GraphicsTier.Tier1;
					break;
				case 2:
					Graphics.activeTier = GraphicsTier.Tier2;
					break;
				case 3:
					Graphics.activeTier = GraphicsTier.Tier3;
					break;
			}

			var postProcessing = Object.FindObjectOfType<PostProcessingBehaviour>();
			if (postProcessing != null)
			{
				postProcessing.profile = Resources.Load<PostProcessingProfile>("Envrionment/PostProcessing_Profile_" + level);
			}
		}
	}
}
