/*
 * Spawns animated effect objects from prefabs under Resources at board positions, and reuses
 * instances through EffectCache, keyed by the last segment of the prefab path. The static
 * CreateAndShow overloads turn an effect type, and for some types a tile tag or bear size, into a
 * prefab path, then look up the cache under that key. On a hit they move and reactivate the cached
 * instance; on a miss they instantiate the prefab, add this component to the new object, parent it
 * and register it. Each returned instance restarts its first animation clip through playAni.
 * Update either makes an instance follow its tile or, once the tile is gone, deactivates it for
 * reuse, while delayRemoveEffect and delayDestroyEffect deactivate or destroy it after a timer.
 */
using UnityEngine;
using System.Collections;
using SODA;
public class ParticleEffectObj : MonoBehaviour {

	/// <summary>
	/// Tile whose position Update copies each frame when following is enabled; if it becomes null
	/// while m_effectGo still exists, Update hands the effect back through reuseCacheEffect.
	/// </summary>
	private Tile m_effectTile = null;
	/// <summary>
	/// Root object of the instantiated prefab. This component is added to that same object, so for
	/// instances created here it is also this component's gameObject. removeEffect sets it to null.
	/// </summary>
	public GameObject m_effectGo = null;
	/// <summary>
	/// When true, Update does nothing. Creation sets it true except for the looping types listed in
	/// the main overload, and both delay methods set it true so that Update does not recycle the
	/// effect while the timer runs.
	/// </summary>
	public bool m_bNoNeedUpdateEffect = false;
	
	/// <summary>
	/// Refreshed on every CreateAndShow call, because one cached object can serve several types;
	/// reuseCacheEffect reads it to pick the per-type child cleanup.
	/// </summary>
	private enumParticleEffectType m_enumPSEffectType = enumParticleEffectType.enumPSEffectType_Leaf;
	
	/// <summary>
	/// Set false by reuseCacheEffect and true by removeEffect.
	/// </summary>
	public bool m_bUsed = false;
	
	/// <summary>
	/// Looked up lazily by playAni and then kept; the default state name is taken from the
	/// controller's first clip once and reused on later plays.
	/// </summary>
	private Animator m_animator;
	string m_strDefaultStateName = string.Empty;


