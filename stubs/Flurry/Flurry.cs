// Stand-in for the Flurry analytics SDK (Analytics.Flurry, FlurryAndroid, FlurryIOS): each session
// start and event is printed with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
	public sealed class Flurry : MonoSingleton<Flurry>
	{
		public void StartSession(string androidApiKey, string iOSApiKey)
		{
			Debug.Log("Flurry session started (" + androidApiKey + ")");
		}
		public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			Debug.Log("Flurry event " + eventName + " {" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + "}");
			return EventRecordStatus.Recorded;
		}
	}

	public static class FlurryAndroid
	{
		public static void SetLogEnabled(bool enabled) { Debug.Log("FlurryAndroid.SetLogEnabled " + enabled); }
	}

	public static class FlurryIOS
	{
		public static void SetDebugLogEnabled(bool enabled) { Debug.Log("FlurryIOS.SetDebugLogEnabled " + enabled); }
	}
}
