// Stand-ins for the AppsFlyer analytics SDK and the AppLovin ads SDK: each call is printed with its
// parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
	public static void init(string devKey) { Debug.Log("AppsFlyer.init " + devKey); }
	public static void setAppID(string appleAppId) { Debug.Log("AppsFlyer.setAppID " + appleAppId); }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Debug.Log("AppsFlyer event " + eventName + " {" + string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value)) + "}");
	}
}

public static class AppLovin
{
	public static void SetSdkKey(string key) { Debug.Log("AppLovin.SetSdkKey " + key); }
	public static void InitializeSdk() { Debug.Log("AppLovin.InitializeSdk"); }
}
