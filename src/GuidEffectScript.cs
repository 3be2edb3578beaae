/*
 * Plays tutorial particle effects from an animation event string such as "a:0,3;b:5". Each name
 * maps to indexes into m_goElem. Each effect spawns at its element's local position under this
 * transform and is destroyed after 1.5 s. One named effect also raises the water on the linked
 * guide panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuidEffectScript : MonoBehaviour {

	public GameObject m_guidInfoPanelGameObj = null;

	public GameObject[] m_goElem = new GameObject[8];

	/// <summary>
	/// Parses everything first, then plays. Empty segments and indexes are skipped. A segment
	/// without exactly one colon aborts the call before any effect plays. int.Parse throws on
	/// non-numbers, Dictionary.Add throws on a repeated name, and indexes must fit m_goElem.
	/// "a:0,3;b:5" plays a at elements 0 and 3 and b at 5.
	/// </summary>
	public void runAnimationEvent(string strParams){

		CookieLog.Log(strParams);

		Dictionary<string,List<int>> dictEffectPos = new Dictionary<string, List<int>>();

		string[] list = strParams.Split(";"[0]);
		int nLen = list.Length;
		for(int i = 0;i < nLen;i ++){
			string strEffPos = list[i];
			if(strEffPos == string.Empty){
				continue;
			}
			
			//解析字符串
			string[] list2 = strEffPos.Split(":"[0]);
			int nLen2 = list2.Length;
			if(nLen2 != 2){
				CookieLog.Log(strEffPos + "---error!!!----runAnimationEvent(string strParams)----");
				return;
			}
			string strEffName = list2[0];
			CookieLog.Log(strEffName);
			string strPos = list2[1];
			
			string[] list3 = strPos.Split(","[0]);
			int nLen3 = list3.Length;
			List<int> listFx = new List<int>();
			for(int j = 0;j < nLen3;j ++){
				string strPos1 = list3[j];
				if(strPos1 == string.Empty){
					continue;
				}
				
				int nPos = int.Parse(strPos1);
				listFx.Add(nPos);
			}
			dictEffectPos.Add(strEffName,listFx);
		}

		foreach(string strKey in dictEffectPos.Keys){
			string strEffName = strKey;
			List<int> listFx = dictEffectPos[strKey];
			int nLen4 = listFx.Count;
			for(int j = 0;j < nLen4;j ++){
				// Empty slots are skipped.
				GameObject posGO = m_goElem[listFx[j]];
				if(posGO == null){
					continue;
				}

				playEffect(strEffName,posGO);
				
			}
		}
	}

	/// <summary>
	/// Loads the prefab from prefabs/guideEffects/ plus the name, passing the element's local
	/// position and this transform.
	/// </summary>
	private void playEffect(string strEffectName,GameObject posGO){

		string gameEffPath = "prefabs/guideEffects/" + strEffectName;

		Vector2 pos = posGO.transform.localPosition;

		ParticleEffectObj bonusEffObj = ParticleEffectObj.playEffect (gameEffPath, pos, transform);

		bonusEffObj.delayDestroyEffect(1.5f);

		// Needs this exact name and an assigned panel.
		if(strEffectName == "Guide_elem2bottle_crush" && m_guidInfoPanelGameObj != null){
			//找到水的节点，往上移动
			GuidInfoPanelScript guidInfoPanelScript = m_guidInfoPanelGameObj.GetComponent<GuidInfoPanelScript>();
			guidInfoPanelScript.riseGuideWater();
		}


	}

	public void setAnimationClipFlag(){


	}
	
	/// <summary>
	/// Does nothing when no panel is assigned.
	/// </summary>
	public void resetGuideWater(){
		if(m_guidInfoPanelGameObj != null){
			GuidInfoPanelScript guidInfoPanelScript = m_guidInfoPanelGameObj.GetComponent<GuidInfoPanelScript>();
			guidInfoPanelScript.resetGuideWater();
		}
	}

	public void rePlayEffect(){

		CookieLog.Log ("---rePlayEffect---");
	}
}
