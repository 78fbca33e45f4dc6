/*
 * Starts AppsFlyer tracking after a delay and forwards named events. Start runs a coroutine that
 * waits delayInitAppsFlyer seconds, then initializes with the key, sets the app ID and requests
 * conversion data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerController : Singleton<AppsFlyerController>
{
	[Range(0, 10)]
	[SerializeField] private float delayInitAppsFlyer = 4f;

	// AppsFlyer
	public string AppsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
	public string AndroidPackageName = string.Empty;
	public string DeveloperKey = string.Empty;
	public string AppleAppID = string.Empty;

	void Start()
	{
		StartCoroutine(InitAppsFlyer());
	}

	private IEnumerator InitAppsFlyer()
	{
		yield return new WaitForSeconds(delayInitAppsFlyer);

		AppsFlyer.init(AppsFlyerKey);

		AppsFlyer.setAppID(AndroidPackageName);

		AppsFlyer.loadConversionData("StartUp");
	}

	public void SendEvent(string eventname)
    {
		// Sends only the event name, with an empty value dictionary.
		AppsFlyer.trackRichEvent(eventname, new Dictionary<string, string>());
	}
}
