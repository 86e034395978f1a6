/*
 * Fetches a cross-promotion banner list from a server and downloads the first entry's two images
 * as textures. callAppInfo stores the requested data format and posts the form fields.
 * OnRequestFinished parses the reply as XML or JSON according to that stored format, copies the
 * first entry's URLs into fields, and then starts two independent image downloads. Each image
 * callback stores its texture and sets isCrossPromotionSuceess, so the flag reflects whichever
 * download finishes last. dataFormat and the target fields are shared, so a second callAppInfo
 * before the first completes overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using BestHTTP;
using BestHTTP.JSON;

public class CrossPromotionManager : Singleton<CrossPromotionManager> {


	protected CrossPromotionManager() {}
	/// <summary>
	/// Keeps the environment value up to and including its last '/', then appends the list path.
	/// For example, a/b/c.php yields a/b/mobile_xpromo/list.php. A value with no '/' gives
	/// LastIndexOf -1, so the prefix is empty.
	/// </summary>
	private string BannerURL = (Environment.GetEnvironmentVariable("HEXA_SERVER_URL") is string url ? url.Substring(0, url.LastIndexOf('/') + 1) : "https://promo-server.example/") + "mobile_xpromo/list.php";
	public Texture2D CM_SmallIcon;
	public Texture2D CM_LageIconIcon;
	public bool isCrossPromotionSuceess = false;

	string dataFormat = string.Empty;


	public string TargetProjectCode = string.Empty;
	public string TargetProjectID = string.Empty;
	public string TargetAppUrl = string.Empty;
	string TargetSmallIconUrl = string.Empty;
	string TargetLargeIconUrl = string.Empty;
	Dictionary<string ,string>[] crossPromotionObj;

	private string _id = null;
	private string _targetString = null;

	void Start () {
	}

	/// <summary>
	/// _dataForm is sent to the server and also stored in dataFormat, which later decides how the
	/// reply is parsed.
	/// </summary>
	public void callAppInfo (string _projectNameCode, string _displayForm, string _platform, string _dataForm) {
		dataFormat = _dataForm;
		Dictionary<string, string> sendDatas = new Dictionary<string, string> ();
		sendDatas.Add ("from", _projectNameCode);
		sendDatas.Add ("display", _displayForm);
		sendDatas.Add ("platform", _platform);
		sendDatas.Add ("data", _dataForm);

		CallforCrosspromotionByBestHTTP (sendDatas);
	}
		
	void CallforCrosspromotionByBestHTTP (Dictionary<string, string> _obj) {
		HTTPRequest request = new HTTPRequest(new Uri(BannerURL), OnRequestFinished);	

		foreach (KeyValuePair<string, string> item in _obj)
		{
			// Fields with null values are left out of the request instead of being added.
			if(item.Value == null)
			{
				Debug.LogWarning(item.Key + " value is null");
				continue;
			}
			request.AddField(item.Key, item.Value);
		}
		request.Send();

	}

	void OnRequestFinished(HTTPRequest _request, HTTPResponse response) {
		int _sendResult = 0;
		// Maps the request state to 0 for success, -1 for an error or a non-success HTTP status,
		// and 1 for either kind of timeout. Both nonzero codes take the same error path below.
		switch (_request.State) {
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (_request.Response.IsSuccess)
				_sendResult = 0;
			else {
				_sendResult = -1;	
			}
			break;

		// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			_sendResult = -1;
			break;

		// Connection Timed Out (Connect/Read/Write/...) (possible solutions: increase ConnectTimeout, etc)
		case HTTPRequestStates.ConnectionTimedOut:
			_sendResult = 1;
			break;

		// The request couldn't be processed in the given timeout.
		case HTTPRequestStates.TimedOut:
			_sendResult = 1;
			break;
		}	

		if (_sendResult == 0 ) {
			Debug.Log ("response.DataAsText : " + response.DataAsText); 
			// The format must match exactly, as lowercase "xml" or "json". Anything else is only
			// logged, and no parsing or image download happens.
			if (dataFormat == "xml") {
				xmlParsingForCrossPromotion (response.DataAsText);
			}
			else if (dataFormat == "json")
			{
				jsonParsingForCrossPromotion(response.DataAsText);
			}
			else {
				Debug.Log ("It's bad format data form");
			}
		} else {
			Debug.Log("error");
			isCrossPromotionSuceess = false;
		}
	}



	private void xmlParsingForCrossPromotion(string resultData)
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver set, LoadXml does not fetch external DTDs or entities that the reply
		// references.
		xmlDoc.XmlResolver = null;
		xmlDoc.LoadXml(resultData);
		XmlNodeList mainResultList = xmlDoc.GetElementsByTagName("BANNER");

		crossPromotionObj = new Dictionary<string ,string>[mainResultList.Count];

		int i = 0;
		// Each BANNER element becomes one dictionary mapping child element name to inner text. A
		// repeated child name inside one BANNER makes Add throw.
		foreach (XmlNode node in mainResultList) {
			XmlNodeList dataList = node.ChildNodes;

			crossPromotionObj [i] = new Dictionary<string, string> ();
			crossPromotionObj [i].Clear ();

			foreach (XmlNode data in dataList) {
				crossPromotionObj [i].Add (data.Name, data.InnerText);
			}
			i++;
		}

		if (crossPromotionObj.Length == 0 ) {
			isCrossPromotionSuceess = false;
			Debug.Log ("Fail get cross promotion data. Please check your Project Code or Device Text");
			return;
		}

		// Only the first banner is used, and it must contain store_url, icon_url and image_url
		// children or the indexer throws KeyNotFoundException. The XML path does not set
		// TargetProjectCode or TargetProjectID.
		TargetAppUrl = crossPromotionObj [0] ["store_url"];
		TargetSmallIconUrl = crossPromotionObj [0] ["icon_url"];
		TargetLargeIconUrl =  crossPromotionObj [0] ["image_url"];
		SaveLargeImagefile ();
		SaveSmallImagefile ();
	}

	private void jsonParsingForCrossPromotion(string resultData) 
	{
		List<object> crossPromotionList = BestHTTP.JSON.Json.Decode (resultData) as List<object>;

		if (crossPromotionList.Count == 0) {
			isCrossPromotionSuceess = false;
			Debug.Log ("Fail get cross promotion data. Please check your Project Code or Device Text");
			return;
		}

		// Only index 0 is read. Each of its five keys must be present and non-null for ToString to
		// succeed.
		for (int i = 0; i < crossPromotionList.Count; i++) {
			if (i == 0) {
				Dictionary<string, object> dataObject = crossPromotionList[i] as Dictionary<string, object>;
				TargetProjectCode = dataObject["destination_app"].ToString();
				TargetAppUrl = dataObject["store_url"].ToString();
				TargetSmallIconUrl = dataObject["icon_url"].ToString();
				TargetLargeIconUrl = dataObject["image_url"].ToString();
				TargetProjectID = dataObject["id"].ToString();
			}				
		}
		SaveLargeImagefile ();
		SaveSmallImagefile ();
	}


	void SaveLargeImagefile ()
	{		
		HTTPRequest requestLargeImage = new HTTPRequest(new Uri(TargetLargeIconUrl), OnRequestFinishedLargeImage);
		requestLargeImage.Send();
	}
	void OnRequestFinishedLargeImage(HTTPRequest _request, HTTPResponse response) {
		int _sendResult = 0;
		switch (_request.State) {
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (_request.Response.IsSuccess)
				_sendResult = 0;
			else {
				_sendResult = -1;	
			}
			break;

		// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			_sendResult = -1;
			break;

		// Connection Timed Out (Connect/Read/Write/...) (possible solutions: increase ConnectTimeout, etc)
		case HTTPRequestStates.ConnectionTimedOut:
			_sendResult = 1;
			break;

		// The request couldn't be processed in the given timeout.
		case HTTPRequestStates.TimedOut:
			_sendResult = 1;
			break;
		}	

		// On success the downloaded bytes are decoded into a texture, and the shared success flag
		// is set.
		if (_sendResult == 0 ) {			
			CM_LageIconIcon = response.DataAsTexture2D;
			isCrossPromotionSuceess = true;
		} else {
			isCrossPromotionSuceess = false;
			Debug.Log("error");
		}
	}


	void SaveSmallImagefile ()
	{
		HTTPRequest requestSmallImage = new HTTPRequest(new Uri(TargetSmallIconUrl), OnRequestFinishedSmallImage);
		requestSmallImage.Send();
	}


	void OnRequestFinishedSmallImage(HTTPRequest _request, HTTPResponse response) {
		int _sendResult = 0;
		switch (_request.State) {
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (_request.Response.IsSuccess)
				_sendResult = 0;
			else {
				_sendResult = -1;	
			}
			break;

		// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			_sendResult = -1;
			break;

		// Connection Timed Out (Connect/Read/Write/...) (possible solutions: increase ConnectTimeout, etc)
		case HTTPRequestStates.ConnectionTimedOut:
			_sendResult = 1;
			break;

		// The request couldn't be processed in the given timeout.
		case HTTPRequestStates.TimedOut:
			_sendResult = 1;
			break;
		}	

		// Mirrors the large-image callback. Because both callbacks write the same flag, one image
		// failing after the other succeeded leaves it false.
		if (_sendResult == 0 ) {
			isCrossPromotionSuceess = true;					
			CM_SmallIcon = response.DataAsTexture2D;
		} else {
			isCrossPromotionSuceess = false;					
			Debug.Log("error");
		}
	}

}
