/*
 * Runs the in-game HUD for one level. Awake finds the scene's UI objects by name, places the star
 * markers at the level's star thresholds, sets the level title, wires the booster buttons and
 * subscribes to item-count changes. Other game code then calls initTargetInfo before
 * InitTargetDividePosition, because the latter divides by the total count the former stores. As
 * play goes on it calls SetProgress, moveCount and SetCollectedCount. The armed booster lives in
 * mCurrentGameItemKey: OnGameItemClicked sets it, useGameItem consumes the item, and
 * CancelUseGameItem clears it. Update also cancels it on presses outside the item bar and tile
 * map.
 */
using UnityEngine;
using System.Collections;
using SODA;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameSceneUIScript : MonoBehaviour {

	/// <summary>
	/// Indexed by Util.getLevelTipIndex() in Awake, so that index must fall inside this array.
	/// </summary>
	public Sprite[]  m_tipSprites = new Sprite[4];

	public Image backImage;
	public Image useItemGrayImage;
	public GameObject targetPreview;
	public GameObject gameTargetPrefab;
	public GameObject targetContainer;
	public GameObject gameItemContainer;
	public GameObject musicBtnGameObject;
	public GameObject soundBtnGameObject;
	public Sprite  soundOffSprite;
	public Sprite musicOffSprite;
	public GameObject loadingUI;
	public Image tipImage;
	private Text mMoveCountText;
	private GameObject mStarsContainer;
	private Image mProgress;
	private Text mLevelTitle;
	private Button mMusicButton;
	private Button mSoundButton;
	private Image mTargetProgress;
	private GameObject mDivideContainer;
	private Button mSettingButton;
	private GameObject mSettingContainer;
	private Animator mSettingAnimator;
	/// <summary>
	/// Star thresholds as fractions of the score bar, written by InitStarPosition and compared in
	/// SetProgress.
	/// </summary>
	private float[] mStarsPercent = new float[3];
	/// <summary>
	/// Hashed once so Animator calls skip string lookups; isShow drives both the settings panel and
	/// each star, Done drives a target icon.
	/// </summary>
	private int mIsShowHash = Animator.StringToHash("isShow");
	private int mDoneHash = Animator.StringToHash("Done");

	/// <summary>
	/// Key of the armed booster, or null when none is armed.
	/// </summary>
	private string mCurrentGameItemKey;
	/// <summary>
	/// Target key to its icon instance under targetContainer; getTargetGO and GetTargetUIWorldPos
	/// index it directly and throw KeyNotFoundException for unknown keys.
	/// </summary>
	private Dictionary<string,RectTransform> mTargetDict = new Dictionary<string, RectTransform>();
	
	/// <summary>
	/// After initTargetInfo this holds the last target's count; SetCollectedCount overwrites it
	/// with the caller's total. It is a divisor, so fills stay in 0..1 only when it is positive.
	/// </summary>
	private int mTargetTotalCount;

	/// <summary>
	/// Collected counts at which divider marks sit; SetCollectedCount stops at the first unreached
	/// entry, so it relies on ascending order.
	/// </summary>
	private List<int> mTargetDivideCountList;

	/// <summary>
	/// First divider not yet reached; it only grows, so each mark is lit once.
	/// </summary>
	private int mCheckDivideIndex;

	private List<TargetInfo> m_listTargetInfos = new List<TargetInfo>();

	public bool m_bNoOperateFlag = true;

	/// <summary>
	/// Share of the circle left as a gap at each end of the target ring; with 0.01 the usable arc
	/// is 98%.
	/// </summary>
	private static float CIRCLE_PROGRESS_GAP = 0.01f;

	/// <summary>
	/// GameObject.Find returns only active objects, so every named object must be active at load.
	/// InitStarPosition must fill mStarsPercent before SetProgress compares against it.
	/// </summary>
	void Awake () {

		loadingUI.SetActive(true);

		int level = RamData.level;

		targetPreview.SetActive(true);

		mSettingButton = GameObject.Find("Button_setting").GetComponent<Button>();
		mSettingContainer = GameObject.Find("SettingContainer");
		mSettingAnimator = mSettingContainer.GetComponent<Animator>();
		mSettingAnimator.enabled = true;
		mMoveCountText = GameObject.Find("MoveCount").GetComponent<Text>();
		mStarsContainer = GameObject.Find("StarsContainer");
		mProgress = GameObject.Find("Progress").GetComponent<Image>();
		mDivideContainer = GameObject.Find("DivideContainer");
		mLevelTitle = GameObject.Find("LevelTitle").GetComponent<Text>();
		mTargetProgress = GameObject.Find("TargetProgress").GetComponent<Image>();
		mTargetProgress = GameObject.Find("TargetProgress").GetComponent<Image>();
		mMusicButton = musicBtnGameObject.GetComponent<Button>();
		mSoundButton = soundBtnGameObject.GetComponent<Button>();

		// A null overrideSprite shows the button's normal sprite; the off sprite appears only
		// while the setting is off.
		mMusicButton.image.overrideSprite = DBHandler.instance.musicOn ? null : musicOffSprite;
		mSoundButton.image.overrideSprite = DBHandler.instance.soundOn ? null : soundOffSprite;

		float percent1 = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(level, 1);
		float percent2 = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(level, 2);
		float percent3 = LevelDropParamLoader.getInstance().getCurLevelStarsPercent(level, 3);

		InitStarPosition(0,percent1);
		InitStarPosition(1,percent2);
		InitStarPosition(2,percent3);
		
		// A star fires here only if its threshold is at most 0 and above the bar's current fill.
		SetProgress(0);

		int intLevel = RamData.level;
		// In climb mode the title counts up: 5 climb levels left shows Level 1, 1 left shows Level
		// 5.
		if(RamData.m_bClimbFlag){
			intLevel = 5 -  DBHandler.instance.nClimbLevelLeft + 1;

		}
		mLevelTitle.text = string.Format("Level {0}", intLevel);

		// Child i of gameItemContainer pairs with Config.GAMEITEM_KEY[i], so the children must
		// follow key order. gameItemButton is declared inside the loop, so each lambda captures
		// its own button.
		for (int i = 0; i < Config.GAMEITEM_KEY.Length; i++)
		{
			Button gameItemButton = gameItemContainer.transform.GetChild(i).GetComponent<Button>();
			gameItemButton.onClick.AddListener(() => {this.OnGameItemClicked(gameItemButton);});

			Text countText = gameItemContainer.transform.GetChild(i).Find("CountText").GetComponent<Text>();
			int itemCount = DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[i]);
			// Zero shows "+", matching OnGameItemClicked, which opens the purchase panel when the
			// count is zero.
			if (itemCount > 0)
			{
				countText.text = itemCount.ToString();	
			}
			else{
				countText.text = "+";
			}
		}

		// Answers the message posted by useGameItem; OnDestroy removes the observer.
		NotificationCenter.defaultCenter.AddObserver (this, "OnGameItemChangedNotification");

		string strImagePath = Util.getInGameBackImage(RamData.level);
		backImage.sprite = Resources.Load<Sprite>(strImagePath);

		//设置在游戏界面的tip
		int nTipIndex = Util.getLevelTipIndex();
		tipImage.sprite =  m_tipSprites[nTipIndex];

		checkBoosterItemEnable();

		mCheckDivideIndex = 0;

		//根据不同关卡设置按钮状态
		setSettingButtonEnable(false);

		bool bCoc = LevelTargetInfoLoader.getInstance().isCocLevel(level);
		if(bCoc){
			cocLevelHideInfo();
		}


	}

	/// <summary>
	/// The null checks cover objects that are missing or inactive, since Find skips inactive ones.
	/// </summary>
	void cocLevelHideInfo(){
		//隐藏目标分隔 和  进度条
		GameObject DivideContainerGO = GameObject.Find("DivideContainer");
		if(DivideContainerGO != null){
			DivideContainerGO.SetActive(false);
		}
		DivideContainerGO = GameObject.Find("backgroundprogress");
		if(DivideContainerGO != null){
			DivideContainerGO.SetActive(false);
		}

	}

	public void setSettingButtonEnable(bool bEnable){

		mSettingButton.gameObject.SetActive(bEnable);
	}

	/// <summary>
	/// Booster numbers start at 1, so button i maps to booster i+1. GetComponentsInChildren without
	/// arguments returns only active buttons.
	/// </summary>
	public void checkBoosterItemEnable(){
		Button[] bList = gameItemContainer.GetComponentsInChildren<Button>();
		for(int i = 0;i < bList.Length;i ++){
			bool bUnlock = Util.isBoosterUnlocked(i+1);
			if(!bUnlock){
				bList[i].gameObject.SetActive(false);
			}
		}


		
	}

	/// <summary>
	/// Unity calls this after a scene loads; the overlay shown in Awake hides Config.LOADINGTIME
	/// seconds later.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		StartCoroutine(DelayDispearLoadingUI());
	}

	IEnumerator DelayDispearLoadingUI()
	{
		yield return new WaitForSeconds(Config.LOADINGTIME);
		loadingUI.SetActive(false);
	}
	 
	/// <summary>
	/// Keeps the list for ShowTargetPreview. Icons are centred on x = 0 with 70 spacing: for 3
	/// targets, (1-3)*0.5*70 = -70, giving -70, 0 and 70. A repeated key overwrites the dictionary
	/// entry, so only the last icon for that key gets updated.
	/// </summary>
	public void initTargetInfo(ref List<TargetInfo> targetInfoList)
	{
		m_listTargetInfos = targetInfoList;

		int gapX = 70;
		for (int i = 0; i < targetInfoList.Count; i++)
		{
			RectTransform gameTarget = Instantiate(gameTargetPrefab).GetComponent<RectTransform>();
			gameTarget.SetParent (targetContainer.transform, false);
			gameTarget.anchoredPosition = new Vector2(((1 - targetInfoList.Count) * 0.5f * gapX) + i * gapX, 5);
			Image targetIcon = gameTarget.GetComponent<Image>();
			Text targetNeedCountText = gameTarget.transform.Find("TargetCount").GetComponent<Text>();
			
			mTargetTotalCount = targetInfoList[i].targetCount;
			
			targetNeedCountText.text = targetInfoList[i].targetCount.ToString();
			targetIcon.sprite = Resources.Load<Sprite>(targetInfoList[i].targetImagePath);
			
			mTargetDict[targetInfoList[i].key] = gameTarget;
		}
	}
	
	/// <summary>
	/// Places list.Count-1 dividers, so the last entry gets no mark, and mDivideContainer needs
	/// that many children. Each one turns clockwise past the start gap: 30 of 60 gives -(3.6) -
	/// 0.98*360*0.5 = -180 degrees.
	/// </summary>
	public void InitTargetDividePosition(List<int> list)
	{
		mTargetDivideCountList = list;
		for (int i = 0; i < (list.Count - 1); i++) {
			
			float percent = list[i] * 1.0f / mTargetTotalCount ;
			RectTransform divide = mDivideContainer.transform.GetChild(i).GetComponent<RectTransform>();
			divide.gameObject.SetActive(true);
			divide.rotation = Quaternion.Euler(0, 0, -(CIRCLE_PROGRESS_GAP*360) -   (1-CIRCLE_PROGRESS_GAP*2) * 360 * percent );
		}
	}
	
	/// <summary>
	/// While the button is held and either the settings panel is showing or a booster is armed, it
	/// raycasts the UI under the pointer. Only direct children of the two containers, plus the
	/// settings button, count as hits.
	/// </summary>
	void Update()
	{
		
		if (Input.GetMouseButton(0)) 
		{
			if (mSettingAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowInGameSetting")
			    || mCurrentGameItemKey != null)
			{
				PointerEventData pe = new PointerEventData(EventSystem.current);	
				if(Input.GetMouseButton(0)){
					pe.position = Input.mousePosition;
				}else{
					pe.position = Input.touches[0].position;
				}

				
				List<RaycastResult> hitObjects = new List<RaycastResult>();
				EventSystem.current.RaycastAll(pe, hitObjects);
				var settingContainerHit = false;
				var gameItemHit = false;
				foreach(RaycastResult hitObj in hitObjects)
				{
					if (hitObj.gameObject.transform.parent.gameObject == mSettingContainer 
					    || hitObj.gameObject == mSettingButton.gameObject)
					{
						settingContainerHit = true;
					}
					if (hitObj.gameObject.transform.parent.gameObject == gameItemContainer)
					{
						gameItemHit = true;
					}
				}
				
				// A press outside the panel and its button closes the settings panel.
				if(!settingContainerHit)
				{
					mSettingAnimator.SetBool(mIsShowHash, false);
				}
				
				// A press outside the item bar that also misses the tile map in world space
				// disarms the booster; a press on the map leaves it armed.
				if(!gameItemHit)
				{
					Vector3 mouseInputPos = Input.mousePosition;
					Vector3 touchPos = Camera.main.ScreenToWorldPoint(mouseInputPos);
					if (!SodaUtil.IsInTileMap(touchPos))
					{
						CancelUseGameItem();
					}
				}
			}
		}


		// Escape calls Back on the topmost PopPanel; Peek does not take it off the stack.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(PopPanel.popPanels.Count > 0){
				PopPanel p = PopPanel.popPanels.Peek();
				p.Back();
			}
		}
		
	}

	/// <summary>
	/// Needs an armed key. It records the use, posts the notification so counts refresh, then
	/// disarms.
	/// </summary>
	public void useGameItem()
	{
		DBHandler.instance.useGameItem(mCurrentGameItemKey);
		NotificationCenter.defaultCenter.PostNotification (this, "OnGameItemChangedNotification");
		CancelUseGameItem();
	}

	void OnDestroy()
	{	
		Debug.Log("OnDestroy() ");
		NotificationCenter.defaultCenter.RemoveObserver (this);
	}

	/// <summary>
	/// Star x is 130 times its threshold, so a threshold of 0.5 sits at x = 65, y = 40.
	/// </summary>
	private void InitStarPosition(int index, float percent)
	{
		RectTransform star_0 = mStarsContainer.transform.GetChild(index).GetComponent<RectTransform>();
		star_0.anchoredPosition = new Vector2(130 * percent, 40);
		mStarsPercent[index] = percent;
	}

	/// <summary>
	/// Only values above 1 are clamped. A star fires when its threshold lies in (old fill, new
	/// fill]: with thresholds 0.3, 0.6, 0.9, moving from 0.25 to 0.65 fires stars 1 and 2. Moving
	/// backward fires none.
	/// </summary>
	public void SetProgress(float percent)
	{
		if (percent > 1)
		{
			percent = 1;
		}
		
		for (int i = 0; i < mStarsPercent.Length; i++)
		{
			if (	
			    (mStarsPercent[i] > mProgress.fillAmount)
			    && (mStarsPercent[i] <= percent)
			    )
			{
				Transform starTransform = mStarsContainer.transform.GetChild(i);
				Animator starAnimator = starTransform.GetComponent<Animator>();
				starAnimator.SetBool(mIsShowHash, true);
				AudioManager.instance.PlayInGameStar(i+1);
			}
		}
		mProgress.fillAmount = percent;
	}

	/// <summary>
	/// Write-only; there is no getter.
	/// </summary>
	public int moveCount{
		set{
			mMoveCountText.text = value.ToString();
		}
	}

	public Vector3 getMoveCountPosition(){
		return mMoveCountText.gameObject.transform.position;
	}

	/// <summary>
	/// Unknown keys are ignored. At zero or fewer remaining, the Done animation plays and the text
	/// is left as it was.
	/// </summary>
	public void SetCollectedCount(string targetKey, int collectedCount,int nTargetTotalCount)
	{
		bool isContains = mTargetDict.ContainsKey(targetKey);
		if(!isContains){
			return;
		}

		mTargetTotalCount = nTargetTotalCount;

		RectTransform targetTransform = mTargetDict[targetKey];
		//目标已收集 显示 0  目标消失
		if ((mTargetTotalCount - collectedCount) <= 0)
		{
			Animator targetAnimator = targetTransform.GetComponent<Animator>();
			targetAnimator.SetBool(mDoneHash, true);
		}
		//目标 正在倒计时
		else{
			Text countText = targetTransform.transform.Find("TargetCount").GetComponent<Text>();
			countText.text = (mTargetTotalCount - collectedCount).ToString();
		}

		// The float factor makes the division float: 30 of 60 gives 0.98*30/60 + 0.01 = 0.5.
		mTargetProgress.fillAmount = (1 - CIRCLE_PROGRESS_GAP*2) * collectedCount / mTargetTotalCount  + CIRCLE_PROGRESS_GAP;
		// Starting from mCheckDivideIndex, it lights child 0 of each divider that has been reached
		// and stops at the first one that has not.
		for (int i = mCheckDivideIndex; i < (mTargetDivideCountList.Count - 1); i++)
		{
			int curDivideCount = mTargetDivideCountList[i];
			if (collectedCount >= curDivideCount)
			{
				mDivideContainer.transform.GetChild(i).GetChild(0).gameObject.SetActive(true);
				mCheckDivideIndex = i+1;
			}
			else{
				break;
			}
		}
		
	}

	/// <summary>
	/// Unlike SetCollectedCount, an unknown key throws here.
	/// </summary>
	public GameObject getTargetGO(string targetKey){

		RectTransform targetTransform = mTargetDict[targetKey];
		GameObject go = targetTransform.gameObject;

		return go;

	}
	
	/// <summary>
	/// Drops the world z.
	/// </summary>
	public Vector2 GetTargetUIWorldPos(string targetKey)
	{
		RectTransform targetTransform = mTargetDict[targetKey];
		return new Vector2(targetTransform.position.x, targetTransform.position.y);
	}

	public void ShowOutMove(ref List<TargetInfo> targetInfoList,bool bMiceRunAway)
	{
		OutMoveScript.CreateAndShow(transform, targetInfoList,bMiceRunAway);
	}

	/// <summary>
	/// Adds a life before the completion panel opens.
	/// </summary>
	public void ShowLevelComplete(int starCount, int score)
	{
		//增加一条命!!!
		DBHandler.instance.addOneLife();

		LevelCompleteScript.CreateAndShow(transform, starCount, score);
	}

	/// <summary>
	/// Before initTargetInfo runs, this passes the field's initial empty list.
	/// </summary>
	public void ShowTargetPreview()
	{
		TargetPreviewScript tps = targetPreview.GetComponent<TargetPreviewScript>();
		tps.Show(m_listTargetInfos);

		AudioManager.instance.PlayIntroSound();
	}
		
	/// <summary>
	/// Update also clears this flag on presses outside the panel.
	/// </summary>
	public void OnSettingClicked()
	{
		AudioManager.instance.PlayButtonSound();
		bool isShow = mSettingAnimator.GetBool(mIsShowHash);
		mSettingAnimator.SetBool(mIsShowHash, !isShow);
	}

	/// <summary>
	/// Closes the settings panel before opening the quit panel.
	/// </summary>
	public void OnQuitClicked()
	{
		AudioManager.instance.PlayButtonSound();
		mSettingAnimator.SetBool(mIsShowHash, false);
		QuitPanelScript.CreateAndShow(transform, m_bNoOperateFlag);
	}

	/// <summary>
	/// Flips the stored flag; the sprite and mute follow the new value, and the click sound plays
	/// after the mute changes.
	/// </summary>
	public void OnSoundClicked()
	{
		DBHandler.instance.soundOn = !DBHandler.instance.soundOn;
		mSoundButton.image.overrideSprite = DBHandler.instance.soundOn ? null : soundOffSprite;
		AudioManager.instance.SetSoundMute(!DBHandler.instance.soundOn);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnMusicClicked()
	{
		DBHandler.instance.musicOn = !DBHandler.instance.musicOn;
		mMusicButton.image.overrideSprite = DBHandler.instance.musicOn ? null : musicOffSprite;
		AudioManager.instance.SetMusicMute(!DBHandler.instance.musicOn);
		AudioManager.instance.PlayButtonSound();
	}

	/// <summary>
	/// The sender's index among the active buttons picks the key. With stock, it arms the booster,
	/// shows its particle and the grey overlay; otherwise it opens the purchase panel. Every other
	/// button's particle is turned off.
	/// </summary>
	void OnGameItemClicked(Button sender)
	{
		Button[] buttons = gameItemContainer.GetComponentsInChildren<Button>();

		for (int i = 0; i < buttons.Length; i++)
		{
			if (sender == buttons[i])
			{
				AudioManager.instance.PlayButtonSound();
				string curItemKey = Config.GAMEITEM_KEY[i];
				if (DBHandler.instance.GetGameItemCount(curItemKey) > 0)
				{

					GameObject particle = buttons[i].transform.Find("Particle").gameObject;
					particle.SetActive(true);
					mCurrentGameItemKey = curItemKey;
					useItemGrayImage.gameObject.SetActive(true);
				}
				else{
					PurchaseItemScript.CreateAndShow(transform, curItemKey);
				}
			}
			else{
				GameObject particle = buttons[i].transform.Find("Particle").gameObject;
				particle.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides the overlay even when nothing is armed. The particle is found by the key's index in
	/// child order.
	/// </summary>
	public void CancelUseGameItem()
	{
		useItemGrayImage.gameObject.SetActive(false);

		if (mCurrentGameItemKey == null)
		{
			return;
		}
	
		for (int i = 0; i < Config.GAMEITEM_KEY.Length; i++)
		{
			if (mCurrentGameItemKey == Config.GAMEITEM_KEY[i])
			{
				GameObject particle = gameItemContainer.transform.GetChild(i).Find("Particle").gameObject;
				particle.SetActive(false);
				break;
			}
		}
		mCurrentGameItemKey = null;
	}

	public void OnGameItemChangedNotification()
	{	
		for (int i = 0; i < Config.GAMEITEM_KEY.Length; i++)
		{
			Text countText = gameItemContainer.transform.GetChild(i).Find("CountText").GetComponent<Text>();
			int itemCount = DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[i]);
			if (itemCount > 0)
			{
				countText.text = itemCount.ToString();	
			}
			else{
				countText.text = "+";
			}
		}
	}

	/// <summary>
	/// Returns an empty string instead of null when nothing is armed.
	/// </summary>
	public string getCurGameItemKey(){
		if (mCurrentGameItemKey == null)
		{
			return string.Empty;
		}
		
		return mCurrentGameItemKey;
	}

}
