/*
 * Drives occasional idle animations through the Animator's nPlayMode integer. While the mode is 0,
 * Update rolls a random number each frame and, for two effect names, may pick mode 1 or 2.
 * playMultiClipEffect applies the new mode, and a coroutine sets it back to 0 after 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
using SODA;

public class SelectLevelSceneEffectObj : MonoBehaviour {

	private GameObject m_effectGo = null;
	
	private Animator m_animator;
	
	private int m_nPlayMode;
	
	public string m_strEffectName = string.Empty;
	
	void Awake()
	{
		m_nPlayMode = 0;
		m_animator = GetComponent<Animator>();
		m_animator.SetInteger("nPlayMode",m_nPlayMode);
	}
	
	void Start ()
	{
	
	}
	
	void OnDestroy()
	{
	
	}
	
	public void playMultiClipEffect(int nPlayMode)
	{
		// Requests for the current mode are ignored, so at most one reset coroutine is started per
		// change.
		if(m_nPlayMode == nPlayMode)
			return;
			
		m_nPlayMode = nPlayMode;
		m_animator.SetInteger("nPlayMode",m_nPlayMode);
				
		delayResetEffectType();//延时时间应该跟clip的整体播放时间一样
	
	}
	
	
	void Update ()
	{
		if(m_nPlayMode != 0)
		{
			return;
		}
		
		int nPlayMode = 0;
		float fPlayRate = Random.Range(0f,1f);
		if(m_strEffectName == "sm_eye")//间隔时间大约5秒播放有一次
		{
			// Rolls below 0.0039 give mode 1 and rolls from 0.0039 to below 0.008 give mode 2, so
			// about 0.8% of frames trigger.
			if(fPlayRate < 0.0039f)
			{
				nPlayMode = 1;
			}
			else if(fPlayRate < 0.008f)
			{
				nPlayMode = 2;
			}
		}
		else if(m_strEffectName == "sm_blackeye")
		{
			if(fPlayRate < 0.01f)
			{
				nPlayMode = 1;
			}
		}
		else
		{
			//none
		}
		
		if(nPlayMode != 0)
		{
			playMultiClipEffect(nPlayMode);
		}
	}
	
	public void removeEffect()
	{
		
	}
	public IEnumerator delayDelEffect(float ftime)
	{
		yield return new WaitForSeconds(ftime);
		
		removeEffect();
	}
	
	public void delayRemoveEffect(float ftime)
	{
		StartCoroutine(delayDelEffect(ftime));
	}
	
	public IEnumerator delayResetEffect()
	{
		yield return new WaitForSeconds(0.1f);

		// Returning to 0 lets Update roll again.
		m_nPlayMode = 0;
		m_animator.SetInteger("nPlayMode",m_nPlayMode);
	}
	
	public void delayResetEffectType()
	{
		StartCoroutine(delayResetEffect());
	}
}
