/*
 * Opens the climb bonus reward popup under a given parent. Either of its buttons plays the click
 * sound, clears the shared popup list and current panel name, and loads the level selection scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClimbBonusRewardScript : PopPanel
{
    public ClimbBonusRewardScript()
    {

    }

    public static void CreateAndShow(Transform parent)
    {
        // The shared current-panel name blocks a second copy while this panel is open. Both button
        // handlers reset it to empty before changing scene.
        if (PopPanel.m_strCurPopPanelName == "ClimbBonusRewardPanel")
            return;

        PopPanel.m_strCurPopPanelName = "ClimbBonusRewardPanel";

        GameObject goCache = PopPanelCache.getCachePopPanelGO("ClimbBonusRewardPanel");

        GameObject go = null;
        if (goCache != null)
        {
            go = Instantiate(goCache);
        }
        else
        {
            go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/ClimbBonusRewardPanel"));
        }
        Transform menusParent = parent;
        // The panel goes under a child named popPanelCanvas when the parent has one, and directly
        // under the parent otherwise.
        Transform popParent = parent.Find("popPanelCanvas");
        if (popParent != null)
            menusParent = popParent;
        go.transform.SetParent(menusParent, false);

        ClimbBonusRewardScript script = go.GetComponent<ClimbBonusRewardScript>();
        script.Show();
    }
    private void Show()
    {
        InitAndShow();
    }

    public void OnCloseClicked()
    {
        AudioManager.instance.PlayButtonSound();
        PopPanel.popPanels.Clear();
        PopPanel.m_strCurPopPanelName = string.Empty;
        Application.LoadLevel("SelectLevelScene");
    }

    public void OnRewardClicked()
    {
        AudioManager.instance.PlayButtonSound();
        PopPanel.popPanels.Clear();
        PopPanel.m_strCurPopPanelName = string.Empty;
        Application.LoadLevel("SelectLevelScene");
    }
}
