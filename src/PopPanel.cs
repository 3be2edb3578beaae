/*
 * Base class for the pop-up panels. InitAndShow starts the show animation and pushes the panel
 * onto a static stack. HideAndDestroy pops it, clears the shared current-panel name and destroys
 * it after a delay. Back hides the panel by default.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PopPanel : MonoBehaviour {

	protected Animator mAnimator;
	protected int mIsShowHash=Animator.StringToHash("isShow");

	public static Stack<PopPanel> popPanels {
		get {
			return mPopPanels;
		}
	}
	
	public static Stack<PopPanel> mPopPanels=new Stack<PopPanel>();
	public static string m_strCurPopPanelName = string.Empty ;

	bool mClose=false;

	protected virtual void InitAndShow() {
		mAnimator = gameObject.GetComponent<Animator> ();
		mAnimator.enabled = true;
		mAnimator.SetBool (mIsShowHash, true);
		AudioManager.instance.PlayPopWindowSoundWithDelay (0.1f);
		mPopPanels.Push (this);
	}

	protected virtual void HideAndDestroy() {
		// mClose makes repeat calls do nothing, so the stack is popped once per panel.
		if (!mClose) {
			m_strCurPopPanelName = string.Empty ;
			mClose=true;
			mPopPanels.Pop ();
			mAnimator.SetBool (mIsShowHash, false);
			// The delay lets the hide animation finish before the object is destroyed.
			Destroy (gameObject, Config.PANEL_DESTROY_DELAY);
		}
	}

	public virtual void Back() {
		HideAndDestroy ();
	}
}
