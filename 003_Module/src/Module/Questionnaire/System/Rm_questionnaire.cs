/*
 * Answer record sent inside each questionnaire post. The constructor fills in app, questionnaire
 * version, country, device brand and OS details; callers set the open, close, submission and
 * answer fields afterwards.
 */
using System.Globalization;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using Newtonsoft.Json;
using UnityEngine;

namespace Module.Questionnaire.System
{
	public class Rm_questionnaire
	{
		[JsonProperty]
		public int open { get; set; }

		[JsonProperty]
		public int close { get; set; }

		[JsonProperty]
		public int submission { get; set; }

		[JsonProperty]
		public int answer_age { get; set; }

		[JsonProperty]
		public int user_define { get; set; }

		[JsonProperty]
		public int user_age { get; set; }

		[JsonProperty]
		public string app_version { get; set; }

		[JsonProperty]
		public string ques_version { get; set; }

		[JsonProperty]
		public string country { get; set; }

		[JsonProperty]
		public string country_code { get; set; }

		[JsonProperty]
		public string mbrand { get; set; }

		[JsonProperty]
		public string ostype { get; set; }

		[JsonProperty]
		public string answer_equal_user_age { get; set; }

		[JsonProperty]
		public string answer_not_equal_user_age { get; set; }

		public Rm_questionnaire()
		{
			app_version = Application.version;
			ques_version = Rm_Questionnaire_Const.ques_version;
			string text = BRIRERELCountryCodeManager.defaultManager().CountryCode;
			string text2 = "Unknown";
			try
			{
				// RegionInfo throws for an empty or unrecognised code, and that falls back to
				// "Unknown". country_code still keeps the raw code either way.
				text2 = new RegionInfo(text).DisplayName;
			}
			catch (global::System.Exception)
			{
				text2 = "Unknown";
			}
			country = text2;
			country_code = text;
			mbrand = BRIRERELControllerManager.Instance().GetNativeController().GetBrand();
			// Platforms are checked in this order, and anything that is not iOS, Android or macOS
			// is reported as Windows.
			if (BRIRERELPlatform.IOS)
			{
				ostype = "iOS";
			}
			else if (BRIRERELPlatform.Android)
			{
				ostype = "Android";
			}
			else if (BRIRERELPlatform.MacOS)
			{
				ostype = "MacOS";
			}
			else
			{
				ostype = "Windows";
			}
		}
	}
}
