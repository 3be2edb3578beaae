/*
 * Shows the info pop-up with a notification toggle, a support mail button and a Facebook connect
 * button. Init reads the stored notification flag and the login state. It also subscribes to the
 * login and logout notifications so the button label follows FBHandler's result, and OnDestroy
 * removes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Facebook.Unity;

public class InfoScript : PopPanel {

	public GameObject notificationCheck;
	public Text fbButtonText;
	public static void CreateAndShow(Transform parent) {
		if (PopPanel.m_strCurPopPanelName == "Info")
			return;
		PopPanel.m_strCurPopPanelName = "Info";

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "InfoPanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/InfoPanel"));
		}
 

		Transform realParent = parent;
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		InfoScript sc = go.GetComponent<InfoScript> ();
		sc.InitAndShow();
	}

	void InitAndShow() {
		base.InitAndShow ();
		AudioManager.instance.PlayPopWindowSoundWithDelay (0.1f);

		notificationCheck.SetActive (DBHandler.instance.notification);
		fbButtonText.text = FB.IsLoggedIn ? "Logout" : "Connect";
		// These notification names match the handler method names below exactly as spelled.
		NotificationCenter.defaultCenter.AddObserver (this, "OnFBLoginNotifictation");
		NotificationCenter.defaultCenter.AddObserver (this, "OnFBLogoutNotifictation");
	}

	public void OnCloseClicked() {	
		HideAndDestroy ();
		AudioManager.instance.PlayButtonSound();
	}

	public void OnNotificationClicked() {
		DBHandler.instance.notification = !DBHandler.instance.notification;
		notificationCheck.SetActive (DBHandler.instance.notification);
	}

	public void OnMailClicked()
	{
		AudioManager.instance.PlayButtonSound();
	 	string email = "support@cookiegame.example";
		string subject = "Yummy Cookie Of Android Support";
		
		Application.OpenURL("mailto:" + email + "?subject=" + subject);
	}

	public void OnFBClicked() {
		// The result of the login or logout arrives later through the notifications observed in
		// InitAndShow, which update the label.
		if ( FB.IsLoggedIn ) {
			FBHandler.instance.Logout();
		}else{
			FBHandler.instance.Login();
		}

		AudioManager.instance.PlayButtonSound();
	}

	/// <summary>
	/// The stored flag is read back from the check mark after toggling, so it matches what is
	/// shown.
	/// </summary>
	public void OnCheckClicked() {
		AudioManager.instance.PlayButtonSound();
		notificationCheck.SetActive (!notificationCheck.activeInHierarchy);
		DBHandler.instance.notification = notificationCheck.activeInHierarchy;
	}

	public void OnFBLoginNotifictation() {
		fbButtonText.text = FB.IsLoggedIn ? "Logout" : "Connect";
	}

	/// <summary>
	/// Logout always shows Connect without rechecking FB.IsLoggedIn.
	/// </summary>
	public void OnFBLogoutNotifictation() {
		fbButtonText.text = "Connect";
	}

	void OnDestroy() {
		NotificationCenter.defaultCenter.RemoveObserver (this);
	}
}
