/*
 * Drives the level-select map. On Start it clones template level buttons into the live container,
 * locks or grays them from saved progress, restores or centers the scroll, places the player's and
 * friends' avatars, and replays unlock or star animations depending on how the map was entered.
 * Progress, gems, lives and audio flags come from DBHandler and Facebook data from FBHandler, and
 * the HUD is refreshed by named notifications and two once-a-second coroutines. A pass-level entry
 * chains PlayPassLevelAnimation, PlayButtonStarAnimation, PlayMoveAvatarAnimation and
 * DelayShowStartAndEnableTouch, with touch blocked until the last one ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;

public class SelectLevelScript : MonoBehaviour
{
	/// <summary>
	/// Lifts an avatar 70 units above the anchored position of the level button it stands on.
	/// </summary>
	private static readonly Vector2 kAvatarOffset = new Vector2(0f, 70f);

	public Texture miceTexture;

	/// <summary>
	/// Holds one template button per level; Start caches their positions, clones them into
	/// levelsContainer and then destroys this container.
	/// </summary>
	public RectTransform tempLevelsContainer;
	public RectTransform levelsContainer;
	public RectTransform avatarsContainer;

	public GameObject avatarPrefab;
	public RectTransform selfAvatarRectTransform;

	public RectTransform scrollContent;

	public ParticleSystem newLevelParticle;
	public RectTransform currentLevelEffect;

	public GameObject watchVideoGameObject;
	public GameObject feedBackGameObject;

	public RectTransform m_trClimbButton;					//고산 설정버튼
	public Text m_ClimbCountDownText;							//고산 남은 시기 표시

	/// <summary>
	/// Read once a second by updateClimbCountDown, which hides the climb button when this time has
	/// passed.
	/// </summary>
	private System.DateTime m_curClimbEndTime;			//고산 종료시간

	public Sprite soundOffSprite;
	public Sprite musicOffSprite;

	Text mGemCountText;
	Text mHeartCountText;
	GameObject mInfinityLogo;
	Text mHeartCountDownText;
	Text mMessageCountText;
	GameObject mSettingContainer;
	Animator mSettingAnimator;
	Button mSettingButton;
	Button mInfoButton;
	Button mMusicButton;
	Button mSoundButton;
	GraphicRaycaster mGraphicRaycaster;

	Material mNormalMaterial;
	Material mGrayMaterial;

	/// <summary>
	/// Friend avatar objects keyed by Facebook user id, so avatar downloads and logout can find
	/// them to update or destroy.
	/// </summary>
	private Dictionary<string, RectTransform> mFriendAvatarDict = new Dictionary<string, RectTransform>();
	/// <summary>
	/// Anchored position of each level button, index 0 for level 1; maxPassedLevel is used directly
	/// as an index, so it picks the newest unlocked level, where the player's avatar stands.
	/// </summary>
	private List<Vector2> mLevelsPosition = new List<Vector2>();

	/// <summary>
	/// The "isShow" Animator bool is hashed once and shared by Update, OnSettingClicked and
	/// OnInfoClicked.
	/// </summary>
	private int mIsShowHash = Animator.StringToHash("isShow");

	/// <summary>
	/// Static so it outlives the scene: OnDestroy stores the scroll offset and
	/// SetSelfAvatarAndMapPos restores it on the next load; it stays null until the map has been
	/// left once.
	/// </summary>
	static Vector2? mScrollContentPosition = null;	

	void Awake()
	{
		// Resets the editor and climb flags on every map load and loads the two materials that
		// mark unlocked and locked level buttons.
		Config.EDITOR_FLAG = false;
		mNormalMaterial = Resources.Load<Material>("Materials/ui_default");
		mGrayMaterial = Resources.Load<Material>("Materials/ui_gray");

		RamData.m_bClimbFlag = false;
	}

	void Start()
	{
		// These lookups go by object name, so each named object must exist and be active in the
		// scene, or the GetComponent calls on the results throw.
		mGemCountText = GameObject.Find("GemCountText").GetComponent<Text>();
		mHeartCountText = GameObject.Find("HeartCountText").GetComponent<Text>();
		mInfinityLogo = GameObject.Find("InfinityLogo");
		mHeartCountDownText = GameObject.Find("HeartCountDownText").GetComponent<Text>();
		mMessageCountText = GameObject.Find("MessageCountText").GetComponent<Text>();
		mSettingContainer = GameObject.Find("SettingContainer");
		mSettingAnimator = mSettingContainer.GetComponent<Animator>();
		mSettingAnimator.enabled = true;
		mSettingButton = GameObject.Find("Button_setting").GetComponent<Button>();
		mInfoButton = GameObject.Find("Button_info").GetComponent<Button>();
		mMusicButton = GameObject.Find("Button_music").GetComponent<Button>();
		mSoundButton = GameObject.Find("Button_sound").GetComponent<Button>();

		// A null overrideSprite shows the button's normal sprite; the off sprite replaces it while
		// the setting is off.
		mMusicButton.image.overrideSprite = DBHandler.instance.musicOn == true ? null : musicOffSprite;
		mSoundButton.image.overrideSprite = DBHandler.instance.soundOn == true ? null : soundOffSprite;

		mGraphicRaycaster = gameObject.GetComponent<GraphicRaycaster>();

		mGemCountText.text = DBHandler.instance.GetGemCount() + "";
		// The message badge is hidden when there are no messages.
		mMessageCountText.transform.parent.gameObject.SetActive(FBHandler.instance.messages.Count == 0 ? false : true);
		mMessageCountText.text = FBHandler.instance.messages.Count + "";
		// The video button shows only when a video is allowed and already loaded; if allowed but
		// not yet loaded a load is requested, and OnVideoLoadEventNotifycation checks the same
		// condition again.
		watchVideoGameObject.SetActive(DBHandler.instance.CanWatchVideo() && AdManager.instance.rewardVideoLoaded);
		feedBackGameObject.SetActive(DBHandler.instance.ShowFeedbackBtn());
		if (DBHandler.instance.CanWatchVideo() && !AdManager.instance.rewardVideoLoaded)
		{
			AdManager.instance.RequestRewardBasedVideo();
		}

		// Each button's look follows maxPassedLevel: indexes above it are locked, the index equal
		// to it is the current level, and lower indexes show their stars.
		int maxPassedLevel = DBHandler.instance.GetMaxPassedLevel();
		// Runs Config.MAX_LEVEL_COUNT + 1 times, so the template container needs at least that
		// many children, in level order.
		for (int i = 0; i <= Config.MAX_LEVEL_COUNT; i++)
		{
			RectTransform levelRectTransform = (RectTransform)tempLevelsContainer.GetChild(i);
			mLevelsPosition.Add(levelRectTransform.anchoredPosition);
			RectTransform newLevelRectTransform = Instantiate(tempLevelsContainer.GetChild(i).GetComponent<RectTransform>());
			newLevelRectTransform.anchoredPosition = levelRectTransform.anchoredPosition;
			newLevelRectTransform.SetParent(levelsContainer, false);

			Button button = newLevelRectTransform.GetComponent<Button>();
			Image levelButtonImage = newLevelRectTransform.GetComponent<Image>();
			// The closure captures this iteration's button; OnLevelClicked turns it back into a
			// level number by its position among the buttons in levelsContainer.
			button.onClick.AddListener(() =>
			{
				OnLevelClicked(button);
			});

			Text levelText = newLevelRectTransform.Find("LevelText").GetComponent<Text>();
			GameObject starsContainer = newLevelRectTransform.Find("StarsContainer").gameObject;

			if (i > maxPassedLevel)
			{
				levelButtonImage.material = mGrayMaterial;
				// Locked levels are gray; outside release builds their buttons stay enabled.
				button.enabled = !Config.RELEASE_VERSION;
			}
			else
			{
				// Right after a pass the new level is drawn gray but clickable;
				// PlayMoveAvatarAnimation swaps in the normal material when the avatar arrives.
				if (RamData.enterSelectLevel == EnterSelectLevel.PassNewLevel && i == maxPassedLevel)
				{
					levelButtonImage.material = mGrayMaterial;
					button.enabled = true;
				}
				else
				{
					levelButtonImage.material = mNormalMaterial;
					button.enabled = true;

					// Scores and stars are keyed by 1-based level numbers, hence i + 1.
					int score = DBHandler.instance.GetScore((i + 1));
					int star = LevelDropParamLoader.getInstance().getStarByScore((i + 1), score);
					// The level just passed keeps its new stars hidden for PlayButtonStarAnimation.
					if ((i + 1) == RamData.level && (RamData.enterSelectLevel == EnterSelectLevel.PassNewLevel || RamData.enterSelectLevel == EnterSelectLevel.MoreStars))
					{
						star = System.Math.Min(star, RamData.lastBestStarCount);
					}
					// Shows the first star children only; e.g. star 2 turns on children 0 and 1
					// and hides child 2.
					for (int j = 0; j < 3; j++)
					{
						starsContainer.transform.GetChild(j).gameObject.SetActive(star > j);
					}
				}
			}

			levelText.text = (i + 1).ToString();
		}
		// The templates are no longer needed once their positions are cached and the buttons
		// cloned.
		Destroy(tempLevelsContainer.gameObject);

		if (FB.IsLoggedIn)
		{
			FBHandler.instance.CheckIncomingMessage();
		}

		// Avatars and scroll are placed before any entry animation, which then moves the self
		// avatar from these positions.
		SetFriendsAvatar();
		SetSelfAvatarAndMapPos();
		// The entry mode picks the follow-up: PassNewLevel runs the full unlock sequence,
		// MoreStars only pops in the new stars of the replayed level, and Retry reopens that
		// level's start panel or the refill panel.
		if (RamData.enterSelectLevel == EnterSelectLevel.PassNewLevel)
		{
			PlayPassLevelAnimation();
		}
		else if (RamData.enterSelectLevel == EnterSelectLevel.MoreStars)
		{
			int score = DBHandler.instance.GetScore(RamData.level);
			int star = LevelDropParamLoader.getInstance().getStarByScore(RamData.level, score);
			PlayButtonStarAnimation(star);
		}
		else if (RamData.enterSelectLevel == EnterSelectLevel.Retry)
		{
			int lifeCount = DBHandler.instance.GetLifeInfo().lifeCount;
			// A retry with no lives, and none unlimited, opens the refill panel instead of the start
			// panel.
			if (lifeCount <= 0 && !DBHandler.instance.CheckUnlimitedLife())
			{
				RefillHeartScript.CreateAndShow(transform);
			}
			else
			{
				List<TargetInfo> targetInfos = LevelTargetInfoLoader.getInstance().getLevelTargetParams(RamData.level);
				StartPanelScript.CreateAndShow(transform, targetInfos, RamData.level);
			}
		}

		// Mute flags are applied before the map music starts so a muted player hears nothing.
		AudioManager.instance.SetMusicMute(!DBHandler.instance.musicOn);
		AudioManager.instance.SetSoundMute(!DBHandler.instance.soundOn);
		AudioManager.instance.PlayMapMusic();

		// Observers are registered by method name, so these strings must match the public handler
		// names below; OnDestroy removes them all at once.
		NotificationCenter.defaultCenter.AddObserver(this, "OnFBLoginNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnFBLogoutNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnAvatarNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnPurchaseDoneNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnSynScoreSuccessNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnMessageNotifictation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnWatchVideoDoneNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnVideoLoadEventNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnFeedbackRewardNotifycation");
		NotificationCenter.defaultCenter.AddObserver(this, "OnRatedNotifycation");

		//effectCached 초기화
		if( !EffectCache.m_bInitedFlag )
		{
			// Both caches are built under the object named "DontDestroy" and guarded by their init
			// flags, so later map loads skip building them.
			GameObject pParentObj = GameObject.Find("DontDestroy");	
			EffectCache.createEffectCache(pParentObj.transform);			
		}		
		//popPanelCached 초기화
        if (!PopPanelCache.m_bInitedFlag)
        {
            GameObject pParentObj = GameObject.Find("DontDestroy");
            PopPanelCache.createPopPanelCache(pParentObj.transform);
        }		

		//lifeInfo,CountDownText 업데이트
		StartCoroutine(updateLifeInfo());

		//고산UI 셋팅
		bool bClimbEnableFlag = DBHandler.instance.isClimbEnable();
		// The climb button and its countdown appear only while climbing is enabled.
		if( bClimbEnableFlag )
		{
			m_trClimbButton.gameObject.SetActive( true );
			string strCurClimbTime = DBHandler.instance.getClimbCurTimeStr();									//고산 설정 당시시간
			// DateTime.Parse reads the stored string in the current culture's format.
			System.DateTime curClimTime = System.DateTime.Parse( strCurClimbTime );
			m_curClimbEndTime = curClimTime.AddDays(3);		//고산 종료시간 = 설정당시시간 + 3일

			StartCoroutine( updateClimbCountDown() );
		}
		else
		{
			m_trClimbButton.gameObject.SetActive( false );
		}
    }

	/// <summary>
	/// Runs once a second until the climb ends. While two or one full days remain beyond the hours
	/// it shows "3 days left" or "2 days left", and in the last day HH:MM:SS; e.g. 1 day 5 hours
	/// left gives "2 days left", 5 h 3 min 9 s gives "05:03:09". After the end time the components
	/// turn negative, the button is hidden and the loop stops.
	/// </summary>
	IEnumerator updateClimbCountDown()
	{
		bool bFlag = false;
		while(true)
		{
			System.DateTime nowTime = System.DateTime.Now;
			System.TimeSpan timeSpan = m_curClimbEndTime - nowTime;
	        if (timeSpan.Days < 0 || timeSpan.Hours < 0 || timeSpan.Minutes < 0 || timeSpan.Seconds < 0)
	        {
				m_trClimbButton.gameObject.SetActive(false);
				bFlag = true;
				break;
	        }

	        string strInfo = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
			if(timeSpan.Days == 2)
				strInfo = "3 days left";
			else if(timeSpan.Days == 1)
				strInfo = "2 days left";
	        m_ClimbCountDownText.text = strInfo;

			yield return new WaitForSeconds(1.0f);
		}

		if(bFlag == true)
			yield break;
	}

	/// <summary>
	/// Refreshes the hearts HUD once a second for as long as the map lives. With unlimited lives
	/// the count is swapped for the infinity logo and the time left is shown; otherwise the count
	/// is shown with "FULL" or the minutes:seconds until the next heart, Config.LIFE_INCREASE_SEC
	/// minus recoverSec; e.g. 125 s left gives "2:05".
	/// </summary>
	IEnumerator updateLifeInfo()
	{
		while (true)
		{
			LifeInfo lifeInfo = DBHandler.instance.GetLifeInfo();
			if (DBHandler.instance.CheckUnlimitedLife())
			{
				mHeartCountText.gameObject.SetActive(false);
				mInfinityLogo.SetActive(true);

				int sec = DBHandler.instance.GetUnlimitedLifeSec();
				// sec / 60 - sec / 3600 * 60 is the minutes within the current hour; e.g. 3725 s
				// gives 1, 62 - 60 = 2 and 5, shown as "1:02:05".
				mHeartCountDownText.text = string.Format("{0}:{1:00}:{2:00}", sec / 3600, sec / 60 - sec / 3600 * 60, sec % 60);
			}
			else
			{
				mHeartCountText.gameObject.SetActive(true);
				mInfinityLogo.SetActive(false);

				mHeartCountText.text = lifeInfo.lifeCount.ToString();
				if (lifeInfo.maxLifeCount == lifeInfo.lifeCount)
				{
					mHeartCountDownText.text = "FULL";
				}
				else
				{
					mHeartCountDownText.text = string.Format("{0}:{1:00}", (Config.LIFE_INCREASE_SEC - lifeInfo.recoverSec) / 60, (Config.LIFE_INCREASE_SEC - lifeInfo.recoverSec) % 60);
				}
			}
			
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// While the settings panel is in its ShowSetting state and a mouse button or a single touch is
	/// held, the pointer is raycast: a hit on the settings button or on any panel item other than
	/// the info button keeps the panel open, anything else closes it, so pressing outside the panel
	/// hides it.
	/// </summary>
	void Update()
	{		
        if (Input.GetMouseButton(0) || Input.touchCount == 1)
        {
            if( mSettingAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowSetting")==true )
	        {
	            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
                if (Input.GetMouseButton(0))
                {
                    eventDataCurrentPosition.position = Input.mousePosition;
                }
                else
                {
                    eventDataCurrentPosition.position = Input.touches[0].position;
                }
	            List<RaycastResult> results = new List<RaycastResult>();
	            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
	            
	            bool isShow2 = true;
	            foreach(RaycastResult result in results)
	            {
	                // && binds before ||, so this reads (child of the panel and not the info
	                // button) or the settings button itself.
	                if(result.gameObject.transform.parent.gameObject == mSettingContainer && result.gameObject != mInfoButton.gameObject
	                    || result.gameObject == mSettingButton.gameObject)
	                {                       
	                    isShow2 = false;
	                }
	            }
	            
	            mSettingAnimator.SetBool(mIsShowHash, !isShow2);

	        }	

		}
		
		// Escape, which Unity also raises for the Android back key, backs out of the top pop
		// panel, or asks to quit when none is open.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (PopPanel.popPanels.Count > 0)
			{
				PopPanel popPanel = PopPanel.popPanels.Peek();
				popPanel.Back();
			}
			else
			{
			    NoticePanelScript.CreateAndShow(transform, NoticeType.QuitGame);
			}
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
	}

	void OnDestroy()
	{
		Debug.Log("selectLevel OnDestroy() ");
		NotificationCenter.defaultCenter.RemoveObserver(this);

		// Saved here so a reload of the map, such as the one in OnSynScoreSuccessNotifictation,
		// returns to the same scroll spot.
		mScrollContentPosition = scrollContent.anchoredPosition;
	}

	/// <summary>
	/// Scrolls the map and puts the self avatar and the current-level effect on the newest unlocked
	/// level.
	/// </summary>
	private void SetSelfAvatarAndMapPos()
	{
		int maxPassedLevel = DBHandler.instance.GetMaxPassedLevel();
		Vector2 pos = mLevelsPosition[maxPassedLevel];

		// A first visit or a just-passed level centers on that level; any other return restores
		// the saved scroll.
		if (mScrollContentPosition == null || RamData.enterSelectLevel == EnterSelectLevel.PassNewLevel)
		{
			// y is half the reference height minus the level's y, clamped to at most 0; e.g. with
			// a reference height of 1920 a level at y 700 gives 260, clamped to 0, and one at y
			// 3000 gives -2040.
			float y = MultiScreenScript.instance.referenceResolution.y / 2 - pos.y;
			if (y > 0f)
			{
				y = 0f;
			}
			scrollContent.anchoredPosition = new Vector2(0f, y);
		}
		else
		{
			scrollContent.anchoredPosition = mScrollContentPosition.Value;
		}

		selfAvatarRectTransform.anchoredPosition = mLevelsPosition[maxPassedLevel] + kAvatarOffset;
		// Drawn last among its siblings so it sits on top of them.
		selfAvatarRectTransform.SetAsLastSibling();
		RawImage avatarImage = selfAvatarRectTransform.Find("AvatarImage").GetComponent<RawImage>();
		string userId = FBHandler.instance.user.userId;
		// Without a logged-in user id the avatar image is left as it is.
		if (userId != null && userId != string.Empty)
		{
			avatarImage.texture = FBHandler.instance.avatars.ContainsKey(userId) ? FBHandler.instance.avatars[userId] : null;
		}
		currentLevelEffect.anchoredPosition = mLevelsPosition[maxPassedLevel];
	}

	void PlayPassLevelAnimation()
	{
		// Touch stays off until DelayShowStartAndEnableTouch ends the sequence, so no button can
		// be pressed mid-animation.
		mGraphicRaycaster.enabled = false;

		int maxPassedLevel = DBHandler.instance.GetMaxPassedLevel();
		// The avatar and effect start on the level just passed, index maxPassedLevel - 1, so this
		// needs maxPassedLevel of at least 1.
		selfAvatarRectTransform.anchoredPosition = mLevelsPosition[maxPassedLevel - 1] + kAvatarOffset;
		currentLevelEffect.anchoredPosition = mLevelsPosition[maxPassedLevel - 1];

		int score = DBHandler.instance.GetScore(RamData.level);
		int star = LevelDropParamLoader.getInstance().getStarByScore(RamData.level, score);
		PlayButtonStarAnimation(star);
	}

	/// <summary>
	/// Pops in the stars of RamData.level one at a time by calling itself from each tween's
	/// completion. Stars below lastBestStarCount show at once; the first hidden one is scaled from
	/// 0 to 1 over 0.4 s and the method returns. E.g. best 1, new 3: star 1 shows, star 2 tweens,
	/// the callback reruns and skips star 2, now active, to tween star 3, and the third run finds
	/// nothing hidden and falls through.
	/// </summary>
	private void PlayButtonStarAnimation(int star)
	{
		Transform levelButton = levelsContainer.GetChild(RamData.level - 1);
		Transform starsContainer = levelButton.Find("StarsContainer");
		// The container is activated first because the hidden-star check below uses
		// activeInHierarchy.
		starsContainer.gameObject.SetActive(true);
		for (int i = 0; i < star; i++)
		{
			RectTransform starContainer = (RectTransform)starsContainer.GetChild(i);
			if (i < RamData.lastBestStarCount)
			{
				starContainer.gameObject.SetActive(true);
			}
			else if (!starContainer.gameObject.activeInHierarchy)
			{
				starContainer.gameObject.SetActive(true);
				starContainer.localScale = new Vector3(0, 0, 0);
				LeanTween.scale(starContainer, new Vector3(1, 1, 1), 0.4f).setOnComplete(() =>
				{
					// The method returns right after starting the tween, so i is unchanged here
					// and i + 1 is the number of the star just shown.
					AudioManager.instance.PlaySelectMapStar(i + 1);
					PlayButtonStarAnimation(star);
				});

				return;
			}
		}

		// Only PassNewLevel continues to the avatar move; MoreStars ends after the last star.
		if (RamData.enterSelectLevel == EnterSelectLevel.PassNewLevel)
		{
			PlayMoveAvatarAnimation();
		}
	}

	/// <summary>
	/// Moves the avatar by the offset between the previous and the new level positions over 0.6 s
	/// after a 0.1 s delay. On arrival the new level gets the normal material and an enabled
	/// button, the effect and particles move there, and after 0.75 s its start panel opens;
	/// maxPassedLevel + 1 is the 1-based number of index maxPassedLevel.
	/// </summary>
	private void PlayMoveAvatarAnimation()
	{
		int maxPassedLevel = DBHandler.instance.GetMaxPassedLevel();
		Vector2 offset = mLevelsPosition[maxPassedLevel] - mLevelsPosition[maxPassedLevel - 1];
		Vector3 tarPos = selfAvatarRectTransform.anchoredPosition3D + new Vector3(offset.x, offset.y, 0);

		LeanTween.move(selfAvatarRectTransform, tarPos, 0.6f).setDelay(0.1f).setOnComplete(() =>
		{
			Transform levelButton = levelsContainer.GetChild(maxPassedLevel);
			Image levelButtonImage = levelButton.GetComponent<Image>();
			levelButtonImage.material = mNormalMaterial;
			Button button = levelButton.GetComponent<Button>();
			button.enabled = true;
			currentLevelEffect.anchoredPosition = mLevelsPosition[maxPassedLevel];
			newLevelParticle.gameObject.SetActive(true);
			newLevelParticle.Play();
			AudioManager.instance.PlayLevelUnlock();
			StartCoroutine(DelayShowStartAndEnableTouch(0.75f, maxPassedLevel + 1));
		});
	}

	/// <summary>
	/// Places one avatar per logged-in friend who has scores. A friend with n scores stands on
	/// index n, the level after their last one; e.g. 5 scores put them on level 6, and counts past
	/// the map are clamped to the last button. They sit 4 units left and 75 up, slightly apart from
	/// the self avatar's 70.
	/// </summary>
	private void SetFriendsAvatar()
	{
		if (!FB.IsLoggedIn)
		{
			return;
		}

		mFriendAvatarDict.Clear();
		Dictionary<string, List<int>> friendScores = SynDataHandler.instance.friendScores;
		foreach (KeyValuePair<string, List<int>> keyValuePair in friendScores)
		{
			string userId = keyValuePair.Key;
			List<int> scores = keyValuePair.Value;
			if (scores.Count <= 0)
			{
				continue;
			}

			RectTransform avatarRect = Instantiate(avatarPrefab).GetComponent<RectTransform>();
			avatarRect.SetParent(avatarsContainer, false);
			int index = scores.Count;
			if (index >= mLevelsPosition.Count)
			{
				index = mLevelsPosition.Count - 1;
			}
			Vector2 levelPosition = mLevelsPosition[index];
			avatarRect.anchoredPosition = new Vector2(levelPosition.x - 4, levelPosition.y + kAvatarOffset.y + 5);
			mFriendAvatarDict[userId] = avatarRect;

			// Pictures are set only for users in the friends dictionary; others keep the prefab's
			// image.
			if (FBHandler.instance.friends.ContainsKey(userId))
			{
				RawImage avatarImage = avatarRect.Find("AvatarImage").GetComponent<RawImage>();
				avatarImage.texture = FBHandler.instance.avatars.ContainsKey(userId) ? FBHandler.instance.avatars[userId] : null;
			}
		}
	}

	public void OnFBLoginNotifictation()
	{
	}

	public void OnFBLogoutNotifictation()
	{
		// Logout blanks the self picture and destroys every friend avatar, clearing the dictionary
		// with them.
		RawImage selfAvatarImage = selfAvatarRectTransform.Find("AvatarImage").GetComponent<RawImage>();
		selfAvatarImage.texture = null;
		foreach (KeyValuePair<string, RectTransform> keyValuePair in mFriendAvatarDict)
		{
			Destroy(keyValuePair.Value.gameObject);
		}
		mFriendAvatarDict.Clear();
	}

	public void OnAvatarNotifictation(NotificationCenter.Notification notification)
	{
		// The notification's "id" entry names the user whose picture changed; the self avatar is
		// checked first, and ids with no avatar on the map are ignored.
		string id = (string)notification.data["id"];
		if (id == FBHandler.instance.user.userId)
		{
			RawImage selfAvatarImage = selfAvatarRectTransform.Find("AvatarImage").GetComponent<RawImage>();
			selfAvatarImage.texture = FBHandler.instance.avatars.ContainsKey(id) ? FBHandler.instance.avatars[id] : null;
		}
		else if (mFriendAvatarDict.ContainsKey(id))
		{
			RectTransform rectTransform = mFriendAvatarDict[id];
			RawImage avatarImage = rectTransform.Find("AvatarImage").GetComponent<RawImage>();
			avatarImage.texture = FBHandler.instance.avatars.ContainsKey(id) ? FBHandler.instance.avatars[id] : null;
		}
	}

	public void OnPurchaseDoneNotifycation()
	{
		mGemCountText.text = DBHandler.instance.GetGemCount() + "";
	}

	public void OnMessageNotifictation()
	{
		mMessageCountText.transform.parent.gameObject.SetActive(FBHandler.instance.messages.Count == 0 ? false : true);
		mMessageCountText.text = FBHandler.instance.messages.Count + "";
	}

	public void OnSynScoreSuccessNotifictation()
	{
		// Resetting the entry mode makes the reloaded map neither replay animations nor open
		// panels; the scroll spot survives through mScrollContentPosition.
		RamData.enterSelectLevel = EnterSelectLevel.None;
		// The open panel goes with the scene, so the reloaded map must not think it still shows.
		PopPanel.mPopPanels.Clear();
		PopPanel.m_strCurPopPanelName = string.Empty;
		Application.LoadLevel("SelectLevelScene");
		Debug.Log("Application.LoadLevel(SelectLevelScene);");
	}

	public void OnWatchVideoDoneNotifycation()
	{
		// Rechecks the same condition Start used, since after a watched video either part may have
		// changed.
		watchVideoGameObject.SetActive(DBHandler.instance.CanWatchVideo() && AdManager.instance.rewardVideoLoaded);
	}

	public void OnVideoLoadEventNotifycation()
	{
		watchVideoGameObject.SetActive(DBHandler.instance.CanWatchVideo() && AdManager.instance.rewardVideoLoaded);
	}

	public void OnFeedbackRewardNotifycation()
	{
		feedBackGameObject.SetActive(DBHandler.instance.ShowFeedbackBtn());
	}

	/// <summary>
	/// Rating can change the gem count and whether the feedback button shows, so both are
	/// refreshed.
	/// </summary>
	public void OnRatedNotifycation()
	{
		mGemCountText.text = DBHandler.instance.GetGemCount() + "";
		feedBackGameObject.SetActive(DBHandler.instance.ShowFeedbackBtn());
	}

	/// <summary>
	/// The clicked button's index i among the Buttons under levelsContainer gives level i + 1,
	/// which holds while they are the level buttons in level order. Only a life count of exactly
	/// zero without unlimited lives opens the refill panel.
	/// </summary>
	void OnLevelClicked(Button sender)
	{
		AudioManager.instance.PlayButtonSound();

		Button[] buttons = levelsContainer.GetComponentsInChildren<Button>();
		for (int i = 0; i < buttons.Length; ++i)
		{
			if (sender == buttons[i])
			{
				int lifeCount = DBHandler.instance.GetLifeInfo().lifeCount;
				if (lifeCount == 0 && !DBHandler.instance.CheckUnlimitedLife())
				{
					RefillHeartScript.CreateAndShow(transform);
				}
				else
				{
					List<TargetInfo> targetInfos = LevelTargetInfoLoader.getInstance().getLevelTargetParams(i + 1);
					StartPanelScript.CreateAndShow(transform, targetInfos, i + 1);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Opens the given level's start panel after the delay and turns touch back on, ending the
	/// block set in PlayPassLevelAnimation.
	/// </summary>
	private IEnumerator DelayShowStartAndEnableTouch(float time, int level)
	{
		yield return new WaitForSeconds(time);
		List<TargetInfo> targetInfos = LevelTargetInfoLoader.getInstance().getLevelTargetParams(level);
		StartPanelScript.CreateAndShow(transform, targetInfos, level);
		mGraphicRaycaster.enabled = true;
	}

	public void OnSettingClicked()
	{
		// Flips the panel; Update may override the flag again while the pointer is held.
		bool isShow = mSettingAnimator.GetBool(mIsShowHash);
		mSettingAnimator.SetBool(mIsShowHash, !isShow);

		AudioManager.instance.PlayButtonSound();
	}

	public void OnSoundClicked()
	{
		// The stored flag is flipped first, then icon and mute follow it; the click sound plays
		// after the mute change, so it is silent when sound was just turned off.
		DBHandler.instance.soundOn = !DBHandler.instance.soundOn;
		mSoundButton.image.overrideSprite = DBHandler.instance.soundOn == true ? null : soundOffSprite;
		AudioManager.instance.SetSoundMute(!DBHandler.instance.soundOn);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnMusicClicked()
	{
		// Same order as OnSoundClicked, for the music flag and icon.
		DBHandler.instance.musicOn = !DBHandler.instance.musicOn;
		mMusicButton.image.overrideSprite = DBHandler.instance.musicOn == true ? null : musicOffSprite;
		AudioManager.instance.SetMusicMute(!DBHandler.instance.musicOn);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnAddGemClicked()
	{
		ShopScript.CreateAndShow(transform);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnAddHeartClicked()
	{
	}

	public void OnRefillHeartClicked()
	{
		RefillHeartScript.CreateAndShow(transform);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnMessageClicked()
	{
		SendMessagesScript.CreateAndShow(transform);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnInfoClicked()
	{
		// Closes the settings panel before the info panel opens over the map.
		mSettingAnimator.SetBool(mIsShowHash, false);
		InfoScript.CreateAndShow(transform);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnVideoClicked()
	{
		Debug.Log("OnVideoClicked");
		AdManager.instance.ShowRewardVideo();
	}

	public void OnFeedbackClicked()
	{
		RatePanelScript.CreateAndShow(transform);
	}
	
	public void OnClimbClicked()
	{
		// Start reads the entry mode on the next map load, so it is set to None here.
		RamData.enterSelectLevel = EnterSelectLevel.None;
		ClimbInfoScript.CreateAndShow(transform);
	}

	public void ClearData()
	{
		// Deletes every PlayerPrefs key for the app, not just this map's data.
		PlayerPrefs.DeleteAll();
	}
}
