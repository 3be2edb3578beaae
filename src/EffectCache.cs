/*
 * Pools prebuilt particle effects so play-time code reuses hidden instances instead of loading and
 * instantiating prefabs. createEffectCache runs once. It loads each named prefab from Resources,
 * creates up to five inactive copies under one parent, and stores them in a static map by key.
 * getCacheEffect hands out and activates the first copy not marked used. addCacheEffect registers
 * an extra object already marked used. All state is static, so the instance field plays no part in
 * these calls.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wraps one pooled ParticleEffectObj; an entry whose object is gone is skipped by getCacheEffect
/// with a log line.
/// </summary>
public class CACHEEFFECT
{
	public ParticleEffectObj		m_effectObj;
}

/*
 * 免于游戏中动态地加载资源和实例化gameobject
 * 
 */
public class EffectCache : MonoBehaviour
{
	public static EffectCache instance = null;
	/// <summary>
	/// Makes createEffectCache build once per run; Dictionary.Add would throw on the repeated keys.
	/// </summary>
	public static bool		m_bInitedFlag = false;
	public static GameObject	m_objEffectCacheDir = null;
	
	public static Dictionary<string, List<CACHEEFFECT>>	m_dictCacheEffects = new Dictionary<string, List<CACHEEFFECT>>();

	public void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void Start()
	{
		
	}

	/// <summary>
	/// Appends effectObj under strEffectKey, creating the list if needed. It is flagged used, so
	/// getCacheEffect skips it until m_bUsed is cleared. "nut_collect" is neither pooled nor
	/// returned.
	/// </summary>
	public static void addCacheEffect(string strEffectKey, ParticleEffectObj effectObj)
	{
		if(strEffectKey == "nut_collect")
		{
			return;
		}
		effectObj.m_bUsed = true;
		
		CACHEEFFECT temp = new CACHEEFFECT();
		temp.m_effectObj = effectObj;
		bool bHasKey = m_dictCacheEffects.ContainsKey(strEffectKey);
		if(bHasKey)
		{
			m_dictCacheEffects[strEffectKey].Add(temp);
		}
		else
		{
			List<CACHEEFFECT> listTemp = new List<CACHEEFFECT>();
			listTemp.Add(temp);
			m_dictCacheEffects.Add(strEffectKey, listTemp);
		}
	}
	
