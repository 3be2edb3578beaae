/*
 * Shows a per-level Facebook leaderboard in a horizontal scroll strip. Show caches the logged-in
 * and logged-out parts, registers for login, logout, avatar and score-sync notifications, and
 * builds the ranking. RankForLevel merges friends' scores for the level with the user's own score,
 * sorts them from highest down, and lays out one row per entry plus an invite button. Avatar
 * notifications later fill in pictures by matching the row order.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;

public class FBTopListScript : MonoBehaviour {
	
	public GameObject RankItemPrefab;
	
	public RectTransform scrollContent;
	
	GameObject mNotLoginPart;
	
	GameObject mHasLoginPart;
	
	GameObject mInviteLongGo;
	
	/// <summary>
	/// Entries in the same order as the rows built under scrollContent.
	/// </summary>
	List<RankInfo> mRankInfoList = new List<RankInfo>();
	
	int mLevelNum;
	
	/// <summary>
	/// Show must run before any notification handler, since the handlers use the parts cached here.
	/// </summary>
	public  void Show(int levelNum) {
		mNotLoginPart = transform.Find ("NotLogin").gameObject;
		mHasLoginPart = transform.Find ("HasLogin").gameObject;
		
		Button fbloginButton = mNotLoginPart.transform.Find ("FBLoginButton").GetComponent<Button>();
		fbloginButton.onClick.AddListener (() => {
			OnFBClicked();
		});
		
		NotificationCenter.defaultCenter.AddObserver (this, "OnFBLoginNotifictation");
		NotificationCenter.defaultCenter.AddObserver (this, "OnFBLogoutNotifictation");
		NotificationCenter.defaultCenter.AddObserver (this, "OnAvatarNotifictation");
		NotificationCenter.defaultCenter.AddObserver (this, "OnSynScoreSuccessNotifictation");
		
		
		
		
		mNotLoginPart.SetActive (!FB.IsLoggedIn);
		mHasLoginPart.SetActive (FB.IsLoggedIn);
		
		mLevelNum = levelNum;
		RankForLevel ();
	}
	
	void RankForLevel()
	{
		// Nothing is built without a login and a known user id.
		if (!FB.IsLoggedIn || FBHandler.instance.user.userId == null) {
			return;
		}
		
		mRankInfoList.Clear ();
		// Old rows and the long invite are destroyed so a rebuild after a score sync does not
		// duplicate them.
		foreach (Transform child in scrollContent) {
			GameObject.Destroy(child.gameObject);
		}
		if (mInviteLongGo != null) {
			GameObject.Destroy(mInviteLongGo);
		}

		foreach (var item in SynDataHandler.instance.friendScores) {
			string fbid = item.Key;
			List<int> scores = item.Value;

			// A friend is ranked only if their score list reaches this level; for example level 3
			// needs at least 3 scores and uses scores[2].
			if (scores.Count >= mLevelNum) {
				RankInfo rankInfo = new RankInfo();
				rankInfo.fbid = fbid;
				rankInfo.score = scores [mLevelNum - 1];

				mRankInfoList.Add (rankInfo);
			}
		}

		// The user's own score is added only for a level they have passed.
		if (DBHandler.instance.GetMaxPassedLevel () >= mLevelNum) {
			RankInfo rankInfo = new RankInfo ();
			rankInfo.fbid = FBHandler.instance.user.userId;
			rankInfo.score = DBHandler.instance.GetScore (mLevelNum);
			
			mRankInfoList.Add (rankInfo);
		}

		mRankInfoList.Sort ( (s1, s2) => {
			return s2.score.CompareTo(s1.score);
		});

		// With no entries, a long invite button is placed on the logged-in part instead of the
		// strip.
		if (mRankInfoList.Count <= 0) {
			GameObject itemGo = GameObject.Instantiate (Resources.Load<GameObject> ("prefabs/UI/RankInviteLong"));

			Button itemButton = itemGo.GetComponent<Button>();
			itemButton.onClick.AddListener (() => {
				OnInviteClicked();
			});
			itemGo.transform.SetParent(mHasLoginPart.transform, false);
			mInviteLongGo = itemGo;
			return;
		}

		// Each row is 200 wide plus 200 of room for the short invite; for example 4 rows give a
		// width of 1000, rows at x 0 to 600, and the invite at 810.
		scrollContent.sizeDelta = new Vector2 (mRankInfoList.Count * 200 + 200, scrollContent.sizeDelta.y);
		for (int i = 0; i < mRankInfoList.Count; i++) {
			RankInfo rankInfo = mRankInfoList [i];
			string fbId = rankInfo.fbid;
			RectTransform itemRect = GameObject.Instantiate (RankItemPrefab).GetComponent<RectTransform>();
			itemRect.SetParent (scrollContent, false);
			itemRect.anchoredPosition = new Vector2 (200 * i, -57f);

			RawImage avatarImage = itemRect.Find ("Avatar").GetComponent<RawImage>();
			Text rankText = itemRect.Find ("RankNumber").GetComponent<Text>();
			Text nameText = itemRect.Find ("FBName").GetComponent<Text>();
			Text scoreText = itemRect.Find ("Score").GetComponent<Text>();

			rankText.text = (i + 1).ToString();
			scoreText.text = rankInfo.score.ToString();
			// Every ranked id other than the user's own is looked up in friends, so it has to be a
			// key there.
			FBUser user = (fbId == FBHandler.instance.user.userId ? FBHandler.instance.user : FBHandler.instance.friends[fbId]);
			// Until a picture arrives the avatar is left empty; OnAvatarNotifictation fills it in
			// later.
			avatarImage.texture = FBHandler.instance.avatars.ContainsKey(fbId)? FBHandler.instance.avatars[fbId]: null;
			nameText.text = user.name;

		}

		GameObject itemGo2 = GameObject.Instantiate (Resources.Load<GameObject> ("prefabs/UI/RankInviteShort"));
		RectTransform itemRect2 = itemGo2.GetComponent<RectTransform> ();
		itemRect2.anchoredPosition = new Vector2 (200 * mRankInfoList.Count + 10, -5f);
		Button itemButton2 = itemGo2.GetComponent<Button>();
		itemButton2.onClick.AddListener (() => {
			OnInviteClicked();
		});
		itemGo2.transform.SetParent (scrollContent, false);

	}
	
	public void OnSynScoreSuccessNotifictation()
	{
		RankForLevel ();
	}
	
	public void OnAvatarNotifictation(NotificationCenter.Notification notification) {
		string fbId = (string) notification.data["id"];
		
		for (int i = 0; i < mRankInfoList.Count; i++) {
			RankInfo rankInfo = mRankInfoList [i];
			if(rankInfo.fbid == fbId)
			{
				// The entry index is used as the child index, relying on rows being added in list
				// order.
				Transform child = scrollContent.GetChild(i);
				RawImage avatarImage = child.Find ("Avatar").GetComponent<RawImage>();
				FBUser user = (fbId == FBHandler.instance.user.userId ? FBHandler.instance.user : FBHandler.instance.friends[fbId]);
				avatarImage.texture = FBHandler.instance.avatars.ContainsKey(fbId)? FBHandler.instance.avatars[fbId]: null;
				break;
			}
		}
		
	}
	
	public void OnFBLoginNotifictation() {
		// Only the parts are switched here; the ranking is rebuilt when a score sync notification
		// arrives.
		mNotLoginPart.SetActive (!FB.IsLoggedIn);
		mHasLoginPart.SetActive (FB.IsLoggedIn);
		
	}
	
	public void OnFBLogoutNotifictation() {
		mNotLoginPart.SetActive (true);
		mHasLoginPart.SetActive (false);
	}
	
	public void Hide() {
		NotificationCenter.defaultCenter.RemoveObserver (this);
	}
	
	public void OnFBClicked() {
		AudioManager.instance.PlayButtonSound();
		FBHandler.instance.Login ();
	}
	
	void OnDestroy() {
		Debug.Log ("FBTopList OnDestroy() ");
		// Observers are removed again on destroy, in case Hide was not called.
		NotificationCenter.defaultCenter.RemoveObserver (this);
	}
	
	public void OnInviteClicked() {
		AudioManager.instance.PlayButtonSound();
		if (!FB.IsLoggedIn) {
			// Without a login, inviting shows a login notice on the parent instead.
			NoticePanelScript.CreateAndShow(this.transform.parent, NoticeType.FbNeedLogin);
		}
		else {
			FBHandler.instance.AskForHeart();
		}

	}
	
	
}
