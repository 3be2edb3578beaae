/*
 * Rejects every raycast, so this graphic never receives or blocks pointer input.
 */
using UnityEngine;

public class GraphicIgnoreRaycast : MonoBehaviour,ICanvasRaycastFilter {

	public bool  IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
		return false;
	}
}