	/// <summary>
	/// Gets the effect GO.
	/// </summary>
	/// <returns>The effect GO.</returns>
	public GameObject getEffectGO()
	{
		return m_effectGo;
	}
	
	
	/// <summary>
	/// Create and show.
	/// </summary>
	/// <returns>The and show.</returns>
	/// <param name="effectTile">Effect tile.</param>
	/// <param name="effectType">Effect type.</param>
	public static ParticleEffectObj CreateAndShow(BEAR bear, Tile effectTile,enumParticleEffectType effectType)
	{
		int nVertical = 1;
		if (bear.width > bear.height)
		{
			nVertical = 2;
		}
		
		string prefabPath = "prefabs/effects/saverabbit12";
		if (bear.width * bear.height == 8)
		{
			prefabPath = "prefabs/effects/saverabbit24";
		}
		else if (bear.width * bear.height == 18)
		{
			prefabPath = "prefabs/effects/saverabbit36";
		}
		else
		{
			
		}
		
		// Fractional centres are passed as they are, because GetGridIndexPosInWorldSpace takes a
		// Vector2, so a bear centred between cells lands between them.
		float nCol = bear.fCenterCol;//不能四舍五入
		float nCow = bear.fCenterRow;//不能四舍五入
		
		Vector2 posTile = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol,nCow));
		
		// The cache key is the file name after the last slash, for example
		// "prefabs/effects/saverabbit24" becomes "saverabbit24".
		int nPos = prefabPath.LastIndexOf('/');
		string strTag = prefabPath.Substring(nPos+1, prefabPath.Length - nPos - 1);
		// On a cache hit, nVertical is set again because 4x2 and 2x4 bears share one cached prefab
		// but need different orientations.
		ParticleEffectObj particleEffect = EffectCache.getCacheEffect(strTag);
		if (particleEffect != null)
		{
			particleEffect.m_effectGo.transform.position = new Vector3(posTile.x,posTile.y,-5.0f);
			particleEffect.m_effectGo.SetActive(true);
			
			Animator ator_current = particleEffect.m_effectGo.GetComponent<Animator>();
			int nVerticalHash = Animator.StringToHash("nVertical");
			ator_current.SetInteger(nVerticalHash,nVertical);
	
			particleEffect.m_effectTile = effectTile;
			particleEffect.m_enumPSEffectType = effectType;			
			
			// Bear effects stay where they were placed and do not follow the tile in Update.
			particleEffect.m_bNoNeedUpdateEffect = true;
			
			particleEffect.playAni();
			
			return particleEffect;
		}
		
		GameObject go = Resources.Load(prefabPath, typeof(GameObject)) as GameObject;
		
		ParticleEffectObj particleEffectAdd = null;
		if (go != null)
		{
			GameObject node = Instantiate(go, new Vector3(posTile.x,posTile.y,-5.0f), Quaternion.identity);
			node.SetActive(true);
			
			particleEffectAdd = node.AddComponent<ParticleEffectObj>();
			Animator ator_current = node.GetComponent<Animator>();
			int nVerticalHash = Animator.StringToHash("nVertical");
			ator_current.SetInteger(nVerticalHash,nVertical);
			
			// With worldPositionStays false, the spawn coordinates are kept as local coordinates
			// under the cache directory.
			node.transform.SetParent(EffectCache.m_objEffectCacheDir.transform, false);
			
			particleEffectAdd.m_effectGo = node;
			particleEffectAdd.m_effectTile = effectTile;
			particleEffectAdd.m_enumPSEffectType = effectType;
			
			particleEffectAdd.m_bNoNeedUpdateEffect = true;
			
			
			// Registered under the same key that getCacheEffect is queried with above, so the next
			// bear of this area reuses this instance.
			EffectCache.addCacheEffect(strTag,particleEffectAdd);
		} 
		else 
		{
			CookieLog.Log("error!! - dfasfasfadsfa");
		}

		particleEffectAdd.playAni();

		return particleEffectAdd;
	}
	
	/// <summary>
	/// Create and show.
	/// </summary>
	/// <returns>The and show.</returns>
	/// <param name="posEffect">Position effect.</param>
	/// <param name="effectType">Effect type.</param>
	public static ParticleEffectObj CreateAndShow(Vector2 posEffect, enumParticleEffectType effectType, Transform parent)
	{
		ParticleEffectObj particleEffect = CreateAndShow(posEffect,effectType, string.Empty, false);
		particleEffect.m_effectGo.transform.SetParent(parent);
		return particleEffect;
	}
	
	/// <summary>
	/// Create and show.
	/// </summary>
	/// <returns>The and show.</returns>
	/// <param name="posEffect">Position effect.</param>
	/// <param name="effectType">Effect type.</param>
	public static ParticleEffectObj CreateAndShow(Vector2 posEffect, enumParticleEffectType effectType)
	{
		// An empty tag makes each tag-dependent type fall back to its default path, or to no path
		// for bottles and honeycomb-free cases without a default.
		return CreateAndShow(posEffect,effectType, string.Empty, false);
	}
	
	/// <summary>
	/// Create and show.
	/// </summary>
	/// <returns>The and show.</returns>
	/// <param name="posEffect">Position effect.</param>
	/// <param name="effectType">Effect type.</param>
	public static ParticleEffectObj CreateAndShow(Vector2 posEffect, enumParticleEffectType effectType, string strTag)
	{
		// Same as the main overload with bJam false.
		return CreateAndShow(posEffect,effectType, strTag, false);
	}
	/// <summary>
	/// Resolves a prefab path from the type and, for some types, the tag, then shares the
	/// cache-then-load sequence with the bear overload. Returns null when no path matches or the
	/// load fails and there is no cache entry.
	/// </summary>
	public static ParticleEffectObj CreateAndShow(Vector2 posEffect, enumParticleEffectType effectType, string strTag, bool bJam)
	{
		string strEffectPath = string.Empty;
		GameObject goEffect = null;
		switch(effectType)
		{	
		//--------从界面屏幕的位置坐标飞过去--------------
		case enumParticleEffectType.EnumPSEffectType_SAVEELEMBEAR:
			strEffectPath = "prefabs/effects/save_elembear";
			break;
		case enumParticleEffectType.EnumPSEffectType_WATERBUBBLE:
			strEffectPath = "prefabs/effects/waterBubble";
			break;
			
		// Only the exact tags elem1_bottle to elem6_bottle select a prefab; any other tag leaves
		// the path empty, so nothing is loaded.
		case enumParticleEffectType.EnumPSEffectType_SAVEELEMBOTTLE:
			strEffectPath = string.Empty;
			if (strTag == "elem1_bottle") 
			{
				strEffectPath = "prefabs/effects/save_elem1Bottle";
			} 
			else if(strTag == "elem2_bottle")
			{
				strEffectPath = "prefabs/effects/save_elem2Bottle";
			}
			else if(strTag == "elem3_bottle")
			{
				strEffectPath = "prefabs/effects/save_elem3Bottle";
			}
			else if(strTag == "elem4_bottle")
			{
				strEffectPath = "prefabs/effects/save_elem4Bottle";
			}
			else if(strTag == "elem5_bottle")
			{
				strEffectPath = "prefabs/effects/save_elem5Bottle";
			}
			else if(strTag == "elem6_bottle")
			{
				strEffectPath = "prefabs/effects/save_elem6Bottle";
			}
			
			break;
		case enumParticleEffectType.EnumPSEffectType_FLYTARGETELEMBEAR:
			strEffectPath = "prefabs/effects/fly_elembear";
			break;
			
		case enumParticleEffectType.EnumPSEffectType_BOMBT2:
			strEffectPath = "prefabs/effects/bomb_02";
			break;
		case enumParticleEffectType.EnumPSEffectType_BOMBT1:
			strEffectPath = "prefabs/effects/bomb_01";
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECTSWAPTWO5:
			strEffectPath = "prefabs/effects/5plus5crush";
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECT5:
			strEffectPath = "prefabs/effects/5crush";
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECT4H:
			strEffectPath = "prefabs/effects/4crush_H";
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECT4V:
			strEffectPath = "prefabs/effects/4crush_V";
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECT4HV:
			strEffectPath = "prefabs/effects/4crush_HV";
			break;
		case enumParticleEffectType.EnumPSEffectType_FISH_PRECRUSH:
			strEffectPath = "prefabs/effects/fish_crush";
			break;
			
		//计算数据道具效果	
		case enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY:
			// Reading the shared flag also clears it, so only the first energy effect after the
			// flag is set gets the booster3 variant and later ones get 5_swap.
			bool bUseProp = TileMap.GetInstance().m_bUseBooster3Flag;
			if(bUseProp)
			{
				TileMap.GetInstance().m_bUseBooster3Flag = false;
				strEffectPath = "prefabs/effects/booster3_swap";
			}
			else
			{
				strEffectPath = "prefabs/effects/5_swap";
			}
			
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECT4HV_T:
			strEffectPath = "prefabs/effects/4plusT_crush";
			break;
			
		
		case enumParticleEffectType.EnumPSEffectType_GROWBLACKCOC:
			strEffectPath = "prefabs/effects/purple_jelly_grow";
			break;
		case enumParticleEffectType.EnumPSEffectType_GROWWHITECOC1:
			strEffectPath = "prefabs/effects/chocolate1_jelly_grow";
			break;
		case enumParticleEffectType.EnumPSEffectType_GROWWHITECOC2:
			strEffectPath = "prefabs/effects/chocolate2_jelly_grow";
			break;
		case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_L:
			strEffectPath = "prefabs/effects/gridmeshTerrain_left";
			break;
		case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_R:
			strEffectPath = "prefabs/effects/gridmeshTerrain_right";
			break;
		case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_T:
			strEffectPath = "prefabs/effects/gridmeshTerrain_up";
			break;
		case enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_B:
			strEffectPath = "prefabs/effects/gridmeshTerrain_down";
			break;
			
		case enumParticleEffectType.EnumPSEffectType_CreateProp:
			strEffectPath = "prefabs/effects/combine_special_element";
			break;
			
		case enumParticleEffectType.EnumPSEffectType_EFFECT_BOMB:
			strEffectPath = "prefabs/effects/bomb_01";
			break;
		case enumParticleEffectType.EnumPSEffectType_EFFECT_SUPERBOMB:
			strEffectPath = "prefabs/effects/bomb_bomb";
			break;
		case enumParticleEffectType.EnumPSEffectType_FISHFLY:
			// Default before the tag checks, so an unmatched tag still gets the green bee.
			strEffectPath = "prefabs/effects/bee_flying_gre";
			if (strTag == "elem1_fish") 
			{
				strEffectPath = "prefabs/effects/bee_flying_gre";
			} 
			else if(strTag == "elem2_fish")
			{
				strEffectPath = "prefabs/effects/bee_flying_blue";
			}
			else if(strTag == "elem3_fish")
			{
				strEffectPath = "prefabs/effects/bee_flying_yel";
			}
			else if(strTag == "elem4_fish")
			{
				strEffectPath = "prefabs/effects/bee_flying_orange";
			}
			else if(strTag == "elem5_fish")
			{
				strEffectPath = "prefabs/effects/bee_flying_red";
			}
			else if(strTag == "elem6_fish")
			{
				strEffectPath = "prefabs/effects/bee_flying_pur";
			}
			else if(strTag == "honeycomb_bee")
			{
				strEffectPath = "prefabs/effects/bee_flying_honeycomb";
			}
			else
			{
			}
			break;
		case enumParticleEffectType.EnumPSEffectType_FISHFLY_HV:
			strEffectPath = "prefabs/effects/bee_flying_gre_4";
			// Substring tests, so both "elem3" and "elem3_fish" select yel_4. The checks run in
			// order, so a tag containing both "elem1" and another elem name picks green.
			if (strTag.Contains("elem1")) 
			{
				strEffectPath = "prefabs/effects/bee_flying_gre_4";
			} 
			else if(strTag.Contains("elem2"))
			{
				strEffectPath = "prefabs/effects/bee_flying_blue_4";
			}
			else if(strTag.Contains("elem3"))
			{
				strEffectPath = "prefabs/effects/bee_flying_yel_4";
			}
			else if(strTag.Contains("elem4"))
			{
				strEffectPath = "prefabs/effects/bee_flying_orange_4";
			}
			else if(strTag.Contains("elem5"))
			{
				strEffectPath = "prefabs/effects/bee_flying_red_4";
			}
			else if(strTag.Contains("elem6"))
			{
				strEffectPath = "prefabs/effects/bee_flying_pur_4";
			}
			else
			{
			}
			break;
		case enumParticleEffectType.EnumPSEffectType_FISHFLY_T:
			strEffectPath = "prefabs/effects/bee_flying_gre_T";
			if (strTag.Contains("elem1")) 
			{
				strEffectPath = "prefabs/effects/bee_flying_gre_T";
			} 
			else if(strTag.Contains("elem2"))
			{
				strEffectPath = "prefabs/effects/bee_flying_blue_T";
			}
			else if(strTag.Contains("elem3"))
			{
				strEffectPath = "prefabs/effects/bee_flying_yel_T";
			}
			else if(strTag.Contains("elem4"))
			{
				strEffectPath = "prefabs/effects/bee_flying_orange_T";
			}
			else if(strTag.Contains("elem5"))
			{
				strEffectPath = "prefabs/effects/bee_flying_red_T";
			}
			else if(strTag.Contains("elem6"))
			{
				strEffectPath = "prefabs/effects/bee_flying_pur_T";
			}
			else
			{
			}
			break;
		// Order matters because several checks are substring tests. "trans4" is tested exactly
		// before Contains("trans"), "blackcoc" before "coc", and "netTerrain" before "net"; for
		// example "blackcoc2" also contains "coc" but reaches purplejelly first. "elem1_bottle"
		// fails the exact "elem1" test and falls through to the bottle checks. Unmatched tags keep
		// fish_crush.
		case enumParticleEffectType.EnumPSEffectType_DelElem:
			strEffectPath = "prefabs/effects/fish_crush";
			
			if(strTag == "rainbowcake")
			{
				strEffectPath = "prefabs/effects/rainbowcake_crush";
			}
			else if(strTag == "cookie1")
			{
				strEffectPath = "prefabs/effects/cookiebox_1_crush";
			}
			else if(strTag == "cookie2")
			{
				strEffectPath = "prefabs/effects/cookiebox_2_crush";
			}
			else if(strTag == "cookie3")
			{
				// cookie3 and cookie5 share one prefab and therefore one cache key.
				strEffectPath = "prefabs/effects/cookiebox_35_crush";
			}
			else if(strTag == "cookie4")
			{
				strEffectPath = "prefabs/effects/cookiebox_4_crush";
			}
			else if(strTag == "cookie5")
			{
				strEffectPath = "prefabs/effects/cookiebox_35_crush";
			}
			else if(strTag == "trans4")
			{
				strEffectPath = "prefabs/effects/trans4_crush";
			}
			else if(strTag.Contains("trans"))
			{
				strEffectPath = "prefabs/effects/trans1235_crush";
			}
			else if(strTag.Contains("blackcoc"))
			{
				strEffectPath = "prefabs/effects/purplejelly_crush";
			} 
			else if(strTag.Contains("coc"))
			{
				strEffectPath = "prefabs/effects/chocolatejelly_crush";
			}	
			else if(strTag.Contains("ice"))
			{
				strEffectPath = "prefabs/effects/ice_crush";
			}
			else if(strTag.Contains("netTerrain"))
			{
				strEffectPath = "prefabs/effects/bubblegum_crush";
			}
			else if(strTag.Contains("net"))
			{
				strEffectPath = "prefabs/effects/iron_crush";
			}
			else if (strTag == "elem1") 
			{
				strEffectPath = "prefabs/effects/gre_crush";
			} 
			else if(strTag == "elem2")
			{
				strEffectPath = "prefabs/effects/blue_crush";
			}
			else if(strTag == "elem3")
			{
				strEffectPath = "prefabs/effects/yel_crush";
			}
			else if(strTag == "elem4")
			{
				strEffectPath = "prefabs/effects/orange_crush";
			}
			else if(strTag == "elem5")
			{
				strEffectPath = "prefabs/effects/pur_crush";
			}
			else if(strTag == "elem6")
			{
				strEffectPath = "prefabs/effects/red_crush";
			}
			else if(strTag == "elem_5")
			{
				strEffectPath = "prefabs/effects/5_swap_boom";
			}
			else if(strTag == "bubble")
			{
				strEffectPath = "prefabs/effects/bubble_crush";
			}
			else if(strTag == "balloon")
			{
				strEffectPath = "prefabs/effects/balloon_crush";
			}
			else if(strTag == "pretzel")
			{
				strEffectPath = "prefabs/effects/pretzel_crush";
			}
			
			else if (strTag == "elem1_bottle") 
			{
				strEffectPath = "prefabs/effects/elem1_bottle_crush";
			} 
			else if(strTag == "elem2_bottle")
			{
				strEffectPath = "prefabs/effects/elem2_bottle_crush";
			}
			else if(strTag == "elem3_bottle")
			{
				strEffectPath = "prefabs/effects/elem3_bottle_crush";
			}
			else if(strTag == "elem4_bottle")
			{
				strEffectPath = "prefabs/effects/elem4_bottle_crush";
			}
			else if(strTag == "elem5_bottle")
			{
				strEffectPath = "prefabs/effects/elem5_bottle_crush";
			}
			else if(strTag == "elem6_bottle")
			{
				strEffectPath = "prefabs/effects/elem6_bottle_crush";
			}
			else if(strTag == "elem7_bottle")
			{
				strEffectPath = "prefabs/effects/elem7_bottle_crush";
			}
			
			break;
		case enumParticleEffectType.EnumPSEffectType_BOTTLEBREATH:
			// elem1 tags and tags matching none of the checks below both use the elem1 animation.
			strEffectPath = "prefabs/effects/elem1_bottle_anim";
			
			if (strTag.Contains("elem2")) 
			{
				strEffectPath = "prefabs/effects/elem2_bottle_anim";
			} 
			else if(strTag.Contains("elem3"))
			{
				strEffectPath = "prefabs/effects/elem3_bottle_anim";
			}
			else if(strTag.Contains("elem4"))
			{
				strEffectPath = "prefabs/effects/elem4_bottle_anim";
			}
			else if(strTag.Contains("elem5"))
			{
				strEffectPath = "prefabs/effects/elem5_bottle_anim";
			}
			else if(strTag.Contains("elem6"))
			{
				strEffectPath = "prefabs/effects/elem6_bottle_anim";
			}
			else if(strTag.Contains("elem7"))
			{
				strEffectPath = "prefabs/effects/elem7_bottle_anim";
			}
			
			break;
		case enumParticleEffectType.EnumPSEffectType_FishSel:
			strEffectPath = "prefabs/effects/fishtarget";
			break;
		case enumParticleEffectType.EnumPSEffectType_FLASHBG:
			strEffectPath = "prefabs/effects/flash_bg";
			break;
		case enumParticleEffectType.EnumPSEffectType_MOVESTOPROP:
			strEffectPath = "prefabs/effects/movesToProp";	
			break;
		case enumParticleEffectType.EnumPSEffectType_NUTOUT:
			strEffectPath = "prefabs/effects/nut_collect";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COLLECTICE:
			strEffectPath = "prefabs/effects/target_collect_ice";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COLLECTBUBBLE:
			strEffectPath = "prefabs/effects/target_collect_bubble";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COLLECTJAM:
			strEffectPath = "prefabs/effects/target_collect_jam";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COLLECTBLACKCOC:
			strEffectPath = "prefabs/effects/target_collect_blackcoc";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COLLECTCOC:
			strEffectPath = "prefabs/effects/target_collect_whitecoc";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COLLECTNETTERRAIN:
			strEffectPath = "prefabs/effects/target_collect_bubblegum";	
			break;
		case enumParticleEffectType.EnumPSEffectType_TARGETHITUI:
			strEffectPath = "prefabs/effects/hit_ui_target";
			break;
		case enumParticleEffectType.EnumPSEffectType_COOKIEBLAST:
			strEffectPath = "prefabs/effects/pop_cookiecrush";
			break;
		case enumParticleEffectType.EnumPSEffectType_GREAT:
			strEffectPath = "prefabs/effects/pop_great";
			break;
		case enumParticleEffectType.EnumPSEffectType_PERFECT:
			strEffectPath = "prefabs/effects/pop_perfect";
			break;
		case enumParticleEffectType.EnumPSEffectType_SUPER:
			strEffectPath = "prefabs/effects/pop_super";
			break;
		case enumParticleEffectType.EnumPSEffectType_NOMATCHES:
			strEffectPath = "prefabs/effects/pop_nomatches";
			break;
		
		case enumParticleEffectType.EnumPSEffectType_ELEMBEARBREATH:
			strEffectPath = "prefabs/effects/elembear_breath";	
			
			// Only the exact tag nut1 switches to the bubble variant.
			if (strTag == "nut1") 
			{
				strEffectPath = "prefabs/effects/elembearBubble_breath";
			}
			
			break;
		case enumParticleEffectType.EnumPSEffectType_5ELEMBREATH:
			strEffectPath = "prefabs/effects/5element";	
			break;
		case enumParticleEffectType.EnumPSEffectType_RAINBOWCAKE:
			strEffectPath = "prefabs/effects/rainbowcake";	
			break;
		case enumParticleEffectType.EnumPSEffectType_JAMGROW:
			strEffectPath = "prefabs/effects/jam_grow";	
			break;
		case enumParticleEffectType.EnumPSEffectType_BUBBLEBREATH:
			strEffectPath = "prefabs/effects/bubble_anim";	
			break;
		case enumParticleEffectType.EnumPSEffectType_COMBPROPTIP:
			strEffectPath = "prefabs/effects/booster_tip";	
			break;
			
		case enumParticleEffectType.EnumPSEffectType_PORTALIN:
			strEffectPath = "prefabs/effects/portalIn";	
			break;
		case enumParticleEffectType.EnumPSEffectType_PORTALOUT:
			strEffectPath = "prefabs/effects/portalOut";	
			break;
			
		case enumParticleEffectType.EnumPSEffectType_USEHONEYCOMB:
			// Unmatched honeycomb tags keep the 2_1 default.
			strEffectPath = "prefabs/effects/save_honeycomb21";	
			if (strTag == "honeycomb2_1") 
			{
				strEffectPath = "prefabs/effects/save_honeycomb21";
			} 
			else if(strTag == "honeycomb1_2")
			{
				strEffectPath = "prefabs/effects/save_honeycomb12";
			}
			else if(strTag == "honeycomb4_2")
			{
				strEffectPath = "prefabs/effects/save_honeycomb42";
			}
			else if(strTag == "honeycomb2_4")
			{
				strEffectPath = "prefabs/effects/save_honeycomb24";
			}
			else
			{
			}
			break;
		default:
			break;
		}
		
		// Same keying as in the bear overload. When no path was chosen, nPos is -1 and the key is
		// the empty string; the load below is then skipped.
		int nPos = strEffectPath.LastIndexOf('/');
		string strCacheTag = strEffectPath.Substring(nPos+1, strEffectPath.Length - nPos - 1);
		ParticleEffectObj particleEffect = EffectCache.getCacheEffect(strCacheTag);
		// A hit refreshes only position, active state and type. The instance keeps its previous
		// m_bNoNeedUpdateEffect and m_effectTile, and the Tile overload sets the tile afterwards.
		if (particleEffect != null)
		{
			particleEffect.m_effectGo.transform.position = new Vector3(posEffect.x,posEffect.y,-5.0f);
			particleEffect.m_effectGo.SetActive(true);
			particleEffect.m_enumPSEffectType = effectType;
			
			particleEffect.playAni();
	
			return particleEffect;
		}
		
		if (strEffectPath != string.Empty) 
		{
			goEffect = Resources.Load(strEffectPath, typeof(GameObject)) as GameObject;
		}
		
		if (goEffect != null) 
		{
			GameObject node = Instantiate(goEffect, new Vector3(posEffect.x,posEffect.y,-5.0f), Quaternion.identity);
			particleEffect = node.AddComponent<ParticleEffectObj>();
			particleEffect.m_bNoNeedUpdateEffect = true;
			particleEffect.m_effectGo = node;
			
			//用脚本控制激活和释放
			if(strCacheTag == "nut_collect")
			{
				node.transform.SetParent(LevelDataMapUtil.instance.m_objEffectDir.transform, false);
			}
			else
			{
				node.transform.SetParent(EffectCache.m_objEffectCacheDir.transform, false);
			}
			
			// These types follow their tile each frame in Update, so following is re-enabled for
			// them. It also means they are recycled once m_effectTile is null.
			if(effectType == enumParticleEffectType.EnumPSEffectType_BOMBT2 
			   || effectType == enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY
			   || effectType == enumParticleEffectType.EnumPSEffectType_ELEMBEARBREATH 
			   || effectType == enumParticleEffectType.EnumPSEffectType_5ELEMBREATH
			   || effectType == enumParticleEffectType.EnumPSEffectType_BUBBLEBREATH
			   || effectType == enumParticleEffectType.EnumPSEffectType_RAINBOWCAKE
			   || effectType == enumParticleEffectType.EnumPSEffectType_BOTTLEBREATH
			   || effectType == enumParticleEffectType.EnumPSEffectType_COMBPROPTIP)
			{
				particleEffect.m_bNoNeedUpdateEffect = false;
			}
			particleEffect.m_enumPSEffectType = effectType;
			
		
			// Types that share a prefab, such as BOMBT1 and EFFECT_BOMB on bomb_01, share one
			// cache key.
			EffectCache.addCacheEffect(strCacheTag,particleEffect);
		} 
		else 
		{
			CookieLog.Log("---load effect prefab error!!---strEffectPath : " + strEffectPath);
		}
		
		// If the prefab failed to load and there was no cache hit, particleEffect is null here and
		// null is returned.
		if (particleEffect != null)
			particleEffect.playAni();
	
		return particleEffect;
	}
	
	/// <summary>
	/// Create and show.
	/// </summary>
	/// <param name="effectTile">Effect tile.</param>
	/// <param name="effectType">Effect type.</param>
	public static ParticleEffectObj CreateAndShow(Tile effectTile,enumParticleEffectType effectType)
	{
		Vector2 posTile = effectTile.gameObject.transform.position;
		string strTag = effectTile.tag;
		
		bool bJam = effectTile.m_bJamBeeFlag;
		
		ParticleEffectObj particleEffect = CreateAndShow(posTile,effectType,strTag,bJam);
		if (particleEffect == null)
			return null;
		particleEffect.m_effectTile = effectTile;
		particleEffect.m_enumPSEffectType = effectType;
		
		bool bBreath5 = (effectType == enumParticleEffectType.EnumPSEffectType_5ELEMBREATH);
		bool bPortalIn = (effectType == enumParticleEffectType.EnumPSEffectType_PORTALIN);
		bool bPortalOut = (effectType == enumParticleEffectType.EnumPSEffectType_PORTALOUT);
		
		bool bBottleBreath = (effectType == enumParticleEffectType.EnumPSEffectType_BOTTLEBREATH);
		bool bElemBearBreath = (effectType == enumParticleEffectType.EnumPSEffectType_ELEMBEARBREATH);
		
		if(bBreath5 || bPortalIn || bPortalOut || bBottleBreath || bElemBearBreath)
		{
			// Breath and portal effects move under the tile's parent. With worldPositionStays
			// false, their current local coordinates are now read in that parent's space.
			particleEffect.m_effectGo.transform.SetParent(particleEffect.m_effectTile.transform.parent, false);
			
		}
		
		return particleEffect;
	}
	
	
	/// <summary>
	/// Loads the given path directly, bypassing both the type mapping and the cache, and parents
	/// the result under the caller's transform. It does not call playAni. Returns null when the
	/// path is empty or the load fails.
	/// </summary>
	public static ParticleEffectObj playEffect(string strEffectPath, Vector2 posEffect, Transform parent)
	{
		ParticleEffectObj particleEffect = null;
		GameObject goEffect = null;

		if (strEffectPath != string.Empty) 
		{
			goEffect = Resources.Load(strEffectPath, typeof(GameObject)) as GameObject;
		}
		
		if (goEffect != null) 
		{
			GameObject node = Instantiate(goEffect, new Vector3(posEffect.x,posEffect.y,-5.0f), Quaternion.identity);
			
			node.transform.SetParent(parent, false);
			
			particleEffect = node.AddComponent<ParticleEffectObj>();
			particleEffect.m_bNoNeedUpdateEffect = true;
			particleEffect.m_effectGo = node;
		}
	
		return particleEffect;
	}
	
	/// <summary>
	/// Plays the ani.
	/// </summary>
	private void playAni()
	{
		if (m_animator == null) 
		{
			m_animator = GetComponent<Animator>();
		}
		if (m_animator == null) 
		{
			m_animator = GetComponentInChildren<Animator>();
		}
		if (m_animator != null && m_strDefaultStateName == string.Empty && m_animator.runtimeAnimatorController != null) 
		{
			m_strDefaultStateName = m_animator.runtimeAnimatorController.animationClips[0].name;
		}
		if(m_animator != null)
		{
			m_animator.Play(m_strDefaultStateName,-1,0f);
		}
		
	}
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
	
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{	
		// Following is off for most one-shot effects, so for them this frame work is skipped.
		if (m_bNoNeedUpdateEffect) 
		{
			return;
		}
		if (m_effectGo != null && m_effectTile != null)
		{
			Vector3 nn = m_effectTile.gameObject.transform.position;
			m_effectGo.transform.position = new Vector3(nn.x,nn.y,-5.0f);
		}
		// Losing the tile reference is the signal to hide the effect and return it to reuse.
		if (m_effectGo != null && m_effectTile == null)
		{
			reuseCacheEffect();
		}
	}


	//重用
	public void reuseCacheEffect()
	{
		m_effectGo.SetActive(false);
		m_bUsed = false;
		
		if(m_enumPSEffectType == enumParticleEffectType.EnumPSEffectType_FISHFLY 
			|| m_enumPSEffectType == enumParticleEffectType.EnumPSEffectType_FISHFLY_HV 
			|| m_enumPSEffectType == enumParticleEffectType.EnumPSEffectType_FISHFLY_T)
		{
			//特效蜂蜜动画
			Transform t_bee = transform.Find("bee");
			if(t_bee == null)
				return;
				
			Transform t_jambee = t_bee.Find("bee_jam");
			if(t_jambee == null)
				return;
				
			Destroy(t_jambee.gameObject);
		}
		
		if(m_enumPSEffectType == enumParticleEffectType.EnumPSEffectType_RAINBOWCAKE)//彩虹果子
		{
			// Hides the children named elem1 to elem6 under the effect root.
			for(int i=1;i<=6;i++)
			{
				string nn = "elem"+i.ToString();
				string strElem = nn;
				GameObject objElem = m_effectGo.transform.Find(strElem).gameObject;
				objElem.SetActive(false);
			}
		}
		
		if(m_enumPSEffectType == enumParticleEffectType.EnumPSEffectType_BEAR)//小熊
		{
			// Resets the root scale and local position, then the scale of the "New Sprite" child
			// if it exists.
			m_effectGo.transform.localScale = new Vector3(1f,1f,1f);
			m_effectGo.transform.localPosition = new Vector3(0f,0f,0f);
			Transform newSprite = transform.Find("New Sprite");
			if(newSprite == null)
				return;
				
			newSprite.transform.localScale = new Vector3(1f,1f,1f);
		}
		
		
	}
	
	/// <summary>
	/// Removes the effect.
	/// </summary>
	private void removeEffect()
	{
		// Because this component sits on m_effectGo for instances created here, destroying it
		// removes the component too. Clearing the field stops Update from touching it before
		// destruction completes.
		m_bUsed = true;
		
		Destroy(m_effectGo);
		m_effectGo = null;
	}
	
	/// <summary>
	/// Del the effect.
	/// </summary>
	/// <returns>The effect.</returns>
	/// <param name="ftime">Ftime.</param>
	private IEnumerator delayDelEffect(float ftime)
	{
		// The wait uses scaled time, because WaitForSeconds does.
		yield return new WaitForSeconds(ftime);
		
		reuseCacheEffect();
	}
	
	/// <summary>
	/// Delayes the remove effect.
	/// </summary>
	/// <param name="ftime">Ftime.</param>
	public void delayRemoveEffect(float ftime)
	{
		// Following and auto-recycling are disabled first, so the effect stays put and is not
		// returned early by Update during the wait.
		m_bNoNeedUpdateEffect = true;
		StartCoroutine(delayDelEffect(ftime));
	}
	
	/// <summary>
	/// Delayes the destroy effect.
	/// </summary>
	/// <param name="ftime">Ftime.</param>
	public void delayDestroyEffect(float ftime)
	{
		// As with delayRemoveEffect, Update is silenced for the wait; afterwards the object is
		// destroyed rather than hidden.
		m_bNoNeedUpdateEffect = true;
		StartCoroutine(delayDestroyEffectFun(ftime));
	}
	
	/// <summary>
	/// Dels the destroy effect.
	/// </summary>
	/// <returns>The destroy effect.</returns>
	/// <param name="ftime">Ftime.</param>
	private IEnumerator delayDestroyEffectFun(float ftime)
	{
		yield return new WaitForSeconds(ftime);
		
		removeEffect();
	}

}
