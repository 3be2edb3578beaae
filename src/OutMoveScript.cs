/*
 * Shows the out-of-moves offer, where the player can spend gems for extra moves or give up. The
 * factory stores the targets and a run-away flag before init. Init builds one target view per
 * target unless the flag is set, and listens for purchase notifications to refresh the gem label.
 * Giving up opens the failed panel in normal play or returns to the climb scene in climb mode.
 * Buying takes the price and resumes the current tile map, or opens the shop when gems are short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OutMoveScript : PopPanel {

	public Text gemCountText;
	public Text continueText;

	public RectTransform singleTargetPrefab;
	public RectTransform targetContainer;
	/// <summary>
	/// When this is set, no target views are built.
	/// </summary>
	private bool m_bMiceRunAway;
	/// <summary>
	/// Kept so that giving up can pass the same targets to FailedPanelScript.
	/// </summary>
	private List<TargetInfo> m_targets;
	public static void CreateAndShow(Transform parent, List<TargetInfo> targets) {
		CreateAndShow ( parent , targets , false );
	}
	public static void CreateAndShow(Transform parent, List<TargetInfo> targets, bool bMiceRunAway ) {

		if (PopPanel.m_strCurPopPanelName == "OutMove")
			return;
		PopPanel.m_strCurPopPanelName = "OutMove";
		AudioManager.instance.PlayTobeFailSound ();

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "OutMovePanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/OutMovePanel"));
		}

		Transform realParent = parent;
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		OutMoveScript sc = go.GetComponent<OutMoveScript> ();
		// Both fields are set before InitAndShow, which reads m_bMiceRunAway.
		sc.m_bMiceRunAway = bMiceRunAway;
		sc.m_targets = targets;
		sc.InitAndShow (targets);
	}

	void InitAndShow(List<TargetInfo> targets) {
		base.InitAndShow ();
		NotificationCenter.defaultCenter.AddObserver (this, "OnPurchaseDoneNotifycation");

		gemCountText.text = DBHandler.instance.GetGemCount ().ToString ();
		continueText.text = string.Format ("Go on with {0}", Config.ADD5MOVES_GEM);

		foreach (RectTransform child in targetContainer) {
			Destroy (child.gameObject);
		}

		if ( m_bMiceRunAway ) {
			return;
		}

		for (int i = 0; i < targets.Count; i++) {
			RectTransform go = Instantiate(singleTargetPrefab);
			SingleTargetScript sc = go.GetComponent<SingleTargetScript> ();
			sc.Set (targets[i].targetImagePath, targets[i].collectCount, targets[i].targetCount);
			go.SetParent (targetContainer, false);
			// Views are centred on x = 0 and spaced by targetWidth. With 3 targets and a width of
			// 80, x is -80, 0 and 80, all at y 14.
			go.localPosition = new Vector2( (1-targets.Count)*0.5f*targetWidth + i*targetWidth, 14);
		}
	}

	public int targetWidth = 80;

	public override void Back ()
	{
		HideAndDestroy ();
		if (RamData.m_bClimbFlag) {
			RamData.enterSelectLevel=EnterSelectLevel.ClimbFailed;
			mAnimator.SetBool (mIsShowHash, false);
			StartCoroutine (ClimbDelay ());
		} else {

			// HideAndDestroy has already cleared the shared panel name, so the failed panel's
			// guard lets it open.
			FailedPanelScript.CreateAndShow (transform.parent, m_targets);
		}
	}

	public void OnCloseClicked() {
		AudioManager.instance.PlayButtonSound ();
		if (RamData.m_bClimbFlag) {
			RamData.enterSelectLevel=EnterSelectLevel.ClimbFailed;
			mAnimator.SetBool (mIsShowHash, false);
			StartCoroutine (ClimbDelay ());
		} else {

			HideAndDestroy ();
			FailedPanelScript.CreateAndShow (transform.parent, m_targets);
		}
	}

	IEnumerator ClimbDelay() {
		yield return new WaitForSeconds (0.5f);
		PopPanel.mPopPanels.Clear ();
		Application.LoadLevel ("ClimbScene");
	}

	public void OnBuyMovesClicked() {
		AudioManager.instance.PlayButtonSound ();
		int price = Config.ADD5MOVES_GEM;
		// Gems are checked before anything changes. The panel closes first, and if no tile map is
		// loaded no gems are taken.
		if (DBHandler.instance.GetGemCount () >= price ) {
			HideAndDestroy ();

			SODA.TileMap tilemap = LevelDataMapUtil.instance.m_curTileMap;
			if ( tilemap == null ) {
				CookieLog.Log ( "-------OnBuyMovesClicked------error!!" ) ;
				return ;
			}
			DBHandler.instance.AddGem (-price);
			tilemap.add5MovesPlayOn();
			// In climb mode the purchase is also logged with the climb level count and the time
			// string.
			if (RamData.m_bClimbFlag) {
				Util.FLURRYPARAM fp;
				fp = new Util.FLURRYPARAM();
				fp.reset();
				fp.nGameLevelID = DBHandler.instance.nClimbLevelLeft;
				string s = DBHandler.instance.getClimbCurTimeStr();
				Util.setFlurryInfo("Climb_add5moves " + s, fp);
			}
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
