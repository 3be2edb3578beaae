/*
 * Shows the level-complete pop-up with the level title, score, leaderboard and star rating. The
 * factory creates the panel as the other pop-ups do. InitAndShow hides every star beyond the
 * earned count, then PlayStarsAnimation starts one delayed coroutine per earned star, which plays
 * a sound and triggers that star's show animation. Next and Back hide the panel, show an
 * interstitial ad and, after half a second, load the level select scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompleteScript : PopPanel {
	public static void CreateAndShow(Transform parent, int starCount, int score) {
		if (PopPanel.m_strCurPopPanelName == "LevelComplete")
			return;
		PopPanel.m_strCurPopPanelName = "LevelComplete";

		AudioManager.instance.PlayWinSound ();

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "LevelCompletePanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/LevelCompletePanel"));
		}

		Transform realParent = parent;
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		LevelCompleteScript sc = go.GetComponent<LevelCompleteScript> ();
		sc.InitAndShow(starCount, score);
	}

	public Transform starsContainer;
	public Text levelTitle;
	public Text scoreText;

	FBTopListScript mFBTopListScript;
	int mStarCount;

	void InitAndShow(int starCount, int score) {
		base.InitAndShow ();

		mFBTopListScript = GetComponentInChildren<FBTopListScript>();
		mFBTopListScript.Show (RamData.level);
		levelTitle.text = string.Format ("Level {0}", RamData.level);
		// SetStarsCount reads its argument, but PlayStarsAnimation reads mStarCount, so the field
		// must be set before the animation starts.
		SetStarsCount (starCount);
		scoreText.text = score.ToString ();
		mStarCount = starCount;

		PlayStarsAnimation ();
	}

	void PlayStarsAnimation(){
		for (int i = 0; i < starsContainer.childCount; i++) {
			if ( i<mStarCount ) {
				StartCoroutine (DelayShowStar ( i ));
			}
		}
	}

	IEnumerator DelayShowStar(int index){
		// Stars pop in one after another: index 0 waits 0.3 s, index 1 waits 0.65 s and index 2
		// waits 1.0 s. The sound call gets the 1-based star number.
		yield return new WaitForSeconds (index*0.35f+0.3f);
		AudioManager.instance.PlayLevelCompleteStar (index+1);
		RectTransform starTransform = (RectTransform)starsContainer.GetChild (index);
		Animator animator = starTransform.GetComponent<Animator> ();
		animator.SetBool (mIsShowHash, true);
	}

	public override void Back ()
	{
		mAnimator.SetBool (mIsShowHash, false);
		StartCoroutine (DelayNext ());
	}
	public void OnNextClicked() {
		AudioManager.instance.PlayButtonSound();
		mAnimator.SetBool (mIsShowHash, false);
		StartCoroutine (DelayNext ());
	}

	IEnumerator DelayNext() {
		AdManager.instance.ShowInterstitial ();

		yield return new WaitForSeconds (0.5f);
		PopPanel.mPopPanels.Clear ();
		Application.LoadLevel ("SelectLevelScene");
	}

	public void OnShareClicked() {
		Application.LoadLevel ("GameScene");
	}

	public void SetStarsCount( int count ) {
		for (int i = 0; i < starsContainer.transform.childCount; i++) {
			Transform item=starsContainer.transform.GetChild (i);
			// Children beyond count are hidden, and a count above the child count shows all of
			// them.
			item.gameObject.SetActive (i<count);
		}
	}
}
