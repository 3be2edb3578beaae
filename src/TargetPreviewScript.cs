/*
 * Rebuilds the goal icon row from the given targets on each Show, replacing the old icons, then
 * plays the panel's show animation with two delayed pop sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TargetPreviewScript : MonoBehaviour
{

	public RectTransform singleTargetPrefab;
	public RectTransform targetContainer;
	public Text targetDescription;

	private Animator mAnimator;

	private int mShowHash = Animator.StringToHash("IsShow");
	public int targetWidth = 100;

	void Start()
	{
		// mAnimator is only set here, so Show must not run before Start.
		mAnimator = gameObject.GetComponent<Animator>();
	}

	public void Show(List<TargetInfo> targets)
	{
		foreach (RectTransform item in targetContainer)
		{
			Destroy(item.gameObject);
		}

		for (int i = 0; i < targets.Count; i++)
		{
			RectTransform target = Instantiate(singleTargetPrefab);
			SingleTargetScript singleTargetScript = target.GetComponent<SingleTargetScript>();
			singleTargetScript.Set(targets[i].targetImagePath, targets[i].collectCount, targets[i].targetCount);
			singleTargetScript.ForPreviewPanel();
			target.SetParent(targetContainer, false);
			// Centers the row on x 0 with targetWidth spacing; e.g. three targets at width 100 sit
			// at -100, 0 and 100, all at y 8.
			target.localPosition = new Vector2((1 - targets.Count) * 0.5f * targetWidth + i * targetWidth, 8);
		}

		mAnimator.SetBool(mShowHash, true);
		AudioManager.instance.PlayPopWindowSoundWithDelay(0.1f);
		AudioManager.instance.PlayPopWindowSoundWithDelay(1.5f);
	}
}
