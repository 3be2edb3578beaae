/*
 * Runs the daily bonus popup. CreateAndShow loads the panel prefab, puts it under a popPanelCanvas
 * child when one exists, and starts the show animation. Each child item shows the matching gem
 * amount from dailyBonusList, and only today's item is clickable. Clicking it adds the gems, sets
 * the daily reward flag, posts a notification and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusScript : MonoBehaviour {

	public RectTransform itemsContainer;

	private int mIsShowHash = Animator.StringToHash ("isShow");

	private Animator mAnimator;

	Material mNormalMaterial;
	Material mGrayMaterial;

	/// <summary>
	/// Awake runs during Instantiate for an active prefab, so the materials are loaded before
	/// InitAndShow uses them.
	/// </summary>
	void Awake() {
		mNormalMaterial = Resources.Load<Material> ("Materials/ui_default");
		mGrayMaterial = Resources.Load<Material> ("Materials/ui_gray");
	}

	public static void CreateAndShow(Transform parent) {
		GameObject popPanelPrefab = Resources.Load<GameObject>("prefabs/Panel/DailyBonusPanel");
		GameObject rewardPanel = GameObject.Instantiate(popPanelPrefab);

		Transform targetParent = parent;
		Transform popParent = parent.Find ("popPanelCanvas");
		if (popParent != null) {
			targetParent = popParent;
		}
		rewardPanel.transform.SetParent(targetParent, false);
		DailyBonusScript script = rewardPanel.GetComponent<DailyBonusScript>();
		script.InitAndShow();

	}

	void InitAndShow() {
		mAnimator = gameObject.GetComponent<Animator> ();
		mAnimator.enabled = true;
		mAnimator.SetBool (mIsShowHash, true);



		// Today is the count of stored bonus dates minus one, capped at 4; for example 7 dates
		// give 6, capped to 4. An empty list gives -1, so no item is enabled and every item is
		// grayed.
		int curDay = DBHandler.instance.dailyBonusDateStringList.Count - 1;
		if (curDay > 4) {
			curDay = 4;
		}

		for (int i = 0; i < itemsContainer.childCount; i++) {
			Transform item = itemsContainer.GetChild(i);
			Button itembutton = item.GetComponent<Button>();
			itembutton.onClick.AddListener (() => {
				OnRewardClicked(itembutton);
			});

			Animator itemAnimator = item.GetComponent<Animator>();
			ParticleSystem itemEffect = item.GetComponentInChildren<ParticleSystem> ();
			Text count = item.Find ("bonusGemCount").GetComponent<Text> ();
			Image icon = item.Find ("gemIcon").GetComponent<Image> ();
			// dailyBonusList is read by child index, so it needs at least as many entries as there
			// are items.
			count.text = string.Format("x {0}", DBHandler.instance.dailyBonusList[i].ToString());


			if (i != curDay) {
				itembutton.enabled = false;
				itemAnimator.enabled = false;
				itemEffect.gameObject.SetActive(false);
				itembutton.image.color = Color.white;
			}
			else {
				itembutton.enabled = true;
				itemAnimator.enabled = true;
				itemEffect.gameObject.SetActive(true);
			}

			// Only later days are grayed; earlier days keep the normal look but stay disabled.
			if (i > curDay) {
				icon.material = mGrayMaterial;
				count.color = Color.gray;
			}
		}
	}

	void HideAndDestroy() {
		// Clearing isShow plays the hide animation, and the object is destroyed after the panel
		// delay.
		mAnimator.SetBool (mIsShowHash, false);
		Destroy (gameObject, Config.PANEL_DESTROY_DELAY);
	}


	void OnRewardClicked(Button sender)
	{
		Button[] buttons = itemsContainer.GetComponentsInChildren<Button> ();
		for (int i = 0; i < buttons.Length; i++) {
			if (sender == buttons [i]) {

				int gemCount = System.Convert.ToInt32(DBHandler.instance.dailyBonusList[i]);
				// The reward is taken once: the button stays off while the panel hides.
				sender.enabled = false;
				DBHandler.instance.AddGem(gemCount);
				DBHandler.instance.dailyReward = true;
				NotificationCenter.defaultCenter.PostNotification(this, "OnPurchaseDoneNotifycation");
				
				Util.FLURRYPARAM flurryParam;
				flurryParam = new Util.FLURRYPARAM ();
				flurryParam.reset ();
				Util.setFlurryInfo (Util.EVENTKEY_DAILYBONUS, flurryParam);

				
				HideAndDestroy();
				break;
			}
		}
	}

}
