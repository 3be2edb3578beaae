/*
 * Shows a tutorial popup: CreateAndShow loads a prefab chosen by level and step, then places the
 * hand and text by level. The first panel is held in a static field, sets the tile map's guide
 * flag and advances its guide index; CloseGuide2Panel reverses this. The settings button is hidden
 * while the panel shows and re-enabled on close. Update rewrites the label, visibility and message
 * every 7.2 s but not the positions.
 */
using UnityEngine;
using UnityEngine.UI;
using SODA;

public class GuidInfo2PanelScript : MonoBehaviour {


	public Text m_strGuidInfoText;

	public Text m_strGuidButtonText;
	
	public GameObject m_goGuideHand;
	public GameObject m_goGuideInfo;
	public GameObject m_goStartButton;

	//guid2类型下标1开始
	private int m_nGuid2Index = 0;

	/// <summary>
	/// Set only when empty, so CloseGuide2Panel reaches only the first recorded panel.
	/// </summary>
	private static GuidInfo2PanelScript instance = null;

	//间隔7.2s刷新箭头和文本
	public float m_fCountDown = 7.2f;

	void Update () {
		m_fCountDown -= Time.deltaTime;
		if(m_fCountDown < 0){
			m_fCountDown = 7.2f;

			InitGuidInfo();

		}
	}

	public static void CreateAndShow(Transform parent,int nGuide2Index)
	{
		int nLevel = RamData.level;

		string strPopPanelPath = Util.getGuide2PanelPath(nLevel,nGuide2Index);
		GameObject prefab = Resources.Load<GameObject>(strPopPanelPath);
		var go = Instantiate(prefab);
		go.transform.SetParent(parent, false);

		GuidInfo2PanelScript script = go.GetComponent<GuidInfo2PanelScript>();
		script.m_nGuid2Index = nGuide2Index;
		script.InitAndShow();

		//根据单例标志区分是完整的引导关的!!!!-----判断当前是引导关--等待点击继续
		if(instance == null){
			instance = script;
			LevelDataMapUtil util = LevelDataMapUtil.instance;
			TileMap tileMap = util.m_curTileMap;
			tileMap.m_bGuid2Time = true;
			tileMap.m_nCurGuid2Index ++;
		}




	}
	
	private void InitAndShow()
	{

		//1、设置箭头位置
		//2、文字位置
		//3、文字内容
		LevelDataMapUtil.instance.m_GameSceneUI.setSettingButtonEnable(false);

		InitGuidInfo();

		int nLevel = RamData.level;
		//设置箭头位置
		Vector2 posHand = Util.getGuideHandPos (nLevel, m_nGuid2Index);
		m_goGuideHand.transform.position = posHand;

		//文字位置
		Vector2 posInfo = Util.getGuideInfoPos (nLevel, m_nGuid2Index);
		m_goGuideInfo.transform.position = posInfo;
		
	}


	/// <summary>
	/// Does nothing when none is recorded; otherwise it clears the flag, re-enables settings,
	/// destroys the panel and clears the static field.
	/// </summary>
	public static void CloseGuide2Panel(){

		//如果已经关闭直接return;
		if(instance == null){
			return;
		}


		TileMap tileMap = LevelDataMapUtil.instance.m_curTileMap;
		tileMap.m_bGuid2Time = false;


		LevelDataMapUtil.instance.m_GameSceneUI.setSettingButtonEnable(true);

		Destroy (instance.gameObject);
		instance = null;
	}

	private void HideAndDestroy()
	{

		LevelDataMapUtil.instance.m_GameSceneUI.setSettingButtonEnable(true);

		Destroy (gameObject);
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so the flag reset below still runs; a null tile
	/// map only logs.
	/// </summary>
	public void OnStartClicked(){

		AudioManager.instance.PlayButtonSound();
		HideAndDestroy();

		LevelDataMapUtil util = LevelDataMapUtil.instance;
		TileMap tileMap = util.m_curTileMap;
		if(tileMap == null){
			CookieLog.Log("-------OnStartClicked------error!!");
			return;
		}
		tileMap.m_bGuid2Time = false;
	}

	/// <summary>
	/// Level 7 shows the start button instead of the hand. Levels 1, 6 and 7 have one message for
	/// any step. On levels 2–5, steps other than 1 and 2 give empty text, as does any level outside
	/// 1–7.
	/// </summary>
	private void InitGuidInfo(){
		int nLevel = RamData.level;
		
		m_strGuidButtonText.text = "Continue";

		if(nLevel == 7){
			m_goStartButton.SetActive(true);
			m_goGuideHand.SetActive(false);
		}else{
			m_goStartButton.SetActive(false);

			m_goGuideHand.SetActive(true);
		}

		string strGuidInfo = string.Empty;
		switch(nLevel){
		case 1:
			strGuidInfo = "Tap on 2 or more matched gummies to collect them!";
			break;
		case 2:
			if(m_nGuid2Index == 1){
				strGuidInfo = "Try matching 4 gummies to see what happens!";
			}else if(m_nGuid2Index == 2){
				strGuidInfo = "Now click the plane to see what it does!";
			}else{
				
			}
			break;
		case 3:
			if(m_nGuid2Index == 1){
				strGuidInfo = "Match 5 gummies to create a missile!";
			}else if(m_nGuid2Index == 2){
				strGuidInfo = "Great! Tap the item to see what happens!";
			}else{
				
			}
			break;
		case 4:
			if(m_nGuid2Index == 1){
				strGuidInfo = "Now tap a match of 7 gummies!";
			}else if(m_nGuid2Index == 2){
				strGuidInfo = "Excellent! Tap the bomb to clear its neighbors!";
			}else{
				
			}
			break;
		case 5:
			if(m_nGuid2Index == 1){
				strGuidInfo = "Match 9 gummies to create a very special item!";
			}else if(m_nGuid2Index == 2){
				strGuidInfo = "Amazing! Click the UFO to collect all gummies of that color!";
			}else{
				
			}
			break;
		case 6:
			strGuidInfo = "Tap 2 special items to make a combo!";
			break;
		case 7:
			strGuidInfo = "Bring the pandas to the ground to collect them!";
			break;
		default:

			break;
		}
		m_strGuidInfoText.text = strGuidInfo;
	}



}
