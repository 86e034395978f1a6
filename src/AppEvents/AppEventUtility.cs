using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Networking;

namespace AppEvents {
    public class AppEventUtility {
     
		private static readonly DateTime EPOCH_START = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);

		public delegate void JSONUploadErrorCallback(UnityWebRequest req,string data);

		/// <summary>
		/// Converts timestamp format of Unix to Epoch time, with accuracy to 1 seconds
		/// </summary>
		/// <returns>Timestamp of the event</returns>
		public static int GetUnixTimestamp()
		{
			return (int)(DateTime.UtcNow - EPOCH_START).TotalSeconds;
		}

        /// <summary>
        /// Converts timestamp format of ISO8601
        /// </summary>
        public static string GetIsoTimestamp()
        {
            return DateTime.UtcNow.ToString("o");
        }

        /// <summary>
        /// Converts timestamp format of Unix time in local time
        /// </summary>
        public static int GetUnixTimestampLocal()
        {
            return (int)(DateTime.Now - EPOCH_START).TotalSeconds;
        }

        /// <summary>
        /// Get the count of days passed since Epoch, in local time
        /// </summary>
        public static int GetDaysFromEpochLocal()
        {
            return (int)(DateTime.Now - EPOCH_START).TotalDays;
        }

        /// <summary>
        /// An common upload function that upload the data in json format
        /// </summary>
        public static IEnumerator UploadJSON(string endpoint, JSONNode data, Dictionary<string,string> additionalHeaders = null, JSONUploadErrorCallback errorCallback = null)
		{
			yield return UploadJSON(endpoint,data.ToString(),additionalHeaders,errorCallback);
		}

		/// <summary>
		/// An common upload function that upload the data in string with json format
		/// </summary>
		public static IEnumerator UploadJSON(string endpoint, string data, Dictionary<string,string> additionalHeaders = null, JSONUploadErrorCallback errorCallback = null)
		{
			UnityWebRequest _req = new UnityWebRequest(endpoint);
			_req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data));
			_req.downloadHandler = new DownloadHandlerBuffer();
			_req.method = UnityWebRequest.kHttpVerbPUT;
			_req.SetRequestHeader("Content-Type", "application/json");

			if (additionalHeaders != null) {
				foreach (KeyValuePair<string,string> _kv in additionalHeaders) {
					_req.SetRequestHeader (_kv.Key, _kv.Value);
				}
			}

			yield return _req.SendWebRequest();
			#if UNITY_2017_1_OR_NEWER
			if(_req.isNetworkError || _req.isHttpError)
			#else
			if(_req.isError || _req.responseCode >= 400)
			#endif
			{
				if (errorCallback != null) {
					errorCallback(_req, data);
				}
			}

			_req.Dispose();
		}
	}
}
