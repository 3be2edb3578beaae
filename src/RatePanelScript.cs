/*
 * Shows the rating prompt, picking its text from DBHandler.rateBonus and stamping ratePopSecond
 * each time it opens so the level-start check waits again before the next prompt. CreateAndShow
 * reuses a cached prefab when one exists, else loads it from Resources, parents it under
 * popPanelCanvas if found, then calls Show. Tapping rate on an unrated game marks it rated, may
 * grant gems, posts OnRatedNotifycation and opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePanelScript : PopPanel {

	public Text descriptionText;
	public Text btnText;

	public static void CreateAndShow(Transform parent) {
		// The shared panel name blocks opening a second copy while this one is current.
		if (PopPanel.m_strCurPopPanelName == "RatePanel")
			return;
		PopPanel.m_strCurPopPanelName = "RatePanel";
		GameObject go = PopPanelCache.getCachePopPanelGO("RatePanel");
		GameObject panelGo = null;
		if (go != null) {
			panelGo = Instantiate(go);
		} else {
			panelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/RatePanel"));
		}
		Transform targetParent = parent;
		Transform t = parent.Find("popPanelCanvas");
		if (t != null) {
			targetParent = t;
		}
		panelGo.transform.SetParent(targetParent, false);
		RatePanelScript p = panelGo.GetComponent<RatePanelScript>();
		p.Show();
	}

	void Show() {
		InitAndShow();
		DBHandler.instance.ratePopSecond = Util.GetSecondNow();
		int bonusFlag = DBHandler.instance.rateBonus;
		// Flag 0 keeps the prefab's button label, 1 asks for five stars, 2 offers
		// Config.RATE_BONUS_GEM gems; any other value leaves the prefab text as is.
		if (bonusFlag == 0) {
			descriptionText.text = "Like this game? Rate now?";
		} else if (bonusFlag == 1) {
			descriptionText.text = "Please rate the game five stars!\nYour support helps us make the game better!";
			btnText.text = ("5 stars");
		} else if (bonusFlag == 2) {
			descriptionText.text = string.Format("Rate five stars now and you will get {0} gems!", Config.RATE_BONUS_GEM);
		}
	}

	public void OnCloseClicked() {
		AudioManager.instance.PlayButtonSound();
		HideAndDestroy();
	}

	public void OnRateClicked() {
		AudioManager.instance.PlayButtonSound();

		// Gems, the flag and the notification happen only on the first rate; later taps just close
		// the panel.
		if (DBHandler.instance.rated == false) {
			int bonusFlag = DBHandler.instance.rateBonus;
			if (bonusFlag == 2) {
				DBHandler.instance.AddGem(Config.RATE_BONUS_GEM);
			}
			DBHandler.instance.rated = true;
			NotificationCenter.defaultCenter.PostNotification(this, "OnRatedNotifycation");
			Application.OpenURL("market://details?id=APP_PACKAGE_ID");
		}

		HideAndDestroy();
	}
}
