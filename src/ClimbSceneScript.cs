/*
 * Runs the climb challenge map screen, a row of five levels the player clears in order. Start
 * reads the climb state from DBHandler and RamData, marks cleared levels, unlocks only the next
 * one, and then reacts to how the player returned: a failed climb, a new pass, or the last pass
 * that pays the climb reward. Panels for the shop, hearts and level start open on this transform.
 * A coroutine redraws the heart counter once per second for as long as the screen exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ClimbSceneScript : MonoBehaviour {
	private RectTransform mLevelsContainer;
	private Text mGemCountText;
	private Text mHeartCountText;
	private GameObject mInfinityLogo;
	private Text mHeartCountDownText;
	private Material mNormalMaterial;
	private Material mGrayMaterial;

	public RectTransform currentLevelEffect;

	/// <summary>
	/// Anchored position of each level child, in child order; it is filled in Start.
	/// </summary>
	private List<Vector2> mLevelsPosition = new List<Vector2>();
	// Use this for initialization
	void Start () {
		mGemCountText = GameObject.Find ("GemCountText").GetComponent<Text>();
		mHeartCountText = GameObject.Find ("HeartCountText").GetComponent<Text>();
		mInfinityLogo = GameObject.Find ("InfinityLogo");
		mHeartCountDownText = GameObject.Find ("HeartCountDownText").GetComponent<Text>();
		mLevelsContainer = transform.Find("LevelContainer").GetComponent<RectTransform> ();
		mGemCountText.text = DBHandler.instance.GetGemCount ().ToString();
		mNormalMaterial = Resources.Load<Material>("Materials/ui_default");
		mGrayMaterial = Resources.Load<Material>("Materials/ui_gray");
		AdManager.instance.ShowInterstitial ();
		// A pending in-game climb flag with no return reason restarts the climb with all five
		// levels left.
		if (DBHandler.instance.bClimbIngameFlag && RamData.enterSelectLevel == EnterSelectLevel.None) {
			DBHandler.instance.nClimbLevelLeft = 5;
			DBHandler.instance.bClimbIngameFlag = false;
		}
		int levelLeft = DBHandler.instance.nClimbLevelLeft;
		// For example, 3 levels left gives passedLevel 2: children 0 and 1 show the pass star,
		// child 2 is the only enabled button and gets the highlight, and children 3 and up are
		// grayed. After a failure passedLevel is forced to 0, so only the first level is playable
		// again.
		int passedLevel = 5 - levelLeft;
		if (RamData.enterSelectLevel == EnterSelectLevel.ClimbFailed) {
			passedLevel = 0;
		}
		
		
		for (int i = 0; i < mLevelsContainer.childCount; i++) {
			RectTransform levelRect = (RectTransform) mLevelsContainer.GetChild (i);
			mLevelsPosition.Add(levelRect.anchoredPosition);
			Transform starIcons = levelRect.Find ("pass");
			starIcons.gameObject.SetActive(false);
			Transform levelText = levelRect.Find("LevelText");
			if (i < passedLevel) {
				starIcons.gameObject.SetActive(true);
				levelText.gameObject.SetActive(false);
			}
			
			Button button = levelRect.GetComponent<Button>();
			Image rImage = levelRect.GetComponent<Image> ();
			// Every level gets a listener, but only the enabled button can fire it.
			button.onClick.AddListener (() => {
				OnLevelClicked (button);
			});
			
			button.enabled = false;
			// When no levels are left, passedLevel is at or past the child count, so no button is
			// enabled and the highlight stays where it was.
			if (i == passedLevel) {
				button.enabled = true;
				currentLevelEffect.anchoredPosition = levelRect.anchoredPosition;
				
			}
			if (i <= passedLevel) {
				
				rImage.material = mNormalMaterial;
			} else {
				
				rImage.material = mGrayMaterial;
			}
			
			
		}
		
		if (RamData.enterSelectLevel == EnterSelectLevel.ClimbFailed) {
			Util.FLURRYPARAM flurryParam;
			flurryParam = new Util.FLURRYPARAM ();
			flurryParam.reset ();
			flurryParam.nGameLevelID = levelLeft;
			string sCurClimbTime = DBHandler.instance.getClimbCurTimeStr ();
			Util.setFlurryInfo ("Climb_fail " + sCurClimbTime, flurryParam);
			
			// The reason is cleared here, so the PassNewLevel check below cannot also run on this
			// pass.
			RamData.enterSelectLevel = EnterSelectLevel.None;
			ClimbFailedScript.CreateAndShow (transform);
		}
		if (RamData.enterSelectLevel == EnterSelectLevel.PassNewLevel) {
			// The final pass pays the reward only once, guarded by bClimbRewardFlag, and then ends
			// the climb.
			if (levelLeft == 0 && DBHandler.instance.bClimbRewardFlag == false) {
				DBHandler.instance.AddGem (20);
				DBHandler.instance.SetUnlimitedLife(3 );
				
				DBHandler.instance.addGameItem(Config.GAMEITEM_KEY[0],1);
				DBHandler.instance.addGameItem(Config.GAMEITEM_KEY[1],1);
				DBHandler.instance.addGameItem(Config.GAMEITEM_KEY[2],1);
				
				DBHandler.instance.bClimbRewardFlag = true;
				
				// close the climb
				DBHandler.instance.closeCurClimb ();
				RamData.m_bClimbFlag = false;
				
				RamData.enterSelectLevel = EnterSelectLevel.None;
				ClimbBonusRewardScript.CreateAndShow (transform);
				// The gem text was set before the 20 gems were added, so it is set again here.
				mGemCountText.text = DBHandler.instance.GetGemCount ().ToString();
				
				Util.FLURRYPARAM flurryParam2;
				flurryParam2 = new Util.FLURRYPARAM ();
				flurryParam2.reset ();
				string sCurClimbTime = DBHandler.instance.getClimbCurTimeStr ();
				Util.setFlurryInfo ("Climb_win " + sCurClimbTime, flurryParam2);
			}
			if (levelLeft > 0) {
				RamData.enterSelectLevel = EnterSelectLevel.None;
				// Opens the start panel for the next 1-based level, for example level 3 when 3
				// levels are left.
				StartClimbLevelScript.CreateAndShow (transform, 5 - DBHandler.instance.nClimbLevelLeft+1);
			}
			
		}
		StartCoroutine (updateLifeInfo ());
	}
	
	
	public void OnAddGemClicked()
	{
		ShopScript.CreateAndShow(transform);
		AudioManager.instance.PlayButtonSound ();
	}
	
	public void OnRefillHeartClicked()
	{
		RefillHeartScript.CreateAndShow(transform);
		AudioManager.instance.PlayButtonSound ();
	}
	IEnumerator updateLifeInfo() {
		while (true) {
			LifeInfo lifeInfo = DBHandler.instance.GetLifeInfo ();
			
			if(DBHandler.instance.CheckUnlimitedLife())
			{
				mHeartCountText.gameObject.SetActive(false);
				mInfinityLogo.SetActive(true);
				int unlimitedSec = DBHandler.instance.GetUnlimitedLifeSec();
				// Formats H:MM:SS, for example 3725 seconds gives 1, 62 - 60 = 2 and 5, shown as
				// 1:02:05.
				mHeartCountDownText.text = string.Format("{0}:{1:00}:{2:00}", unlimitedSec / 3600, unlimitedSec / 60 - unlimitedSec / 3600 * 60, unlimitedSec % 60);
				
			}
			else
			{
				mHeartCountText.gameObject.SetActive(true);
				mInfinityLogo.SetActive(false);
				mHeartCountText.text = lifeInfo.lifeCount.ToString();
				if (lifeInfo.maxLifeCount == lifeInfo.lifeCount) {
					mHeartCountDownText.text = "FULL";
				} else {
					// Shows the M:SS left until the next heart, taken as LIFE_INCREASE_SEC minus
					// the seconds already recovered.
					mHeartCountDownText.text = string.Format("{0}:{1:00}", (Config.LIFE_INCREASE_SEC - lifeInfo.recoverSec ) / 60, (Config.LIFE_INCREASE_SEC - lifeInfo.recoverSec ) % 60);
				}
			}
			yield return new WaitForSeconds(1.0f);
			
		}
	}
	
	
	void OnLevelClicked(Button sender) {
		AudioManager.instance.PlayButtonSound ();
		// The sender's position among the container's buttons gives its level index.
		Button[] buttons = mLevelsContainer.GetComponentsInChildren<Button> ();
		for (int i = 0; i < buttons.Length; i++) {
			if (sender == buttons [i]) {
				int lifeCount = DBHandler.instance.GetLifeInfo().lifeCount;
				// Only the first climb level asks for a heart: with no hearts and no unlimited
				// life it opens the refill panel instead.
				if(lifeCount == 0 && ! DBHandler.instance.CheckUnlimitedLife() && i ==0)
				{
					RefillHeartScript.CreateAndShow(transform);
					return;		
				}
				RamData.m_bClimbFlag = true;	
				StartClimbLevelScript.CreateAndShow(transform, i+1);
				break;
			}
		}
		
		
	}
	
	public void OnBackBtnClicked() {
		AudioManager.instance.PlayButtonSound();
		// Open pop panels are forgotten before the scene changes.
		PopPanel.popPanels.Clear();
		RamData.m_bClimbFlag = false;
		Application.LoadLevel ("SelectLevelScene");
	}
}
