using UnityEngine;
using System.Collections;

[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour {
	/// <summary>
	/// Window position and size
	/// </summary>
	public Rect				startRect		= new Rect(10, 10, 75, 50);
	/// <summary>
	/// Tint the window with the fps color
	/// </summary>
	public bool				updateColor		= true;
	/// <summary>
	/// Is the window draggable ?
	/// </summary>
	public bool				allowDrag		= true;
	/// <summary>
	/// Update frequency
	/// </summary>
	public float			frequency		= 0.5f;
	/// <summary>
	/// Nb decimals for fps
	/// </summary>
	public int				nbDecimal		= 1;

	// Private memeber data
	private float		accum;
	private int			frames;
	private GUIStyle	style;

	private Color		color			= Color.white;
	private	string		sFPS			= string.Empty;

	public GameObject camera;

	/// <summary>
	/// Caps frame rate at 60 even when the overlay is hidden.
	/// </summary>
	void Awake() {
		Application.targetFrameRate = 60;	
	}

	void Start()
	{
		if (!Config.SHOW_FPS) return;
		StartCoroutine(FPS());
	}

	void Update()
	{
		if (!Config.SHOW_FPS) return;

		// Adds the instantaneous fps, scaled by timeScale, e.g. 0.016 s per frame at scale 1 adds
		// 62.5; FPS() averages these.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}

	IEnumerator FPS()
	{
        while(true) {
			// The first pass runs before any Update, so frames is 0 and fps is NaN, shown until
			// the next sample.
			float fps = accum/frames;
			sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));

			// 30 or above shows green, above 10 red, 10 or below yellow.
			color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);

			accum = 0.0f;
			frames = 0;
			
			yield return new WaitForSeconds(frequency);
		}
	}

	void OnGUI()
	{
		if (!Config.SHOW_FPS) return;
		//	Copy the default label skin, change the color and the alignement
		if (style == null) {
			style = new GUIStyle(GUI.skin.label);
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.MiddleCenter;
		}
		
		GUI.color = (updateColor) ? color : Color.white;
		// Window id 0 must not clash with other GUI.Window ids in the scene.
		startRect = GUI.Window(0, startRect, DoMyWindow, "");
	}
	
	void DoMyWindow(int windowID) {
		GUI.Label(new Rect(0, 0, startRect.width, startRect.height), sFPS + " FPS", style);
		// The drag area spans the full screen, so any point inside the window drags it.
		if (allowDrag)	GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
	}
}
