/*
 * Fetches a dsp file's text with an HTTP GET on a coroutine and reports the result through at most
 * one of two optional callbacks.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Collections;
using BRIREREL;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.Networking;
using Base.TOOL;

namespace COMMON
{
	public class DspDownloadHandler
	{
		private IEnumerator DownDspContentWithURL(string url, System.Action<string> successCallback, System.Action<long> failedCallback)
		{
			string downloadedPath = "";
			using (UnityWebRequest request = UnityWebRequest.Get(url))
			{
				// A request with no answer within two seconds ends in the failure branch.
				request.timeout = 2;
				yield return request.SendWebRequest();
				if (!request.isNetworkError && !request.isHttpError)
				{
					Debug.Log("lab: download dsp succeed.");
					// The success callback receives the body text, not a file path.
					downloadedPath = request.downloadHandler.text;

					if (successCallback != null)
					{
						successCallback.Invoke(downloadedPath);
					}
				}
				else
				{
					Debug.Log("lab: download dsp failed." + request.error);
					if (failedCallback != null)
					{
						// Receives the HTTP status code; the request is disposed when the using
						// block ends, after the callback returns.
						failedCallback.Invoke(request.responseCode);
					}
				}
			}

		}

		public void DownloadDsp(string url, System.Action<string> successCallback, System.Action<long> failedCallback)
		{
			// The coroutine runs on a tool object named BRIRERELDspDownload, so the callbacks run
			// inside that coroutine.
			var tool = CoroutineTool.CreateCoroutineTool("BRIRERELDspDownload");
			tool.StartCoroutine(DownDspContentWithURL(url, successCallback, failedCallback));
		}
	}

}
