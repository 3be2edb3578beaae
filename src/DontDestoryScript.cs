/*
 * Creates one root object that survives scene loads and attaches the game's managers to it; a
 * duplicate destroys itself. Managers added in Awake, DBHandler among them, wake right away.
 * SynDataHandler and the FPS display are added in Start, after saved data is loaded, followed by
 * analytics setup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Analytics;

public class DontDestoryScript : MonoBehaviour
{
	public static DontDestoryScript instance = null;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			gameObject.AddComponent<UnityMainThreadDispatcher>();
			gameObject.AddComponent<DBHandler>();
			gameObject.AddComponent<NotificationCenter>();
			gameObject.AddComponent<FBHandler>();
			gameObject.AddComponent<MultiScreenScript>();
			gameObject.AddComponent<AdManager>();
			gameObject.AddComponent<EffectCache>();		//特效cache
			gameObject.AddComponent<PopPanelCache>();		//panel cache
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
	}

	private void Start()
	{
		gameObject.AddComponent<SynDataHandler>();
		gameObject.AddComponent<HUDFPS>();		//性能检测

		FlurryAndroid.SetLogEnabled(false);
		FlurryIOS.SetDebugLogEnabled(false);
		Flurry.Instance.StartSession("YOUR_FLURRY_ANDROID_API_KEY", "YOUR_FLURRY_IOS_API_KEY");

		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APP_ID");
	}

	private void Destroy()
	{

	}
}
