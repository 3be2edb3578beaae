/*
 * Drives the login screen: guests go straight to the level-select scene, and the Facebook button
 * starts a login behind a loading overlay. Notifications hide the overlay when the login fails, or
 * load level select once scores have synced.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;

public class LoginSceneScript : MonoBehaviour
{
	public RectTransform loadingUIRectTransform;
	public GameObject fbLoginBtnGameObject;
	// Use this for initialization
	void Start()
	{
		// The notification names are the same as the public handler methods below.
		NotificationCenter.defaultCenter.AddObserver(this, "OnFBLoginNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnSynScoreSuccessNotifictation");

		fbLoginBtnGameObject.SetActive(!FB.IsLoggedIn);
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	void OnDestroy()
	{
		Debug.Log("LoginScene OnDestroy() ");
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	public void OnGuestBtnClicked()
	{
		AudioManager.instance.PlayButtonSound();
		Application.LoadLevel("SelectLevelScene");
	}

	public void OnFbBtnClicked()
	{
		AudioManager.instance.PlayButtonSound();
		FBHandler.instance.Login();
		// Moving the overlay to the last sibling draws it above the rest of the UI while the login
		// is pending.
		loadingUIRectTransform.SetAsLastSibling();
		loadingUIRectTransform.gameObject.SetActive(true);
	}

	public void OnFBLoginNotifictation()
	{
		if (!FB.IsLoggedIn)
		{
			loadingUIRectTransform.gameObject.SetActive(false);
		}
	}

	public void OnSynScoreSuccessNotifictation()
	{
		Application.LoadLevel("SelectLevelScene");
		loadingUIRectTransform.gameObject.SetActive(false);
	}
}
