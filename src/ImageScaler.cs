/*
 * Resizes the image so it covers its whole canvas while keeping the sprite's aspect ratio, once at
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[ExecuteInEditMode]
public class ImageScaler : MonoBehaviour {
	// Use this for initialization
	void Start ()
	{
		build();
	}

	void build ()
	{
		Image image = GetComponent<Image>();
		var canvasRect = image.canvas.GetComponent<RectTransform>().rect;
		var imageSize = image.sprite.rect.size;
		// A sprite wider than the canvas matches the canvas height: a 200×100 sprite on an 800×600
		// canvas becomes 1200×600.
		if (imageSize.x / imageSize.y > canvasRect.width / canvasRect.height) {
			image.rectTransform.sizeDelta = new Vector2 (imageSize.x / imageSize.y * canvasRect.height, canvasRect.height);	
		} else {
			image.rectTransform.sizeDelta = new Vector2 (canvasRect.width, canvasRect.width * imageSize.y / imageSize.x);
		}
	}
}
