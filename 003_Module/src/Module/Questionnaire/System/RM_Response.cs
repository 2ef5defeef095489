/*
 * Turns a questionnaire server reply into a response that carries only the answered flag.
 */
using System;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Module.Questionnaire.System
{
    public class RM_Response
    {
		[JsonProperty]
		public bool answered_status { get; set; }

		/// <summary>
		/// Ignores its own instance and returns a new one. It returns null for empty text,
		/// unparseable JSON, a root that is not an object (the failed cast is caught), or a missing
		/// research or answered_status key. Otherwise the flag is true only when the value's text
		/// is "true" in any case; for example, {"research":{"answered_status":true}} gives true,
		/// and 1 gives false.
		/// </summary>
		public RM_Response ParseServerData(string serverData)
		{
			if (string.IsNullOrEmpty(serverData))
				return null;
			JObject responseJson = null;
			try
			{
				responseJson = (JObject)JsonConvert.DeserializeObject(serverData);
			}
			catch (Exception exp)
			{
				Debug.Log("ViewQuestionnaire Parse Error: " + exp.Message);
				return null;
			}

			if (responseJson == null)
				return null;

			JToken researchJToken = responseJson["research"];
			if (researchJToken == null)
				return null;

			JToken answered_statusJtoken = researchJToken["answered_status"];
			if (answered_statusJtoken == null)
				return null;

			RM_Response pResponse = new RM_Response();
			if (string.Equals(answered_statusJtoken.ToString(), "true", StringComparison.OrdinalIgnoreCase))
			{
				pResponse.answered_status = true;
			}
			else{
				pResponse.answered_status = false;
			}
			return pResponse;
		}
    }
}
