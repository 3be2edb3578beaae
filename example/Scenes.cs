/*
 * Builds the named scene when Program's Boot or the engine's SceneBuilder calls Build, which
 * dispatches the name to one scene method. Each scene method uses the helpers below: Make creates
 * objects, Ui adds a RectTransform, Label adds a Text child and ButtonTo adds an Image, a Button
 * and a click listener. A root object starts inactive. Children are parented under it and stay
 * inactive in the hierarchy until their root is switched on. So each scene method wires its
 * script's fields and button listeners first and activates its roots last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SODA;

/// <summary>
/// Builds each scene with only the objects, components and bindings its scripts look up or bind.
/// Objects are built inactive, wired, then activated, so every field is set before the scripts wake.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Program.Boot builds Names[0] first, so LoginScene must stay at the front; the same list
	/// becomes Engine.Scenes.
	/// </summary>
	public static readonly string[] Names = { "LoginScene", "SelectLevelScene", "GameScene", "ClimbScene" };

	/// <summary>
	/// For any name not in the switch it returns false and builds nothing.
	/// </summary>
	public static bool Build(string name)
	{
		switch (name)
		{
			case "LoginScene": LoginScene(); return true;
			case "SelectLevelScene": SelectLevelScene(); return true;
			case "GameScene": GameScene(); return true;
			case "ClimbScene": ClimbScene(); return true;
			default: return false;
		}
	}

	/// <summary>An inactive object, under a parent or at the root, with the components named.</summary>
	public static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		// Only a root is deactivated. A child keeps activeSelf true but counts as inactive through
		// its parent, and SetParent with false keeps its local layout rather than its world
		// position.
		if (parent == null) go.SetActive(false);
		else go.transform.SetParent(parent, false);
		// Components are added in the order given, after the object is inactive, so none of them
		// wakes here.
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static GameObject Ui(string name, Transform parent, params Type[] components)
	{
		// The RectTransform comes first, so the UI components that follow are added to a
		// rect-based object.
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
		// The Image is added before the Button and then made its target graphic, so the button has
		// something to tint.
		Button b = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
		b.targetGraphic = b.GetComponent<Image>();
		// With a null handler the listener list stays empty; the level, stage and item buttons are
		// built this way.
		if (onClick != null) b.onClick.AddListener(onClick);
		// The child label is always named "Text" and exists only when text is given.
		if (text != null) Label("Text", b.transform, text);
		return b;
	}

	/// <summary>A blank sprite, as an inspector field holds one.</summary>
	public static Sprite BlankSprite(string name)
	{
		// A 1x1 texture with a rect covering all of it and a centred pivot; only the texture
		// carries the given name.
		return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
	}

	/// <summary>The gem and life counters the map and the climb find by name, with their shop and refill buttons.</summary>
	static void Counters(Transform c, UnityEngine.Events.UnityAction onGem, UnityEngine.Events.UnityAction onHeart)
	{
		// The map and the climb both call this, so the counter names are the same in both scenes.
		Label("GemCountText", c, "");
		ButtonTo("Button_gem", c, onGem, "+");
		Label("HeartCountText", c, "");
		Ui("InfinityLogo", c, typeof(Image));
		Label("HeartCountDownText", c, "");
		ButtonTo("Button_heart", c, onHeart, "+");
	}

	static void Camera()
	{
		// The camera has nothing to wire, so it is activated at once; the "MainCamera" tag lets
		// Camera.main find it.
		GameObject cam = Make("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		cam.SetActive(true);
	}

	static GameObject Canvas()
	{
		GameObject events = Make("EventSystem", null, typeof(EventSystem));
		// The EventSystem is active at once, but the canvas it returns stays inactive for the
		// caller to wire and activate.
		events.SetActive(true);
		return Ui("Canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
	}

	/// <summary>The first scene: the persistent services, the sound, the store, and the login screen.</summary>
	static void LoginScene()
	{
		Camera();
		List<GameObject> roots = new List<GameObject>();
		// DontDestoryScript sits on the kept root, and the store is parented under it so it
		// survives scene loads with it.
		GameObject keep = Make("DontDestroy", null, typeof(DontDestoryScript));
		roots.Add(keep);
		roots.Add(Make("AudioManager", null, typeof(AudioManager)));
		// The store lives on under the kept object, so a purchase from any scene gets its answer.
		Make("IabScript", keep.transform, typeof(IabScript));

		GameObject canvas = Canvas();
		// The script is added while the canvas is inactive, so it does not wake here. Its handler
		// methods can still be bound as the button delegates below.
		LoginSceneScript login = canvas.AddComponent<LoginSceneScript>();
		ButtonTo("Button_guest", canvas.transform, login.OnGuestBtnClicked, "Play as guest");
		login.fbLoginBtnGameObject = ButtonTo("Button_facebook", canvas.transform, login.OnFbBtnClicked, "Connect to Facebook").gameObject;
		GameObject loading = Ui("LoadingUI", canvas.transform, typeof(Image));
		Label("Text", loading.transform, "Loading...");
		// Deactivating the child itself keeps the loading overlay hidden even after the canvas is
		// activated.
		loading.SetActive(false);
		login.loadingUIRectTransform = (RectTransform)loading.transform;
		roots.Add(canvas);

		// The roots collected above are switched on together, and only once every field of the
		// login script is set.
		foreach (GameObject go in roots) go.SetActive(true);
	}

	/// <summary>The level map: the counters and buttons SelectLevelScript finds by name, and its inspector fields.</summary>
	static void SelectLevelScene()
	{
		Camera();
		GameObject canvas = Canvas();
		SelectLevelScript map = canvas.AddComponent<SelectLevelScript>();
		Transform c = canvas.transform;

		RectTransform scroll = (RectTransform)Ui("Map", c, typeof(ScrollRect)).transform;
		map.scrollContent = (RectTransform)Ui("Content", scroll).transform;
		map.tempLevelsContainer = (RectTransform)Ui("TempLevels", map.scrollContent).transform;
		// The loop bound is inclusive, so it makes MAX_LEVEL_COUNT + 1 buttons, named Level_1
		// through Level_(MAX_LEVEL_COUNT+1).
		for (int i = 0; i <= Config.MAX_LEVEL_COUNT; i++)
		{
			Button level = ButtonTo("Level_" + (i + 1), map.tempLevelsContainer, null);
			((RectTransform)level.transform).anchoredPosition = new Vector2(i % 2 == 0 ? -120f : 120f, 100f + 150f * i);
			Label("LevelText", level.transform, "");
			GameObject stars = Ui("StarsContainer", level.transform);
			// Each level's three stars start hidden.
			for (int j = 1; j <= 3; j++) Ui("Star" + j, stars.transform, typeof(Image)).SetActive(false);
		}
		map.levelsContainer = (RectTransform)Ui("Levels", map.scrollContent).transform;
		map.avatarsContainer = (RectTransform)Ui("Avatars", map.scrollContent).transform;
		map.avatarPrefab = Resources.Load<GameObject>("prefabs/UI/Avatar");
		// The avatar copy is placed in the scroll content under the name SelfAvatar.
		map.selfAvatarRectTransform = (RectTransform)Instantiate(map.avatarPrefab, map.scrollContent, "SelfAvatar").transform;
		map.currentLevelEffect = (RectTransform)Ui("CurrentLevelEffect", map.scrollContent).transform;
		GameObject particle = Ui("NewLevelParticle", map.scrollContent, typeof(ParticleSystem));
		// The particle is deactivated before its component is stored, so it is not shown when the
		// canvas activates.
		particle.SetActive(false);
		map.newLevelParticle = particle.GetComponent<ParticleSystem>();

		Counters(c, map.OnAddGemClicked, map.OnRefillHeartClicked);
		Button message = ButtonTo("Button_message", c, map.OnMessageClicked, "Inbox");
		// The message count label sits inside an image inside the inbox button.
		Label("MessageCountText", Ui("MessageCount", message.transform, typeof(Image)).transform, "");
		map.watchVideoGameObject = ButtonTo("Button_video", c, map.OnVideoClicked, "Watch a video").gameObject;
		map.feedBackGameObject = ButtonTo("Button_feedback", c, map.OnFeedbackClicked, "Rate us").gameObject;
		Button climb = ButtonTo("Button_climb", c, map.OnClimbClicked, "Climb");
		map.m_trClimbButton = (RectTransform)climb.transform;
		map.m_ClimbCountDownText = Label("ClimbCountDownText", climb.transform, "");

		ButtonTo("Button_setting", c, map.OnSettingClicked, "Settings");
		GameObject setting = Ui("SettingContainer", c, typeof(Animator));
		ButtonTo("Button_info", setting.transform, map.OnInfoClicked, "Info");
		ButtonTo("Button_music", setting.transform, map.OnMusicClicked, "Music");
		ButtonTo("Button_sound", setting.transform, map.OnSoundClicked, "Sound");
		map.musicOffSprite = BlankSprite("music_off");
		map.soundOffSprite = BlankSprite("sound_off");

		// The camera and EventSystem are already active, so only the canvas is left to switch on.
		canvas.SetActive(true);
	}

	/// <summary>The board: the level's tile maps under LevelDataMapUtil, and the canvas GameSceneUIScript finds by name.</summary>
	static void GameScene()
	{
		Camera();
		GameObject canvas = Canvas();
		GameSceneUIScript ui = canvas.AddComponent<GameSceneUIScript>();
		Transform c = canvas.transform;
		ui.backImage = Ui("BackImage", c, typeof(Image)).GetComponent<Image>();
		ui.tipImage = Ui("TipImage", c, typeof(Image)).GetComponent<Image>();
		// The length of m_tipSprites comes from the script itself; each slot gets a blank sprite
		// named tip1, tip2 and so on.
		for (int i = 0; i < ui.m_tipSprites.Length; i++) ui.m_tipSprites[i] = BlankSprite("tip" + (i + 1));
		Label("LevelTitle", c, "");
		Label("MoveCount", c, "");
		GameObject progress = Ui("backgroundprogress", c, typeof(Image));
		Ui("Progress", progress.transform, typeof(Image));
		GameObject stars = Ui("StarsContainer", progress.transform);
		for (int i = 1; i <= 3; i++) Ui("Star" + i, stars.transform, typeof(Image), typeof(Animator));
		Ui("TargetProgress", c, typeof(Image));
		GameObject divides = Ui("DivideContainer", c);
		// Each Divide image is hidden, and then the loop below hides its DivideMark parent too,
		// because iterating a Transform visits only its direct children.
		for (int i = 1; i <= 2; i++) Ui("Divide" + i, Ui("DivideMark" + i, divides.transform).transform, typeof(Image)).SetActive(false);
		foreach (Transform divide in divides.transform) divide.gameObject.SetActive(false);
		ui.targetContainer = Ui("TargetContainer", c);
		ui.gameTargetPrefab = Resources.Load<GameObject>("prefabs/UI/GameTarget");

		ui.targetPreview = Ui("TargetPreview", c, typeof(Animator), typeof(TargetPreviewScript));
		TargetPreviewScript preview = ui.targetPreview.GetComponent<TargetPreviewScript>();
		preview.targetContainer = (RectTransform)Ui("Targets", ui.targetPreview.transform).transform;
		preview.targetDescription = Label("TargetDescription", ui.targetPreview.transform, "");
		preview.singleTargetPrefab = Resources.Load<RectTransform>("prefabs/UI/SingleTarget");
		ui.targetPreview.SetActive(false);

		ui.gameItemContainer = Ui("GameItems", c);
		// One item button is made per Config.GAMEITEM_KEY entry, each with a count label and a
		// hidden particle.
		for (int i = 1; i <= Config.GAMEITEM_KEY.Length; i++)
		{
			Button item = ButtonTo("Button_item" + i, ui.gameItemContainer.transform, null);
			Label("CountText", item.transform, "");
			Ui("Particle", item.transform, typeof(ParticleSystem)).SetActive(false);
		}
		ui.useItemGrayImage = Ui("UseItemGray", c, typeof(Image)).GetComponent<Image>();
		ui.useItemGrayImage.gameObject.SetActive(false);

		ButtonTo("Button_setting", c, ui.OnSettingClicked, "Settings");
		GameObject setting = Ui("SettingContainer", c, typeof(Animator));
		ButtonTo("Button_quit", setting.transform, ui.OnQuitClicked, "Quit");
		ui.musicBtnGameObject = ButtonTo("Button_music", setting.transform, ui.OnMusicClicked, "Music").gameObject;
		ui.soundBtnGameObject = ButtonTo("Button_sound", setting.transform, ui.OnSoundClicked, "Sound").gameObject;
		ui.musicOffSprite = BlankSprite("music_off");
		ui.soundOffSprite = BlankSprite("sound_off");
		ui.loadingUI = Ui("LoadingUI", c, typeof(Image));
		Label("Text", ui.loadingUI.transform, "Loading...");

		GameObject board = Make("Board", null, typeof(LevelDataMapUtil));
		LevelDataMapUtil util = board.GetComponent<LevelDataMapUtil>();
		string[] cells = { "back1_1", "back1_2", "back1_3", "back1_4", "back2_1", "back2_2", "back2_3", "back2_4",
			"back2x_1", "back2x_2", "back3_1", "back3_2", "back3_3", "back3_4", "block1", "block2" };
		// The 16 names fill the first 16 slots of m_cellMapSprites in this order, so slot 0 gets
		// back1_1 and slot 15 gets block2.
		for (int i = 0; i < cells.Length; i++) util.m_cellMapSprites[i] = BlankSprite(cells[i]);
		// Jam sprites are named with two digits: i=0 gives "01", i=8 gives "09" and i=9 gives
		// "10".
		for (int i = 0; i < util.m_jamCellSprites.Length; i++) util.m_jamCellSprites[i] = BlankSprite((i + 1).ToString("00"));
		// The tile map child keeps activeSelf false, so Program.Screen does not print a board
		// until something activates it.
		Make("Tile Map", board.transform, typeof(TileMap)).SetActive(false);

		// The canvas is switched on before the Board root, so the UI script wakes before
		// LevelDataMapUtil.
		canvas.SetActive(true);
		board.SetActive(true);
	}

	/// <summary>The climb: its five stages under LevelContainer, and the counters ClimbSceneScript finds by name.</summary>
	static void ClimbScene()
	{
		Camera();
		GameObject canvas = Canvas();
		ClimbSceneScript climb = canvas.AddComponent<ClimbSceneScript>();
		Transform c = canvas.transform;
		GameObject stages = Ui("LevelContainer", c);
		for (int i = 1; i <= 5; i++)
		{
			// Five stage buttons are stacked upward, Stage1 at y 150 through Stage5 at y 750.
			Button stage = ButtonTo("Stage" + i, stages.transform, null);
			((RectTransform)stage.transform).anchoredPosition = new Vector2(0f, 150f * i);
			Ui("pass", stage.transform, typeof(Image));
			// Each stage's LevelText shows its number, 1 to 5.
			Label("LevelText", stage.transform, i.ToString());
		}
		climb.currentLevelEffect = (RectTransform)Ui("CurrentLevelEffect", c).transform;
		Counters(c, climb.OnAddGemClicked, climb.OnRefillHeartClicked);
		ButtonTo("Button_back", c, climb.OnBackBtnClicked, "Back");
		canvas.SetActive(true);
	}

	/// <summary>A scene copy of a prefab, named as the scene names it.</summary>
	static GameObject Instantiate(GameObject prefab, Transform parent, string name)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab, parent);
		// Unity names a copy after its prefab with a "(Clone)" suffix, so it is renamed for
		// lookups by name.
		go.name = name;
		return go;
	}
}
