/*
 * Shows the level-failed pop-up. A static factory refuses to open a second copy while the shared
 * current-panel name is set, then instantiates the panel from the cache or from Resources and
 * parents it. It then fills the title, a message chosen from the first target's progress, and the
 * life icon. Close, Retry and Back each set RamData.enterSelectLevel, start the hide animation and
 * run Delay, which shows an interstitial ad, waits half a second, empties the panel stack, clears
 * the shared name and loads the level select scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FailedPanelScript : PopPanel {
	public RectTransform singleTargetPrefab;
	public RectTransform targetContainer;
	public GameObject infinityLifeIcon;
	public GameObject limitedLifeIcon;
	public Text levelTitle;
	public Text failedDescriptionText;

	FBTopListScript mFBTopListScript;

	public int targetWidth = 100;

	public static void CreateAndShow(Transform parent, List<TargetInfo> targets) {
		// Only one failed panel at a time: the shared name is set here and cleared when the panel
		// leaves for the level select scene.
		if (PopPanel.m_strCurPopPanelName == "FailedPanel")
			return;
		PopPanel.m_strCurPopPanelName = "FailedPanel";

		AudioManager.instance.PlayFailSound();

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "FailedPanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/FailedPanel"));
		}

		Transform realParent = parent;
		// The panel goes under the parent's popPanelCanvas child when one exists and directly
		// under the parent otherwise. SetParent with false keeps the prefab's local layout.
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		FailedPanelScript sc = go.GetComponent<FailedPanelScript> ();
		sc.InitAndShow (targets);
	}

	void InitAndShow(List<TargetInfo> targets) {
		base.InitAndShow ();

		mFBTopListScript = GetComponentInChildren<FBTopListScript>();
		levelTitle.text = string.Format ("Level {0}", RamData.level);
		foreach (RectTransform child in targetContainer) {
			Destroy (child.gameObject);
		}
		if (targets == null || targets.Count==0) {
			failedDescriptionText.text = "You pressed the quit button.";//因为退出关卡而失败。
		} else {
			// Only the first target decides the message. Example: target 20 with 17 collected
			// gives 3 remaining and a rate of 0.85, so the close message shows. Target 5 with 4
			// collected leaves 1 remaining, which is also close.
			int remainingCount = targets [0].targetCount - targets [0].collectCount;
			float rate = targets [0].collectCount * 1.0f / targets [0].targetCount;
			if (remainingCount <= 1 || rate >= 0.85f) {
				failedDescriptionText.text = "So close! You'll pass it next time!";//差点就过关了,再接再厉!
			}
			else{
				failedDescriptionText.text = "Oh bad luck! Keep trying!";//哎呀!这么差?再来再来!
			}
		}

		infinityLifeIcon.SetActive (DBHandler.instance.CheckUnlimitedLife ());
		limitedLifeIcon.SetActive (!DBHandler.instance.CheckUnlimitedLife ());

		mAnimator.SetBool (mIsShowHash, true);
		mFBTopListScript.Show( RamData.level );
	}

	public override void Back ()
	{
		RamData.enterSelectLevel=EnterSelectLevel.None;
		mAnimator.SetBool (mIsShowHash, false);
		StartCoroutine (Delay ());
	}

	public void OnCloseClicked() {
		AudioManager.instance.PlayButtonSound ();
		RamData.enterSelectLevel=EnterSelectLevel.None;
		mAnimator.SetBool (mIsShowHash, false);
		StartCoroutine (Delay ());
	}

	public void OnRetryClicked() {
		AudioManager.instance.PlayButtonSound ();
		RamData.enterSelectLevel=EnterSelectLevel.Retry;
		mAnimator.SetBool (mIsShowHash, false);
		StartCoroutine (Delay ());
	}

	/// <summary>
	/// This is the shared exit path. The 0.5 s wait gives the hide animation time to play. Clearing
	/// the stack and the name lets panels open again in the next scene.
	/// </summary>
	IEnumerator Delay() {
		AdManager.instance.ShowInterstitial (); 

		yield return new WaitForSeconds (0.5f);
		PopPanel.mPopPanels.Clear ();
		PopPanel.m_strCurPopPanelName = string.Empty;
		Application.LoadLevel ("SelectLevelScene");
	}
}
