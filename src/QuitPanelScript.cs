/*
 * Asks whether to leave the current level. Resume only closes the panel. Quit closes it, then
 * branches on climb mode and on the flag passed to the factory.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuitPanelScript : PopPanel {
	/// <summary>
	/// When true, Quit gives back a life instead of recording a failure; in climb mode it does so
	/// only when nClimbLevelLeft is 5.
	/// </summary>
	bool m_bNoOperateQuitFlag = false ;
    public static void CreateAndShow(Transform parent,bool bNoOperateFlag) {
        if (PopPanel.m_strCurPopPanelName == "QuitPanel")
            return;
        PopPanel.m_strCurPopPanelName = "QuitPanel";

        GameObject prefab = PopPanelCache.getCachePopPanelGO("QuitPanel");
        GameObject go = null;
        if (prefab != null)
        {
            go = Instantiate(prefab);
        }
        else
        {
            go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/QuitPanel"));
        }

        Transform realParent = parent;
        Transform parentCanvasTransform = parent.Find("popPanelCanvas");
        if (parentCanvasTransform != null)
        {
            realParent = parentCanvasTransform;
        }
        go.transform.SetParent(realParent, false);
		QuitPanelScript sc = go.GetComponent<QuitPanelScript> ();
		sc.m_bNoOperateQuitFlag = bNoOperateFlag ;
        sc.InitAndShow();
    }

    public void OnQuitClicked() {
        AudioManager.instance.PlayButtonSound();
        HideAndDestroy();

		if (RamData.m_bClimbFlag) {
			if ( m_bNoOperateQuitFlag ) {
				RamData.enterSelectLevel=EnterSelectLevel.None;
				
				int left = DBHandler.instance.nClimbLevelLeft ;
				if ( left == 5 ) {
					DBHandler.instance.addOneLife();
				}

			} else {
				RamData.enterSelectLevel=EnterSelectLevel.ClimbFailed;
			}
			// Hides the panel, then returns to the climb scene after half a second and empties the
			// panel stack first.
			mAnimator.SetBool (mIsShowHash, false);
			StartCoroutine (ClimbDelay ());
		} else {
			if ( m_bNoOperateQuitFlag ) {
				DBHandler.instance.addOneLife();
				RamData.enterSelectLevel=EnterSelectLevel.None;
    			Application.LoadLevel ("SelectLevelScene");
			}else{
				  // Null targets make the failed panel show its quit message. HideAndDestroy has
				  // already cleared the shared name, so that panel can open.
				  FailedPanelScript.CreateAndShow(transform.parent , null );
			}

		}
    }

	IEnumerator ClimbDelay() {
		yield return new WaitForSeconds  (0.5f);
		PopPanel.mPopPanels.Clear();
		Application.LoadLevel("ClimbScene");
	}

	public void OnResumeClicked() {
		AudioManager.instance.PlayButtonSound ();
		HideAndDestroy ();
	}

}
