/*
 * Level-start pop-up reached through a chain of gates in CreateAndShow: nothing while
 * DBHandler.runNormalFlag is false, the daily bonus if unclaimed, a notice past
 * Config.MAX_LEVEL_COUNT, and the rating prompt when due; only then the start panel itself.
 * InitAndShow sets the level title, hides the stars, fills the Facebook top list and describes the
 * first target. Starting charges a life unless life is unlimited, records the previous star count
 * in RamData and loads GameScene.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.UI;

public class StartPanelScript : PopPanel {

	public GameObject starsContainer;
	public Text levelTitle;
	public Text targetDescription;
	public Image targetImage;

	FBTopListScript mFBTopListScript;

	int mLevel;

	public static void CreateAndShow(Transform parent, List<TargetInfo> targets, int level) {
		if (!DBHandler.instance.runNormalFlag) {
			return;
		}
		if (DBHandler.instance.dailyReward == false) {
			DailyBonusScript.CreateAndShow(parent);
			return;
		}
		if (level > Config.MAX_LEVEL_COUNT) {
			NoticePanelScript.CreateAndShow(parent, NoticeType.MaxLevel);
			return;
		}
		// The rating prompt is due when the game is unrated, rateBonus is not -1, the level has
		// reached ratePopStartLevel and at least 129600 seconds have passed since ratePopSecond,
		// which RatePanelScript resets each time it shows.
		if (!DBHandler.instance.rated && DBHandler.instance.rateBonus != -1 && level >= DBHandler.instance.ratePopStartLevel && Util.GetSecondNow() - DBHandler.instance.ratePopSecond >= 129600) {
			RatePanelScript.CreateAndShow(parent);
			return;
		}
		// The duplicate check comes after the gates, so a gate opens its own panel and returns
		// instead of this one.
		if (PopPanel.m_strCurPopPanelName == "StartPanel")
			return;
		PopPanel.m_strCurPopPanelName = "StartPanel";
		GameObject go = PopPanelCache.getCachePopPanelGO("StartPanel");
		GameObject panelGo = null;
		if (go != null) {
			panelGo = Instantiate(go);
		} else {
			panelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/StartPanel"));
		}
		Transform targetParent = parent;
		Transform t = parent.Find("popPanelCanvas");
		if (t != null) {
			targetParent = t;
		}
		panelGo.transform.SetParent(targetParent, false);
	 	StartPanelScript p = panelGo.GetComponent<StartPanelScript>();
		p.mLevel = level;
		p.InitAndShow(targets);
	}

	protected void InitAndShow(List<TargetInfo> targets) {
		base.InitAndShow();
		
		mFBTopListScript = GetComponentInChildren<FBTopListScript>();
		
		levelTitle.text = string.Format("Level {0}", mLevel);
		// All stars start hidden; SetStarsCount(n) shows the first n children.
		SetStarsCount(0);
		mFBTopListScript.Show(mLevel);

		string target = targets[0].key;
		int _count = targets[0].targetCount;
		string path = targets[0].targetImagePath;
		targetImage.sprite = Resources.Load<Sprite>(path);
		if (target == "jam") {
			targetDescription.text = ("Spread the jam everywhere!");
		} else if (target == "bear") {
			targetDescription.text = ("Break the ice to find the rabbits!");
		} else if (target == "nut1") {
			targetDescription.text = ("Get the bear above the candy string!");
		} else if (target == "elemBear") {
			targetDescription.text = ("Save the bears");
		} else if (target == "bottle") {
			targetDescription.text = ("Pop the bottles!");
		} else if (target == "blackcoc" || target == "coc") {
			targetDescription.text = ("Remove the chocolates!");
		} else {
			targetDescription.text = (string.Format("Collect {0} this kind of gummies", _count));
		}
	}

	public void OnStartClicked() {
		if (!DBHandler.instance.CheckUnlimitedLife()) {
			DBHandler.instance.ReduceOneLife();
		}

		RamData.level = mLevel;

		int star = DBHandler.instance.GetScore(mLevel);
		// The stored score for the level is converted to a star count for the game scene.
		RamData.lastBestStarCount = LevelDropParamLoader.getInstance().getStarByScore(mLevel, star);

		popPanels.Clear();
		// Clearing the current name lets pop-ups open again once the scene has loaded.
		m_strCurPopPanelName = string.Empty;

		Application.LoadLevel("GameScene");

		AudioManager.instance.PlayButtonSound();
		AudioManager.instance.PlayInGameMusic();
	}

	public void OnCloseClicked() {
		HideAndDestroy();

		AudioManager.instance.PlayButtonSound();
	}

	public void SetStarsCount(int count) {
		for (int i = 0; i < starsContainer.transform.childCount; i++) {
			Transform child = starsContainer.transform.GetChild(i);
			// E.g. count 2 with three children shows the first two; a count above the child count
			// shows all of them.
			child.gameObject.SetActive((i < count));
		}
	}
}
