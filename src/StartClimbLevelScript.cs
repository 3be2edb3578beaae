/*
 * Pre-game pop-up for climb mode, a run of five stages each drawn at random from a block of five
 * level ids offset by 900. CreateAndShow picks the level, sets RamData.m_bClimbFlag, loads that
 * level's targets and passes them to InitAndShow, which describes the first target and shades the
 * five stage markers from DBHandler.nClimbLevelLeft. OnStartClicked charges a life only for the
 * lowest picks unless life is unlimited, stores the level in RamData and loads GameScene.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class StartClimbLevelScript : PopPanel
{
    public Text levelTitle;
    public Text targetDescription;
    public Image targetImage;

    private int mLevel;

    /// <summary>
    /// One marker per stage; each needs an Image component and a child named pass.
    /// </summary>
    public RectTransform[] m_startClimbLevelInfos = new RectTransform[5];
    public RectTransform m_trCurLevelEffect;

    private Material mNormalMaterial;
    private Material mGrayMaterial;

    public static void CreateAndShow(Transform parent, int level)
    {
        if (PopPanel.m_strCurPopPanelName == "StartClimbLevelPanel")
            return;
        PopPanel.m_strCurPopPanelName = "StartClimbLevelPanel";

        // The climb flag is set as soon as the panel opens, before the player presses start.
        RamData.m_bClimbFlag = true;

        GameObject go = PopPanelCache.getCachePopPanelGO("StartClimbLevelPanel");
        GameObject panelGo = null;
        if (go != null)
        {
            panelGo = Instantiate(go);
        }
        else
        {
            panelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/StartClimbLevelPanel"));
        }
        Transform targetParent = parent;
        Transform t = parent.Find("popPanelCanvas");
        if (t != null)
        {
            targetParent = t;
        }
        panelGo.transform.SetParent(targetParent, false);

        StartClimbLevelScript p = panelGo.GetComponent<StartClimbLevelScript>();

        // Stage n picks uniformly from 5(n-1)+1 to 5(n-1)+5 because Range's int upper bound is
        // exclusive; e.g. stage 2 gives 6 to 10, stored as 906 to 910.
        int min = 5 * (level - 1) + 1;
        // Seeding from the current second means reopening within the same second picks the same
        // level.
        UnityEngine.Random.seed = Util.GetSecondNow();
        int rand = UnityEngine.Random.Range(min, min + 5);

        int _level = rand;
        _level += 900;
        Debug.Log("----------- Climb Level: " + _level);

        List<TargetInfo> targets = LevelTargetInfoLoader.getInstance().getLevelTargetParams(_level);
        p.mLevel = _level;
        p.InitAndShow(targets);
    }

    protected void InitAndShow(List<TargetInfo> targets)
    {
        base.InitAndShow();

        // Without targets the panel shows with the prefab's default text and markers.
        if (targets == null)
            return;

        int count = DBHandler.instance.nClimbLevelLeft;
        levelTitle.text = string.Format("{0} Levels Left", count);

        // Only the first target is described, even when the level has several.
        string target = targets[0].key;
        int _count = targets[0].targetCount;
        string path = targets[0].targetImagePath;
        targetImage.sprite = Resources.Load<Sprite>(path);
        if (target == "jam")
        {
            targetDescription.text = ("Spread the jam everywhere!");
        }
        else if (target == "bear")
        {
            targetDescription.text = ("Break the ice to find the rabbits!");
        }
        else if (target == "nut1")
        {
            targetDescription.text = ("Get the bear above the candy string!");
        }
        else if (target == "elemBear")
        {
            targetDescription.text = ("Save the bears");
        }
        else if (target == "bottle")
        {
            targetDescription.text = ("Pop the bottles!");
        }
        else if (target == "blackcoc" || target == "coc")
        {
            targetDescription.text = ("Remove the chocolates!");
        }
        else
        {
            targetDescription.text = (string.Format("Collect {0} this kind of gummies", _count));
        }

        mNormalMaterial = Resources.Load("Materials/ui_default") as Material;
        mGrayMaterial = Resources.Load("Materials/ui_gray") as Material;

        int remain = DBHandler.instance.nClimbLevelLeft;
        // Example: 3 levels left gives finish 2, so markers 0 and 1 show pass, marker 2 keeps the
        // normal material and gets the current-level effect, and markers 3 and 4 turn gray.
        int finish = 5 - remain;

        for (int i = 0; i < 5; i++)
        {
            Image child = m_startClimbLevelInfos[i].GetComponent<Image>();
            if (i <= finish)
            {
                child.material = mNormalMaterial;
            }
            else
            {
                child.material = mGrayMaterial;
            }


            Transform pass = m_startClimbLevelInfos[i].Find("pass");
            pass.gameObject.SetActive(false);
            if (i < finish)
            {
                pass.gameObject.SetActive(true);
            }

            if (i == finish)
            {
                m_trCurLevelEffect.anchoredPosition = m_startClimbLevelInfos[i].anchoredPosition;
            }
        }


    }

    public void OnStartClicked()
    {
        int _level = mLevel - 900;
        // Subtracting 900 recovers the random pick; values below 4 arise only in stage one, and
        // only picks 1 to 3 cost a life.
        if (!DBHandler.instance.CheckUnlimitedLife() && (_level < 4))
        {
            DBHandler.instance.ReduceOneLife();
        }

        // The name is cleared and popPanels emptied so pop-ups can open normally after the scene
        // change.
        PopPanel.m_strCurPopPanelName = string.Empty;

        RamData.level = mLevel;

        popPanels.Clear();

        Application.LoadLevel("GameScene");

        AudioManager.instance.PlayButtonSound();
        AudioManager.instance.PlayInGameMusic();
    }

    public void OnCloseClicked()
    {
        HideAndDestroy();

        AudioManager.instance.PlayButtonSound();
    }
}
