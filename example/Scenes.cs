using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds each scene with only the objects, components and bindings its scripts look up or bind.
/// Objects are built inactive, wired, then activated, so every field is set before the scripts wake.
/// </summary>
public static class Scenes
{
	public static readonly string[] Names = { "LoginScene", "SelectLevelScene", "GameScene", "ClimbScene" };

	public static bool Build(string name)
	{
		switch (name)
		{
			case "LoginScene": LoginScene(); return true;
			default: return false;
		}
	}

	/// <summary>An inactive object, under a parent or at the root, with the components named.</summary>
	public static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static GameObject Ui(string name, Transform parent, params Type[] components)
	{
		GameObject go = Make(name, parent, typeof(RectTransform));
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static Text Label(string name, Transform parent, string text)
	{
		Text t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	public static Button ButtonTo(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string text = null)
	{
		Button b = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
		b.targetGraphic = b.GetComponent<Image>();
		if (onClick != null) b.onClick.AddListener(onClick);
		if (text != null) Label("Text", b.transform, text);
		return b;
	}

	static void Camera()
	{
		GameObject cam = Make("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		cam.SetActive(true);
	}

	static GameObject Canvas()
	{
		GameObject events = Make("EventSystem", null, typeof(EventSystem));
		events.SetActive(true);
		return Ui("Canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
	}

	/// <summary>The first scene: the persistent services, the sound, the store, and the login screen.</summary>
	static void LoginScene()
	{
		Camera();
		List<GameObject> roots = new List<GameObject>();
		roots.Add(Make("DontDestroy", null, typeof(DontDestoryScript)));
		roots.Add(Make("AudioManager", null, typeof(AudioManager)));
		roots.Add(Make("IabScript", null, typeof(IabScript)));

		GameObject canvas = Canvas();
		LoginSceneScript login = canvas.AddComponent<LoginSceneScript>();
		ButtonTo("Button_guest", canvas.transform, login.OnGuestBtnClicked, "Play as guest");
		login.fbLoginBtnGameObject = ButtonTo("Button_facebook", canvas.transform, login.OnFbBtnClicked, "Connect to Facebook").gameObject;
		GameObject loading = Ui("LoadingUI", canvas.transform, typeof(Image));
		Label("Text", loading.transform, "Loading...");
		loading.SetActive(false);
		login.loadingUIRectTransform = (RectTransform)loading.transform;
		roots.Add(canvas);

		foreach (GameObject go in roots) go.SetActive(true);
	}
}
