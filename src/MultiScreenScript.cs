/*
 * Fits the UI and the main camera to the current screen shape. The first instance to wake claims
 * the singleton and adapts at once. It adapts again after every scene load and, while
 * Config.MULTISCREEN_ONUPDATE is set, every frame. Each pass sets the reference resolution of each
 * active CanvasScaler and the shared Config.ScreenWidthUnit, then sizes the orthographic main
 * camera from that unit.
 */
using UnityEngine;
using UnityEngine.UI;


public class MultiScreenScript : MonoBehaviour
{
	public static MultiScreenScript instance = null;
	
	private int PixelPerUnit = 128;
	private float ipadAspect = 1.3333334f;
	private Vector2 mReferenceResolution = new Vector2(640, 960);
	
	private bool mAdapterIpad = true;
	
    public Vector2 referenceResolution
    {
    	get { return mReferenceResolution; }
    }
    
    void Awake()
    {
		if(instance == null)
		{
			instance = this;

			AdapterScreen();
		}
    }
	// Use this for initialization
	void Start () {
		
	}
	
	void OnLevelWasLoaded(int level){	
		
		// Only the scene at build index 0 may use the 768x1024 reference on a 4:3 screen. Every
		// other scene takes the width-640 branch.
		if(level == 0)
		{
			mAdapterIpad = true;
		}
		else
		{
			mAdapterIpad = false;
		}
		
		AdapterScreen();
		
	}
	// Update is called once per frame
	void Update () {
		
		if(Config.MULTISCREEN_ONUPDATE)
		{
			AdapterScreen();
		}
			 
	}
	
	
	
	
	private void AdapterScreen ()
	{
		// Height over width, so portrait screens give values above 1: 1080x1920 gives 1.78, and
		// 4:3 gives 1.33.
		float aspect = Screen.height/(float)Screen.width;
		
		CanvasScaler[] scalers = FindObjectsOfType(typeof(CanvasScaler)) as CanvasScaler[];
		
		
		foreach(CanvasScaler scaler in scalers)
		{
			// Screens squatter than 1.4 show 10.4 world units across, taller ones 9.4. The camera
			// line turns this into a half-height, so 1080x1920 at 9.4 gives 1920*9.4*0.5/1080 ≈
			// 8.36.
			if(aspect < 1.4f)
			{
				// This is set inside the loop, so if no CanvasScaler is found the unit keeps its
				// previous value while the camera is still resized.
				Config.ScreenWidthUnit = 10.4f;
			}
			else
			{
				Config.ScreenWidthUnit = 9.4f;
			}
			if(Mathf.Abs(aspect - ipadAspect) < 0.01f && mAdapterIpad)
			{
				mReferenceResolution = new Vector2(768, 1024);
				scaler.referenceResolution = mReferenceResolution;
				continue;
			}
			
			// Width stays fixed at 640 and height follows the aspect, so 1.78 gives 640x1137. The
			// field ends up holding the last scaler's value.
			mReferenceResolution = new Vector2(640, (int)(640 * aspect));
			scaler.referenceResolution = mReferenceResolution;
		}
		
		// 映射框中有多少的Unit
		Camera.main.orthographicSize = Screen.height * Config.ScreenWidthUnit * 0.5f / Screen.width;
	}
	
}