	/// <summary>
	/// These six keys have an inner "Particle System" child that is cleared and delayed on reuse.
	/// </summary>
	public static bool isWorldTypePSEffect(string strEffectKey)
	{
		if(strEffectKey == "target_collect_ice" || strEffectKey == "target_collect_blackcoc" || strEffectKey == "target_collect_whitecoc" || 
		   strEffectKey == "target_collect_bubblegum" || strEffectKey == "target_collect_bubble" || strEffectKey == "target_collect_jam")
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns null for an unknown key, for "nut_collect" or when every copy is in use, so callers
	/// must handle a miss.
	/// </summary>
	public static ParticleEffectObj getCacheEffect(string strEffectKey)
	{
		if(strEffectKey == "nut_collect")
		{
			return null;
		}
		bool bHasKey = m_dictCacheEffects.ContainsKey(strEffectKey);
		if(!bHasKey)
		{
			return null;
		}
		
		List<CACHEEFFECT> cacheEffects = m_dictCacheEffects[strEffectKey];
		int cnt = cacheEffects.Count;
		for(int i = 0; i < cnt; ++i)
		{
			CACHEEFFECT temp = cacheEffects[i];
			
			if(temp.m_effectObj == null)
			{
				CookieLog.Log("---effect.m_effectObj == null---strEffectKey: " + strEffectKey);
				continue;
			}
			if(temp.m_effectObj.m_bUsed)
			{
				continue;
			}
			
			bool bWorldTypePSEffect = isWorldTypePSEffect(strEffectKey);
			// The child must be named exactly "Particle System"; its start delay is reset to 0.05
			// on each reuse.
			if(bWorldTypePSEffect)
			{
				GameObject detailEffectGo = temp.m_effectObj.m_effectGo.transform.Find("Particle System").gameObject;
				ParticleSystem detailEffectGoPS = detailEffectGo.GetComponent<ParticleSystem>();
				detailEffectGoPS.Clear();		//避免残影
				detailEffectGoPS.startDelay = 0.05f;
			}
			
			temp.m_effectObj.m_effectGo.SetActive(true);
			temp.m_effectObj.m_bUsed = true;
			
			return temp.m_effectObj;
		}
		return null;
	}
	
	//创建所有效果的Cache 目录挂在传入的parent下
	public static void createEffectCache(Transform parent)
	{
		if(m_bInitedFlag)
		{
			return;
		}
		// Set before loading, so a failure partway still blocks a second build.
		m_bInitedFlag = true;

		string[] effectKeys = {
			"save_elembear", "bomb_02", "5plus5crush", "5crush", "4crush_H", "4crush_V", "4crush_HV", "fish_crush", "5_swap",
			"4plusT_crush", "purple_jelly_grow", "chocolate1_jelly_grow", "chocolate2_jelly_grow", 
			"gridmeshTerrain_left", "gridmeshTerrain_right", "gridmeshTerrain_up", "gridmeshTerrain_down", 
			"combine_special_element", "bee_flying_gre", "bee_flying_gre_4", "bee_flying_gre_T", "bomb_01",
			
			"cookiebox_1_crush", "cookiebox_2_crush", "cookiebox_35_crush", "cookiebox_4_crush", "trans4_crush",
			"trans1235_crush", "purplejelly_crush", 
			
			"chocolatejelly_crush", "ice_crush", "iron_crush", "bubblegum_crush", 
			
			"gre_crush", "blue_crush", "yel_crush", "orange_crush", "pur_crush", "red_crush", "5_swap_boom", "fishtarget",
			
			"flash_bg", "movesToProp", 
			
			"target_collect_ice", "target_collect_blackcoc", "target_collect_whitecoc", "target_collect_bubblegum", 
			"hit_ui_target",
			
			"pop_cookiecrush", "pop_great", "pop_perfect", "pop_super", "pop_nomatches",
			"saverabbit12", "saverabbit24", "saverabbit36"
		};
		
		//Instantiate
		m_objEffectCacheDir = new GameObject();
		m_objEffectCacheDir.transform.SetParent(parent);
		m_objEffectCacheDir.name = "effectCacheDir";
		
		int keysLength = effectKeys.Length;
		for(int j = 0; j < keysLength; ++j)
		{
			string keyUrl = effectKeys[j];
			// Prefabs must sit under Resources/prefabs/effects with these names; a missing one
			// logs once and leaves an empty list under its key.
			keyUrl = "prefabs/effects/" + keyUrl;
			GameObject effectLoadObj = (GameObject)Resources.Load(keyUrl, typeof(GameObject));
			
			List<CACHEEFFECT> cacheEffects = new List<CACHEEFFECT>();
			
			//每种特效最多加载5份 部分特效只加载1份
			for(int i = 0; i < 5; ++i)
			{
				CACHEEFFECT temp = new CACHEEFFECT();
				
				ParticleEffectObj newEffectScript = null;
				Vector3 pos = new Vector3(0, 0, 0);
				if(effectLoadObj == null)
				{
					CookieLog.Log("--createEffectCache--error--effectKey: " + effectKeys[j] + "   indexJ: " + i);
					break;
				}
				
				GameObject newEffectObj = GameObject.Instantiate(effectLoadObj, pos, Quaternion.identity);
				newEffectObj.transform.SetParent(m_objEffectCacheDir.transform, false);
				
				newEffectScript = newEffectObj.AddComponent<ParticleEffectObj>();
				// Pooled copies skip effect updates, except bomb_02 and 5_swap.
				newEffectScript.m_bNoNeedUpdateEffect = true;
				newEffectScript.m_effectGo = newEffectObj;

				if(effectKeys[j] == "bomb_02" || effectKeys[j] == "5_swap")
				{
					newEffectScript.m_bNoNeedUpdateEffect = false;
				}

				// Copies start inactive and unused until getCacheEffect activates them.
				newEffectObj.SetActive(false);

				temp.m_effectObj = newEffectScript;
				cacheEffects.Add(temp);
				
				// These six keys get a single copy, so a second request while it is in use misses.
				if(effectKeys[j] == "5plus5crush" || effectKeys[j] == "pop_cookiecrush" || effectKeys[j] == "pop_great" 
				   || effectKeys[j] == "pop_perfect" || effectKeys[j] == "pop_super" || effectKeys[j] == "pop_nomatches")
				{
					break;
				}
			}
			
			m_dictCacheEffects.Add(effectKeys[j], cacheEffects);
		}
	}
}
