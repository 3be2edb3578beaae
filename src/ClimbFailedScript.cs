/*
 * Shows the failed-climb popup, marking which of five climb levels were passed and which one
 * failed, based on the remaining-level count kept in DBHandler. Both buttons close the panel and
 * reset the climb state to five levels left and not in game. The retry button then opens either
 * the heart refill panel or the level 1 start panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClimbFailedScript : PopPanel
{
    Material mNormalMaterial;
    Material mGrayMaterial;
    /// <summary>
    /// Five level slots, each needing an Image component and children named pass and fail; Show
    /// indexes all five.
    /// </summary>
    public RectTransform[] m_rctTrLevelInfos = new RectTransform[5];

    public ClimbFailedScript()
    {

    }

    public static void CreateAndShow(Transform parent)
    {
        if (PopPanel.m_strCurPopPanelName == "ClimbFailedPanel")
            return;

        PopPanel.m_strCurPopPanelName = "ClimbFailedPanel";

        GameObject goCache = PopPanelCache.getCachePopPanelGO("ClimbFailedPanel");

        GameObject go = null;
        if (goCache != null)
        {
            go = Instantiate(goCache);
        }
        else
        {
            go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/ClimbFailedPanel"));
        }
        Transform menusParent = parent;
        Transform popParent = parent.Find("popPanelCanvas");
        if (popParent != null)
            menusParent = popParent;
        go.transform.SetParent(menusParent, false);

        ClimbFailedScript script = go.GetComponent<ClimbFailedScript>();
        script.Show();
    }
    private void Show()
    {
        InitAndShow();

        mNormalMaterial = Resources.Load<Material>("Materials/ui_default");
        mGrayMaterial = Resources.Load<Material>("Materials/ui_gray");

        int nLeft = DBHandler.instance.nClimbLevelLeft;
        // With 2 levels left, nPassCount is 3: slots 0 to 3 keep the normal material, slot 4 is
        // gray, slots 0 to 2 show pass and slot 3 shows fail. With 0 left, every slot is normal
        // and shows pass, and no fail icon appears.
        int nPassCount = 5 - nLeft;
        for (int i = 0; i < 5; i++)
        {
            Image img = m_rctTrLevelInfos[i].GetComponent<Image>();
            if (i <= nPassCount)
                img.material = mNormalMaterial;
            else
                img.material = mGrayMaterial;

            Transform passIcon = m_rctTrLevelInfos[i].Find("pass");
            Transform failIcon = m_rctTrLevelInfos[i].Find("fail");

            passIcon.gameObject.SetActive(false);
            failIcon.gameObject.SetActive(false);

            if (i < nPassCount)
                passIcon.gameObject.SetActive(true);

            if (i == nPassCount)
                failIcon.gameObject.SetActive(true);
        }
    }

    public void OnCloseClicked()
    {
        AudioManager.instance.PlayButtonSound();
        HideAndDestroy();

        DBHandler.instance.nClimbLevelLeft = 5;
        DBHandler.instance.bClimbIngameFlag = false;
    }

    public void OnTryAgainClicked()
    {
        AudioManager.instance.PlayButtonSound();

        HideAndDestroy();

        // The climb state is reset before the life check, so whichever panel opens next sees a
        // fresh climb of five levels.
        DBHandler.instance.nClimbLevelLeft = 5;
        DBHandler.instance.bClimbIngameFlag = false;

        // With no lives left and none unlimited, the refill panel opens instead of restarting at
        // level 1.
        int nLife = DBHandler.instance.GetLifeInfo().lifeCount;
        if (nLife <= 0 && !DBHandler.instance.CheckUnlimitedLife())
        {
            // Both follow-up panels are placed under this panel's own parent, which then picks its
            // popPanelCanvas child if present.
            RefillHeartScript.CreateAndShow(transform.parent);
        }
        else
        {
            StartClimbLevelScript.CreateAndShow(transform.parent, 1);
        }
    }
}
