/*
 * Lists pending Facebook messages from FBHandler.instance.messages as toggleable rows and acts on
 * the checked ones when Send is pressed. InitAndShow rebuilds the rows and appends each message to
 * mMessages in the same order, so row i and mMessages[i] refer to the same message; OnSendClicked
 * and OnAvatarNotifictation rely on that pairing. Heart gifts add a life, heart requests are
 * answered with one batched SendHeart call, and every handled message is deleted. The panel
 * observes avatar notifications while open and removes itself on close or send.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SendMessagesScript : PopPanel {

	public RectTransform scrollContent;

	public GameObject messageButtonPrefab;

	public GameObject checkAllGameObject;

	public Sprite m_mailHeartSprite;

	/// <summary>
	/// Messages in row order, refilled on every InitAndShow.
	/// </summary>
	List<FBMessage> mMessages = new List<FBMessage>();

	/// <summary>
	/// Row spacing in pixels; also multiplies into the scroll content height.
	/// </summary>
	public int messageRectHeight = 120;

	/// <summary>
	/// Senders to answer with a heart, rebuilt on every send.
	/// </summary>
	List<string> mToList = new List<string>();

	public static void CreateAndShow(Transform parent) {
		if (PopPanel.m_strCurPopPanelName == "SendMessages")
			return;
		PopPanel.m_strCurPopPanelName = "SendMessages";
		GameObject go = PopPanelCache.getCachePopPanelGO("MessagesPanel");
		GameObject panelGo = null;
		if (go != null) {
			panelGo = Instantiate(go);
		} else {
			panelGo = Instantiate(Resources.Load<GameObject>("prefabs/Panel/MessagesPanel"));
		}
		Transform targetParent = parent;
		Transform t = parent.Find("popPanelCanvas");
		if (t != null) {
			targetParent = t;
		}
		panelGo.transform.SetParent(targetParent, false);
		SendMessagesScript p = panelGo.GetComponent<SendMessagesScript>();
		p.InitAndShow();
	}

	protected override void InitAndShow() {
		base.InitAndShow();

		mMessages.Clear();

		// mMessages is empty right after Clear, so the check-all marker starts hidden here.
		checkAllGameObject.SetActive(mMessages.Count > 0);

		foreach (Transform child in scrollContent.transform) {
			Destroy(child.gameObject);
		}

		// Scroll back to the top before the rows are rebuilt.
		scrollContent.anchoredPosition = new Vector2(0.0f, 0.0f);

		int messageCount = FBHandler.instance.messages.Count;
		// Content height is rows times messageRectHeight, e.g. 4 messages at 120 gives 480.
		scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x, messageRectHeight * messageCount);

		int i = 0;

		Sprite mailSprite = Resources.Load<Sprite>("ui/mainui_mail");

		foreach (KeyValuePair<string, FBMessage> k in FBHandler.instance.messages) {
			FBMessage msg = k.Value;

			mMessages.Add(msg);

			RectTransform rt = Instantiate(messageButtonPrefab).GetComponent<RectTransform>();
			rt.SetParent(scrollContent.transform, false);
			// Rows stack downward from a 5-pixel top margin: row 0 sits at y -5, row 2 at -245
			// with the default height.
			rt.anchoredPosition = new Vector2(0.0f, (-5 - messageRectHeight * i));
			
			Button messageButton = rt.GetComponent<Button>();
			// The closure captures this row's button so the toggle acts on the row that was
			// tapped.
			messageButton.onClick.AddListener(() => {
				this.OnMessageClicked(messageButton);
			});

			Text fromNameText = rt.Find ("FromName").GetComponent<Text>();
			Text descriptionText = rt.Find("Description").GetComponent<Text>();
			Image eventImage = rt.Find("Image").GetComponent<Image>();

			fromNameText.text = msg.fromName;
			// Data containing Config.FB_SENDHEART_KEY marks a heart gift; anything else is treated
			// as a heart request and gets the mail icon.
			if (msg.data.IndexOf(Config.FB_SENDHEART_KEY) >= 0) {
				descriptionText.text = "gave you one heart!";
			} else {
				descriptionText.text = "asked you for one heart!";
				eventImage.overrideSprite = mailSprite;
			}

			string id = msg.from;
			RawImage avatarImage = rt.Find("AvatarImage").GetComponent<RawImage>();
			// Avatars not yet downloaded stay empty until OnAvatarNotifictation fills them in.
			avatarImage.texture = FBHandler.instance.avatars.ContainsKey(id) ? FBHandler.instance.avatars[id] : null;
			i++;
		}
		AudioManager.instance.PlayPopWindowSoundWithDelay(0.1f);
		NotificationCenter.defaultCenter.AddObserver(this, "OnAvatarNotifictation");
	}

	public void OnCloseClicked() {
		HideAndDestroy();
		NotificationCenter.defaultCenter.RemoveObserver(this);
		AudioManager.instance.PlayButtonSound();
	}

	public void OnMessageClicked(Button sender) {
		AudioManager.instance.PlayButtonSound();
		GameObject checkImageGo = sender.transform.Find ("CheckImage").gameObject;
		checkImageGo.SetActive( !checkImageGo.activeInHierarchy );
	}

	public void OnCheckAllClicked() {
		AudioManager.instance.PlayButtonSound();
		// The check-all marker flips and every row's CheckImage is set to match it, so a second
		// tap unchecks all rows.
		checkAllGameObject.SetActive( !checkAllGameObject.activeInHierarchy );
		
		foreach (Transform child in scrollContent.transform) {
			GameObject checkImageGo = child.Find ("CheckImage").gameObject;
			checkImageGo.SetActive(checkAllGameObject.activeInHierarchy);
		}
	}

	public void OnSendClicked() {
		AudioManager.instance.PlayButtonSound();
		int i = 0;
		
		mToList.Clear();

		// i walks the rows in the same order as mMessages so each checked row maps to its message.
		foreach (Transform child in scrollContent.transform) {
			GameObject checkImageGo = child.Find ("CheckImage").gameObject;
			if (checkImageGo.activeInHierarchy) {
				FBMessage fbMsg = mMessages[i];
				if (fbMsg.data.IndexOf(Config.FB_SENDHEART_KEY) >= 0) {
					DBHandler.instance.addOneLife();
				} else {
					mToList.Add(fbMsg.from);
				}
				FBHandler.instance.DeleteMessage(fbMsg.messageId);
			}
			i++;
		}

		// All requesters are answered in one SendHeart call, which is skipped when no request was
		// checked.
		if (mToList.Count > 0) {
			FBHandler.instance.SendHeart(mToList.ToArray());
		}

		HideAndDestroy ();
		NotificationCenter.defaultCenter.RemoveObserver(this);
	}

	public void OnAvatarNotifictation(NotificationCenter.Notification notification) {
		string id = (string) notification.data["id"];
		// Every row from the notified sender gets the refreshed texture, since one sender can have
		// several rows.
		for (int i = 0; i < mMessages.Count; i++) {
			FBMessage fbMsg = mMessages[i];
			if (fbMsg.from == id) {
				Transform rt = scrollContent.GetChild(i);
				RawImage avatarImage = rt.Find("AvatarImage").GetComponent<RawImage>();
				Texture t = FBHandler.instance.avatars.ContainsKey(id) ? FBHandler.instance.avatars[id] : null;
				avatarImage.texture = t;
			}
		}
	}
}
