/*
 * Shows the climb information popup. Closing it only hides and destroys the panel, while the climb
 * button clears the shared popup list and current panel name and then loads the climb scene.
 */
using UnityEngine;

public class ClimbInfoScript : PopPanel
{
    public ClimbInfoScript()
    {

    }

    public static void CreateAndShow(Transform parent)
    {
        if (PopPanel.m_strCurPopPanelName == "ClimbInfoPanel")
            return;

        PopPanel.m_strCurPopPanelName = "ClimbInfoPanel";

        GameObject goCache = PopPanelCache.getCachePopPanelGO("ClimbInfoPanel");

        GameObject go = null;
        if (goCache != null)
        {
            go = Instantiate(goCache);
        }
        else
        {
            go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/ClimbInfoPanel"));
        }
        Transform menusParent = parent;
        Transform popParent = parent.Find("popPanelCanvas");
        if (popParent != null)
            menusParent = popParent;
        go.transform.SetParent(menusParent, false);

        ClimbInfoScript script = go.GetComponent<ClimbInfoScript>();
        script.Show();
    }
    private void Show()
    {
        InitAndShow();
    }

    public void OnCloseClicked()
    {
        AudioManager.instance.PlayButtonSound();
        HideAndDestroy();
    }

    public void OnClimbClicked()
    {
        AudioManager.instance.PlayButtonSound();
        // If the name were left as ClimbInfoPanel, a later CreateAndShow for this panel would
        // return early at its name check.
        PopPanel.popPanels.Clear();
        PopPanel.m_strCurPopPanelName = string.Empty;
        Application.LoadLevel("ClimbScene");
    }

}
