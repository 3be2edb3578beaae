/*
 * Shows a purchase offer for one game item chosen by key. The panel reads the item's name,
 * description and cost from Config.GAMEITEMS and picks one of three sprites by key. Buying with
 * enough gems closes the panel, deducts the cost, refills the item and posts change notifications;
 * otherwise the shop opens over it. The gem label follows purchase notifications until the panel
 * is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItemScript : PopPanel {

	public Text gemCountText;
	public Text descriptionText;
	public Text itemNameText;
	public Text priceText;
	public Image itemIcon;
	public Sprite m_booster1Sprite;
	public Sprite m_booster2Sprite;
	public Sprite m_booster3Sprite;
	string mItemKey;

	public static void CreateAndShow(Transform parent, string itemKey) {
		if (PopPanel.m_strCurPopPanelName == "PurchaseItem")
			return;
		PopPanel.m_strCurPopPanelName = "PurchaseItem";

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "PurchaseItemPanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/PurchaseItemPanel"));
		}

		Transform realParent = parent;
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		PurchaseItemScript sc = go.GetComponent<PurchaseItemScript> ();
		// The key must be set before InitAndShow and must exist in Config.GAMEITEMS for the
		// lookups there and in OnBuyClicked.
		sc.mItemKey = itemKey;
		sc.InitAndShow();
	}

	void InitAndShow() {
		base.InitAndShow ();
		NotificationCenter.defaultCenter.AddObserver (this, "OnPurchaseDoneNotifycation");
		gemCountText.text = DBHandler.instance.GetGemCount ().ToString ();

		GameItem item = Config.GAMEITEMS [mItemKey];
		itemNameText.text = item.name;
		descriptionText.text = item.description;
		priceText.text = string.Format ("Buy for {0}", item.cost);

		// Keys other than item1 to item3 keep the prefab's icon.
		if ( mItemKey == "item1" ) {
			itemIcon.sprite = m_booster1Sprite;
		} 

		if ( mItemKey == "item2" ) {
			itemIcon.sprite = m_booster2Sprite;
		}

		if ( mItemKey == "item3" ) {
			itemIcon.sprite = m_booster3Sprite;
		}
	}

	public void OnCloseClicked() {
		HideAndDestroy ();
		AudioManager.instance.PlayButtonSound();
	}

	public void OnBuyClicked() {
		AudioManager.instance.PlayButtonSound();
		int price = Config.GAMEITEMS [mItemKey].cost;
		// Example: a cost of 30 with 45 gems leaves 15. With 20 gems nothing is spent, the shop
		// opens, and this panel stays in place.
		if (DBHandler.instance.GetGemCount () >= price) {
			HideAndDestroy ();
			DBHandler.instance.AddGem (-price);
			DBHandler.instance.RefillGameItem (mItemKey);
			// Listeners refresh their item counts and gem labels when these are posted.
			NotificationCenter.defaultCenter.PostNotification (this, "OnGameItemChangedNotification");
			NotificationCenter.defaultCenter.PostNotification (this, "OnPurchaseDoneNotifycation");
		} else {
			ShopScript.CreateAndShow (transform.parent);
		}
	}

	void OnPurchaseDoneNotifycation() {
		gemCountText.text=DBHandler.instance.GetGemCount ().ToString ();
	}

	void OnDestroy() {
		Debug.Log ("PurchaseItemScript OnDestroy() ");
		NotificationCenter.defaultCenter.RemoveObserver (this);
	}
}
