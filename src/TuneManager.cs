/*
 * On Start, creates a persistent child object that carries AppsFlyerTrackerCallbacks, then
 * initializes the AppsFlyer SDK and sets the app id.
 */
using UnityEngine;

public class TuneManager : Singleton<TuneManager>
{
	protected TuneManager() { }
	private void Start()
	{
		GameObject gameObject = new GameObject();
		gameObject.name = "AppsFlyerTrackerCallbacks";
		gameObject.transform.parent = transform;
		DontDestroyOnLoad(gameObject);
		gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
		// The second argument repeats the object name set above, so both strings must stay
		// identical.
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

		AppsFlyer.setAppID ("YOUR_APP_ID");

	}
}
