/*
 * Shows a one-button notice whose text and OK action depend on the NoticeType passed to the
 * factory: Facebook login needed, hearts full, last level reached, or a quit confirmation. OK
 * closes the panel first. For the login type it then starts a Facebook login, and for the quit
 * type it ends the process.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoticePanelScript : PopPanel {

	public Text descriptionText;
	public Text btnText;
	NoticeType mNoticeType;

	public static void CreateAndShow(Transform parent, NoticeType noticeType) {
		if (PopPanel.m_strCurPopPanelName == "NoticePanel")
			return;
		PopPanel.m_strCurPopPanelName = "NoticePanel";

		GameObject prefab = PopPanelCache.getCachePopPanelGO ( "NoticePanel");
		GameObject go = null;
		if(prefab!=null)
		{
			go = Instantiate(prefab);
		}
		else{
			go = Instantiate(Resources.Load<GameObject>("prefabs/Panel/NoticePanel"));
		}

		Transform realParent = parent;
		Transform parentCanvasTransform = parent.Find ("popPanelCanvas");
		if (parentCanvasTransform != null) {
			realParent = parentCanvasTransform;
		}
		go.transform.SetParent (realParent, false);
		NoticePanelScript sc = go.GetComponent<NoticePanelScript> ();
		// The type is stored before Show because Show reads it to pick the text.
		sc.mNoticeType = noticeType;
		sc.Show();
	}

	void Show() {
		base.InitAndShow ();
		
		// Only QuitGame changes the button label; the other types keep the prefab's label. Any
		// type not listed here also keeps the prefab's description.
		if (mNoticeType == NoticeType.FbNeedLogin) {
			descriptionText.text = "You must connect to Facebook first!";
		} else if (mNoticeType == NoticeType.HeartFull) {
			descriptionText.text = "Your heart is full!";
		} else if (mNoticeType == NoticeType.MaxLevel) {
			descriptionText.text = "More levels will come soon!";
		} else if (mNoticeType==NoticeType.QuitGame) {
			descriptionText.text="Do you want to quit the game now?";
			btnText.text="Quit";
		}
	}

	public void OnCloseClicked() {
		AudioManager.instance.PlayButtonSound();
		HideAndDestroy ();
	}

	public void OnOkClicked() {
		AudioManager.instance.PlayButtonSound();
		HideAndDestroy ();
		if (mNoticeType == NoticeType.FbNeedLogin) {
			FBHandler.instance.Login();
		}else if ( mNoticeType == NoticeType.QuitGame ) {
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}
}
