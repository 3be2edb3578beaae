/*
 * Pop-up for restoring hearts: the player can ask Facebook friends for a heart or spend
 * Config.REFILL_HEART_GEM gems to refill every heart. Opening follows the shared pattern of a name
 * guard, a cached or Resources prefab, and parenting under popPanelCanvas when present. Buying
 * branches three ways: full hearts show a notice, too few gems open the shop, otherwise gems are
 * deducted, hearts refilled and OnPurchaseDoneNotifycation posted before the panel closes.
 */
using UnityEngine;
using System.Collections;

public class RefillHeartScript : PopPanel {

	public static void CreateAndShow(Transform parent) {
		if (PopPanel.m_strCurPopPanelName == "RefillHeart")
			return;
		PopPanel.m_strCurPopPanelName = "RefillHeart";
		GameObject go = PopPanelCache.getCachePopPanelGO("RefillHeartPanel");
		GameObject panelGo = null;
		if (go != null) {
			panelGo = Instantiate(go);
		} else {
			panelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/RefillHeartPanel"));
		}
		Transform targetParent = parent;
		Transform t = parent.Find("popPanelCanvas");
		if (t != null) {
			targetParent = t;
		}
		panelGo.transform.SetParent(targetParent, false);
		RefillHeartScript p = panelGo.GetComponent<RefillHeartScript>();
		p.InitAndShow();
	}

	public void OnCloseClicked() {
		AudioManager.instance.PlayButtonSound();
		HideAndDestroy();
	}

	public void OnAskFriendsClicked() {
		AudioManager.instance.PlayButtonSound();
		// Asking friends needs a Facebook session; without one a login notice opens instead, and
		// this panel stays open in both cases.
		if (Facebook.Unity.FB.IsLoggedIn == false) {
			NoticePanelScript.CreateAndShow(transform.parent, NoticeType.FbNeedLogin);
		} else {
			FBHandler.instance.AskForHeart();
		}
	}

	public void OnBuyClicked() {
		AudioManager.instance.PlayButtonSound();

		LifeInfo info = DBHandler.instance.GetLifeInfo();
		if (info.maxLifeCount == info.lifeCount) {
			NoticePanelScript.CreateAndShow(transform.parent, NoticeType.HeartFull);
		} else {
			int hasGemCount = DBHandler.instance.GetGemCount();
			// A balance exactly equal to the cost is enough to buy; one gem less sends the player
			// to the shop with nothing deducted.
			if (hasGemCount < Config.REFILL_HEART_GEM) {
				ShopScript.CreateAndShow(transform.parent);
			} else {
				DBHandler.instance.AddGem(-Config.REFILL_HEART_GEM);
				DBHandler.instance.refillAllHeart();
				NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseDoneNotifycation");

				// The heart-full sound is scheduled 0.1 seconds later through a coroutine on this
				// panel.
				StartCoroutine(DelayPlayFillHeartSound());
				HideAndDestroy();
			}
		}
	}

	IEnumerator DelayPlayFillHeartSound() {
		yield return new WaitForSeconds(0.1f);
		AudioManager.instance.PlayHeartFullSound();
	}
}
