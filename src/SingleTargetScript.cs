/*
 * Fills one goal icon with its sprite, the count still to collect and a check or cross mark; e.g.
 * target 10, collected 4 shows "6" with the cross. ForStartPanel then hides the count and both
 * marks, ForPreviewPanel only the marks.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleTargetScript : MonoBehaviour
{

	public Image targetImage;
	public Text tagetCountText;
	public Image checkImage;
	public Image crossImage;

	public void Set(string targetImagePath, int collectCount, int targetCount)
	{
		targetImage.sprite = Resources.Load<Sprite>(targetImagePath);
		tagetCountText.text = string.Format("{0}", targetCount - collectCount);
		checkImage.gameObject.SetActive(collectCount >= targetCount);
		crossImage.gameObject.SetActive(collectCount < targetCount);
	}

	public void ForStartPanel()
	{
		tagetCountText.text = string.Empty;
		checkImage.gameObject.SetActive(false);
		crossImage.gameObject.SetActive(false);
	}

	public void ForPreviewPanel()
	{
		checkImage.gameObject.SetActive(false);
		crossImage.gameObject.SetActive(false);
	}
}
