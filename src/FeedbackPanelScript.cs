/*
 * Runs a multi-step feedback pop-up. Start wires each star background button to light the stars up
 * to the one pressed, and shows only the first tab. Next moves to the following tab; on reaching
 * the last tab it grants the feedback reward and posts the purchase-done and reward notifications.
 * Rate marks the player as rated, opens the store page and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FeedbackPanelScript : PopPanel {

	public Transform tabsContainer;

	public Transform starsbgContainer;
	public Transform starsContainer;

	public delegate void EventDelegate( BaseEventData baseEvent );

	public static void CreateAndShow(Transform parent) {
		if (PopPanel.m_strCurPopPanelName == "FeedbackPanel")
			return;
		PopPanel.m_strCurPopPanelName = "FeedbackPanel";

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "FeedbackPanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/FeedbackPanel"));
		}

		Transform realParent = parent;
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		FeedbackPanelScript sc = go.GetComponent<FeedbackPanelScript> ();
		sc.InitAndShow();
	}

	void InitAndShow() {
		base.InitAndShow ();

		AudioManager.instance.PlayPopWindowSoundWithDelay (0.1f);
	}

	public void Start()
	{
		for (int i = 0; i < starsbgContainer.childCount; i++)
		{
			Transform starbgTransform = starsbgContainer.GetChild (i);

			// starbgTransform is declared inside the loop, so each listener captures its own
			// button rather than the final loop value.
			starbgTransform.GetComponent<Button> ().onClick.AddListener(delegate() {
				StarEventMethod (starbgTransform);
			});
		}

		for (int i = 0; i < tabsContainer.childCount; i++) {
			tabsContainer.GetChild (i).gameObject.SetActive (i == 0);
		}
	}

	public void StarEventMethod( Transform selectedTransform )
	{
		for (int i = 0; i < starsbgContainer.childCount; i++) {
			Transform starbgTransform = starsbgContainer.GetChild (i);

			if ( starbgTransform == selectedTransform ) {
				Debug.Log(i);
				// Stars whose index is at most the pressed one are shown. Pressing the third
				// background (i = 2) shows stars 0, 1 and 2 and hides the rest.
				for (int j = 0; j < starsContainer.childCount; j++) {
					Transform starTransform = starsContainer.GetChild (j);
					starTransform.gameObject.SetActive (j <= i);
				}
				break;
			}
		}
	}

	public void OnCloseClicked() {
		HideAndDestroy ();
		AudioManager.instance.PlayButtonSound();
	}

	public void OnNextClicked() {
		AudioManager.instance.PlayButtonSound();
		for (int i = 0; i < tabsContainer.childCount; i++) {
			Transform tabTransform = tabsContainer.GetChild (i);

			// Start leaves only the first tab active, so the first active tab found is the current
			// one. The reward fires when moving from the second-to-last tab to the last; with 3
			// tabs, that is leaving tab 1 for tab 2.
			if ( tabTransform.gameObject.activeInHierarchy ) {
				tabTransform.gameObject.SetActive( false );
				tabsContainer.GetChild(i+1).gameObject.SetActive(true);
				if ( i==tabsContainer.childCount-2 ) {
					DBHandler.instance.RewardFeedback();
					NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseDoneNotifycation");
					NotificationCenter.defaultCenter.PostNotification(this, "OnFeedbackRewardNotifycation");
				}
				break;
			}
		}
	}

	public void OnRateBtnClicked() {
		AudioManager.instance.PlayButtonSound ();
		DBHandler.instance.rated = true;
		Application.OpenURL("market://details?id=com.example.puzzlegame");
		HideAndDestroy();
	}
}
