/*
 * Shop pop-up that builds one purchase row per IabScript.GEMS entry by cloning templates held
 * under the hidden tempContainer, and passes taps to IabScript.Purchase. A first-purchase reward
 * banner is placed at the top while DBHandler.iap is false. Purchase notifications drive the rest:
 * done rebuilds the list and hides the loading overlay, failure only hides it. Observers added in
 * InitAndShow are removed on hide and again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopScript : PopPanel {
    
	public static void CreateAndShow(Transform parent) {
		if (PopPanel.m_strCurPopPanelName == "Shop")
			return;
		PopPanel.m_strCurPopPanelName = "Shop";
		GameObject go = PopPanelCache.getCachePopPanelGO("ShopPanel");
		GameObject panelGo = null;
		if (go != null) {
			panelGo = Instantiate(go);
		} else {
			panelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/ShopPanel"));
		}
		Transform targetParent = parent;
		Transform t = parent.Find("popPanelCanvas");
		if (t != null) {
			targetParent = t;
		}
		panelGo.transform.SetParent(targetParent, false);
		ShopScript p = panelGo.GetComponent<ShopScript>();
		p.InitAndShow();
	}

	/// <summary>
	/// Holds one row template per gem pack, indexed like IabScript.GEMS, and is kept inactive.
	/// </summary>
	public RectTransform tempContainer;
	public RectTransform scrollContainerRectTransform;
	/// <summary>
	/// Overlay shown while a purchase is pending.
	/// </summary>
	public RectTransform loading;

	IabScript mIabScript;

	protected override void InitAndShow() {
		base.InitAndShow();

		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseDoneNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseFailedNotifycation");

		tempContainer.gameObject.SetActive(false);

		mIabScript = IabScript.instance;
		
		ResetInterface();
	}

	void ResetInterface() {
		// Old rows are destroyed so a rebuild after a purchase does not duplicate them.
		foreach (Transform child in scrollContainerRectTransform) {
			Destroy(child.gameObject);
		}

		Vector2 pos = new Vector2(0f, 0f);

		// Rows are 106 pixels apart; when the banner is shown it takes the first slot and the gem
		// rows shift down by one.
		if (DBHandler.instance.iap == false) {
			RectTransform firstRewardRt = Instantiate(Resources.Load<RectTransform>("prefabs/UI/Firstreward"));
			firstRewardRt.anchoredPosition = pos;
			firstRewardRt.SetParent(scrollContainerRectTransform, false);
			pos += new Vector2(0, -106f);
		}

		for (int i = 0; i < IabScript.GEMS.Length; i++) {
			RectTransform rt = (RectTransform)Instantiate(tempContainer.GetChild(i));
			rt.anchoredPosition = pos;
			rt.SetParent(scrollContainerRectTransform, false);
			pos += new Vector2(0, -106f);

			Button purshaseButton = rt.GetComponent<Button>();

			Text gemsText = purshaseButton.gameObject.transform.Find("Text").gameObject.GetComponent<Text>();
			Text priceText = purshaseButton.gameObject.transform.Find("buybutton/Text").gameObject.GetComponent<Text>();

			gemsText.text = IabScript.GEMS[i].ToString();
			priceText.text = IabScript.PRICE[i];

			purshaseButton.onClick.AddListener(() => {
				this.OnPurshase(purshaseButton);
			});
		}
		
		// Height is the total offset plus 10, e.g. banner plus three packs leaves pos.y at -424
		// and gives 434.
		scrollContainerRectTransform.sizeDelta = new Vector2(530f, (-pos.y + 10f));
	}

	void OnPurshase(Button sender) {
		AudioManager.instance.PlayButtonSound();
		// The index passed to Purchase is the sender's position among all Buttons under the
		// container, in hierarchy order.
		Button[] buttons = scrollContainerRectTransform.GetComponentsInChildren<Button>();
		for (int i = 0; i < buttons.Length; i++) {
			if (sender == buttons[i]) {
				loading.gameObject.SetActive(true);
				mIabScript.Purchase(i);
				break;
			}
		}
	}

	public void OnHideClicked() {
		AudioManager.instance.PlayButtonSound();
		HideAndDestroy();
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	void OnDestroy() {
		Debug.Log("ShopScript OnDestroy() ");
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	void OnPurchaseDoneNotifycation() {
		// Rebuilding re-checks DBHandler.iap, so the banner reflects the state after the purchase.
		ResetInterface();

		loading.gameObject.SetActive(false);
	}

	void OnPurchaseFailedNotifycation() {
		loading.gameObject.SetActive(false);
	}
}
