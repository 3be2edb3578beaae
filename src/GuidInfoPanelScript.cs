/*
 * Shows a tutorial panel, loaded from the Resources prefab "prefabs/Panel/GuidInfoPanel" and
 * parented under a given transform, which steps through the guide pages for the current level.
 * CreateAndShow sets the operate-guide flag and then calls InitAndShow. InitAndShow may show a
 * soda water object, disables the game settings button and starts at page 1. Each page goes
 * through InitGuidInfo, which sets the button label and shows the matching child effect named by
 * getGuidEffectObjName. OnStartClicked advances the page, or on the last page destroys the panel
 * and ends guide time on the tile map; Update also reruns InitGuidInfo whenever the countdown runs
 * out.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuidInfoPanelScript : MonoBehaviour
{
	private  Animator mAnimator ;
	public Text m_strGuidInfoText ;
	public Text m_strGuidButtonText ;
	private int m_nGuidIndex ;
	public GameObject m_curEffectGameObj ;
	private int mIsShowHash = Animator.StringToHash ("isShow");
	private Vector3 m_vector3ElemPos0 = new Vector3();
	public bool m_bOperateGuidFlag ;
	/// <summary>
	/// Seconds between automatic refreshes of the current page; Update restores this same 7.2 value
	/// each time it expires.
	/// </summary>
	public float m_fCountDown = 7.2f;
	public GameObject m_goSoda1 ;
	public string m_strGuidEffectName = string.Empty ;

	void Update()
	{
		m_fCountDown -= Time.deltaTime ;
		// At 60 frames per second, about 432 frames pass before the page is rebuilt and the timer
		// restarts.
		if(m_fCountDown < 0)
		{
			m_fCountDown = 7.2f ;
			InitGuidInfo() ;
		}
	}

	/// <summary>
	/// Returns the name of a child under "guideEffects" and writes the matching text to the info
	/// label. The operate guide wins over any level and returns "guide_tap" without updating
	/// m_strGuidEffectName. For example, level 4 gives "guide_jam".
	/// </summary>
	public string getGuidEffectObjName(int nLevelID)
	{
		string strGuidInfo = string.Empty ;
		string strGuidEffectObjName = string.Empty ;
		// 优先设置按钮操作的引导.
		if( m_bOperateGuidFlag)
		{
			strGuidEffectObjName = "guide_tap";
			strGuidInfo = "Tap on 2 or more matched gummies to smash them!" ;
			m_strGuidInfoText.text = strGuidInfo ;
			// 直接返回用户点击引导.
			return strGuidEffectObjName;
		}
		
		// 其次设置关卡引导.
		switch(nLevelID)
		{
		case 10:
		{
			strGuidEffectObjName = "guide_rabbit";
			strGuidInfo = "The rabbits are hidden below the ice cubes, can you find them?" ;
			break;
		}
		case 1:
		{
			strGuidEffectObjName = "guide_bottle";
			strGuidInfo = "Pop bottles to raise the juice level!" ;
			break ;
		}
		case 4:
		{
			strGuidEffectObjName = "guide_jam";
			strGuidInfo = "Match over the jam to spread it!" ;
			break;
		}
		case 7:
		{
			strGuidEffectObjName = "guide_bear";
			strGuidInfo = "Match the cookies above the bear!" ;
			break;
		}
	case 6:
	{
		strGuidEffectObjName = "guide_booster1";
		strGuidInfo = "Lollipop can help you smash any cookie or item!" ;
		break;
	}
	case 12:
	{
		strGuidEffectObjName = "guide_booster2";
		strGuidInfo = "Striped Lollipop can help you smash any cookie and get a bonus cross blast!" ;
		break;
	}
	case 15:
	{
		strGuidEffectObjName = "guide_booster3";
		strGuidInfo = "Smash all the same cookies!" ;
		break ;
	}
		
		// Levels with no entry keep both strings empty, so the label is blanked and InitGuidInfo
		// searches for the path "guideEffects/".
		default :
		{
			break;
		}
		}
		m_strGuidInfoText.text = strGuidInfo ;
		m_strGuidEffectName = strGuidEffectObjName ;
		return strGuidEffectObjName;
	}
	
	public static void CreateAndShow(Transform parent)
	{
		CreateAndShow(parent, false) ;
	}

	/// <summary>
	/// The flag must be set before InitAndShow, because InitGuidInfo reads it to choose the page
	/// count and the button label.
	/// </summary>
	public static void CreateAndShow(Transform parent, bool bOperateGuidFlag)
	{
		GameObject guidInfoPanelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/GuidInfoPanel"));
		
		guidInfoPanelGo.transform.SetParent(parent, false);
		
		GuidInfoPanelScript guidInfo = guidInfoPanelGo.GetComponent<GuidInfoPanelScript>();
		guidInfo.m_bOperateGuidFlag = bOperateGuidFlag ;
		guidInfo.InitAndShow ();
	}
	
	private void InitAndShow()
	{
		if( m_goSoda1 != null )
		{
			// 关卡ID.
			int curLevelIndex = RamData.level ;
			// Only levels 1 and 7 show the soda water, and it only changes when the water is still
			// inactive. Its effect name matches that level's guide in getGuidEffectObjName.
			bool bSetWater = ( curLevelIndex == 1 || curLevelIndex == 7 );
			bool bCurActive = m_goSoda1.activeSelf ;
			if( !bCurActive && bSetWater )
			{
				m_goSoda1.SetActive( true );

				string effecName = string.Empty ;
				if( curLevelIndex == 1 )
				{
					effecName = "guide_bottle" ;
				}
				else if( curLevelIndex == 7 )
				{
					effecName = "guide_bear" ;
				}
			
				Water2DScript sodaOne = m_goSoda1.GetComponent<Water2DScript> ();
				sodaOne.setGuidEffectParam( effecName ) ;
			}
		}

		// 设置主界面设置按钮失效.
		LevelDataMapUtil.instance.m_GameSceneUI.setSettingButtonEnable( false );

		// Pages are numbered from 1 up to the guide count, and InitGuidInfo and OnStartClicked
		// compare against that count.
		m_nGuidIndex = 1 ;
		// 引导界面的相关逻辑.
		InitGuidInfo();
	}

	public void riseGuideWater()
	{
		bool bCurActive = m_goSoda1.activeSelf ;
		if( !bCurActive )
		{
			m_goSoda1.SetActive( true );
		}
		
		Water2DScript sodaOne = m_goSoda1.GetComponent<Water2DScript> ();
		sodaOne.setGuideWaterTop( 95f ) ;
	}
	
	public void resetGuideWater()
	{
		m_goSoda1.SetActive( false );
		
		Water2DScript sodaOne = m_goSoda1.GetComponent<Water2DScript> ();
		sodaOne.resetGuideWaterTop() ;
	}

	private void HideAndDestroy()
	{
		// 设置主界面设置按钮有效.
		LevelDataMapUtil.instance.m_GameSceneUI.setSettingButtonEnable( true );
		Destroy(gameObject);
	}
	
	public void OnStartClicked()
	{
		AudioManager.instance.PlayButtonSound () ;
		
		int levelID = RamData.level ;
		int nGuidCount = Util.getGuidCount(levelID) ;
		// 如果是操作引导, 强制设置引导计数为1.
		if( m_bOperateGuidFlag )
		{
			// 操作引导目前仅仅有一次.
			nGuidCount = 1 ;
		}

		// With a count of 3, clicks on pages 1 and 2 advance, and a click on page 3 closes the
		// panel.
		if(m_nGuidIndex >= nGuidCount)
		{
			HideAndDestroy();
			// 取消特引导.
			SODA.TileMap tmpIdMap = LevelDataMapUtil.instance.m_curTileMap ;
			if( tmpIdMap == null )
			{
				CookieLog.Log( "-------OnStartClicked------error!!" );
			}
			else
			{
				// This clears the guide-time flag that InitGuidInfo sets on the tile map for the
				// operate guide.
				tmpIdMap.m_bGuidTime = false ;
				// A level that ships guide masks then shows its first move: the masks and the hand.
				if( LevelDataMapUtil.instance.m_mapGuideMaskTiles.Count > 0 )
				{
					LevelDataMapUtil.instance.initGuideMaskLayer( 1 );
					tmpIdMap.delayShowGuide2Info( 0.2f, 1 );
				}
			}
		}
		else
		{
			m_nGuidIndex++ ;
			InitGuidInfo();
		}
	}
	
	/// <summary>
	/// The operate guide has a single page and marks the current tile map as being in guide time.
	/// </summary>
	private void InitGuidInfo()
	{
		int levelID = RamData.level ;
		// 引导的总次数.
		int nGuidCount = Util.getGuidCount(levelID) ;
		
		// 如果是操作引导, 强制设置引导计数为1.
		if( m_bOperateGuidFlag )
		{
			// 操作引导目前仅仅有一次.
			nGuidCount = 1 ;
			
			SODA.TileMap tmpMap = LevelDataMapUtil.instance.m_curTileMap ;
			tmpMap.m_bGuidTime = true;
		}
		
		// 设置引导界面的按钮名称.
		if(m_nGuidIndex < nGuidCount)
		{
			m_strGuidButtonText.text = "Next" ;
		}
		else
		{
			m_strGuidButtonText.text = "Start";
			if( m_bOperateGuidFlag )
			{
				m_strGuidButtonText.text = "Continue" ;
			}
		}
		
		// 设置特效.
		if(m_nGuidIndex > 1 && m_curEffectGameObj != null)
		{
			m_curEffectGameObj.SetActive(false) ;
		}
		
		string effectName = getGuidEffectObjName( levelID );
		effectName = "guideEffects/" + effectName ;
		
		// The effect must exist as a child at this path under the panel, for example
		// "guideEffects/guide_bear".
		m_curEffectGameObj = this.gameObject.transform.Find(effectName).gameObject;
		m_curEffectGameObj.SetActive(true) ;
	}

	public void playEffect( string strEffectName )
	{
		CookieLog.Log( strEffectName ) ;
	}
}
