/*
 * Keeps a static, process-wide map from popup panel names to prefab assets loaded from Resources.
 * createPopPanelCache fills the map once for a fixed list of names. getCachePopPanelGO reads from
 * it and returns null for anything not cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopPanelCache : MonoBehaviour {
	
	
	public static bool m_bInitedFlag = false;
	
	public static GameObject m_objPopPanelCacheDir = null;
	public static Dictionary<string, GameObject> m_dictCachePopPanels = new Dictionary<string, GameObject>();
	
	public static PopPanelCache instance = null;
	
	public void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		
	}
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	
	
	public static GameObject getCachePopPanelGO(string strPanelKey)
	{
		
		// An empty key and an unknown key both give null. So does a listed name whose prefab was
		// absent, because Resources.Load returned null and that null was stored.
		if(strPanelKey == string.Empty)
		{
			return null;
		}
		
		bool containFlag = m_dictCachePopPanels.ContainsKey(strPanelKey);
		if(!containFlag)
		{
			return null;
		}
		
		GameObject goPanel = m_dictCachePopPanels[strPanelKey];
		return goPanel;
	}
	
	//预加载弹板缓存中所有弹板，响应速度更快。但由于使用了ugui的缓存。占用内存会增大。
	//一旦使用此方法，则后续应该尽量重用Panel，使用 gameObject.SetActive(true / false ) 而不是每次都使用 Destory(panel.gameObject)
	public static void createPopPanelCache(Transform parent)
	{
		// The flag is set before loading, so every later call returns here at once.
		if(m_bInitedFlag)
		{
			return;
		}
		
		m_bInitedFlag = true;
		
		string[] panelNames = new string[]{ 	"StartPanel",
										"ShopPanel",
										"MessagesPanel",
										"RefillHeartPanel",
										"RatePanel",
										"QuitPanel",
										"PurchaseItemPanel",
										"OutMovePanel",
										"NoticePanel",
										"LevelCompletePanel",
										"InfoPanel",
										"FeedbackPanel",
										"FailedPanel",
									 };
		int length = panelNames.Length;
		
		for(int i = 0; i< length; ++i)
		{
			string strPathTmp = panelNames[i];
			// Each name maps to the Resources path prefabs/Panel/<name>, so "ShopPanel" loads
			// prefabs/Panel/ShopPanel.
			strPathTmp = "prefabs/Panel/" + strPathTmp;
			GameObject objPanel = Resources.Load(strPathTmp, typeof(GameObject)) as GameObject;
			// Add throws on a duplicate key. The listed names are distinct, and the guard above
			// prevents a second pass.
			m_dictCachePopPanels.Add(panelNames[i], objPanel);
		}
	}
	
	
}
