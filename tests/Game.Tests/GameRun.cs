using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the host does, on a save and Facebook data of the test's own.
/// </summary>
public class GameRun : IDisposable
{
	public readonly string Dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	/// <summary>The game's server stand-in for the whole test run, behind http_proxy (read once per process).</summary>
	public static readonly GameServer Server = StartServer();

	static GameServer StartServer()
	{
		GameServer server = new GameServer(0, Path.Combine(Path.GetTempPath(), "gametest-server-" + Guid.NewGuid().ToString("N") + ".json"));
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
		Environment.SetEnvironmentVariable("no_proxy", null);
		return server;
	}

	public GameRun(string fbUserId = null)
	{
		GC.KeepAlive(Server);
		Directory.CreateDirectory(Dir);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Dir, "prefs.json"));
		Environment.SetEnvironmentVariable("FB_DATA", Path.Combine(Dir, "fb.json"));
		Environment.SetEnvironmentVariable("FB_USER_ID", fbUserId);
		File.WriteAllText(Path.Combine(Dir, "fb.json"), "{\"users\":{\"1001\":{\"name\":\"Ann\",\"friends\":[\"1002\"]},\"1002\":{\"name\":\"Bob\",\"friends\":[\"1001\"]}}}");
	}

	/// <summary>Clicks the active button of that name and lets a second pass.</summary>
	public void Click(string name)
	{
		Program.Command("click " + name);
	}

	/// <summary>What the game printed while the action ran.</summary>
	public static string Printed(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		try { action(); } finally { Console.SetOut(old); }
		return sw.ToString();
	}

	/// <summary>Boots the first scene and lets a second pass.</summary>
	public void Start()
	{
		Engine.Reset();
		FreshProcess();
		Program.Boot();
		Engine.Run(1f);
	}

	/// <summary>The game's static state as a new process has it, so each start is a start of the app.</summary>
	static void FreshProcess()
	{
		PopPanel.popPanels.Clear();
		PopPanel.m_strCurPopPanelName = string.Empty;
		PopPanelCache.m_bInitedFlag = false;
		PopPanelCache.m_dictCachePopPanels.Clear();
		EffectCache.m_bInitedFlag = false;
		EffectCache.m_dictCacheEffects.Clear();
		RamData.level = 0;
		RamData.enterSelectLevel = EnterSelectLevel.None;
		RamData.m_bClimbFlag = false;
		RamData.lastBestStarCount = 1;
		typeof(Analytics.MonoSingleton<Analytics.Flurry>).GetField("s_IsDestroyed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	/// <summary>Changes the saved data the way a save from an earlier day would hold it, then starts again on it.</summary>
	public void EditSave(Action<Dictionary<string, object>> edit)
	{
		Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(Rc4Helper.DecodeRC4(PlayerPrefs.GetString("db")));
		edit(data);
		PlayerPrefs.SetString("db", Rc4Helper.EncodeRC4(Json.Serialize(data)));
		PlayerPrefs.Save();
		Start();
	}

	/// <summary>A save with lives counted by time instead of unlimited ones: count lives, and the next one secondsIn into its wait.</summary>
	public void SetLives(int count, int secondsIn = 0)
	{
		EditSave(d =>
		{
			d["unlimitedLife"] = false;
			d["updatelifeSec"] = Util.GetSecondNow() - Config.LIFE_INCREASE_SEC * count - secondsIn;
		});
	}

	/// <summary>Starts, and plays as a guest to the map.</summary>
	public void OpenMap()
	{
		Start();
		Click("Button_guest");
	}

	/// <summary>Starts a level from the map as a player who passed the ones before it, with lives counted by time,
	/// and waits through the preview (and the guide's first panel, on a guide level).</summary>
	public void PlayLevel(int level, int lives = 5, int passed = -1)
	{
		Start();
		for (int i = 1; i <= (passed < 0 ? level - 1 : passed); i++) DBHandler.instance.SaveLevelScore(i, 5000);
		SetLives(lives);
		Click("Button_guest");
		DBHandler.instance.dailyReward = true;
		Click("Level_" + level + "(Clone)");
		Click("Button_start");
		Assert.True(RunUntil(() => BoardReady() || Find("GuidInfoPanel(Clone)") != null, 20f));
		if (Find("GuidInfoPanel(Clone)") != null) Click("Button_guide");
		Assert.True(RunUntil(BoardReady, 20f));
	}

	/// <summary>The board waits for a move: running, settled, and out of the guide.</summary>
	public static bool BoardReady()
	{
		SODA.TileMap map = LevelDataMapUtil.instance == null ? null : LevelDataMapUtil.instance.m_curTileMap;
		return map != null && map.m_enumGameStatus == SODA.enumGameStatus.STATUS_RUNNING && map.m_bGridStableFlag && map.m_fStableTime > 0.3f && !map.m_bGuidTime
			&& PopPanel.popPanels.Count == 0 && (Util.isNeedGuideInfo(RamData.level) || LevelDataMapUtil.instance.m_fPlayingTime >= 2f);
	}

	/// <summary>Runs frames until the condition holds, or the simulated seconds pass; whether it held.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0; t < seconds && !condition(); t += 0.5f) Engine.Run(0.5f);
		return condition();
	}

	/// <summary>Once the board waits for a move and offers one (the game's own possible-match search), that move, dragged.</summary>
	public static void AnyMove()
	{
		SODA.Tile a = null, b = null;
		Assert.True(RunUntil(() => BoardReady() && SODA.SwapCookieUtil.isMatch3Enable(out a, out b, false), 20f));
		Program.Drag(a.m_nRow, a.m_nCol, b.m_nRow, b.m_nCol);
	}

	/// <summary>The level's board, and a cell's element (row 0 at the bottom).</summary>
	public static SODA.TileMap Map { get { return LevelDataMapUtil.instance.m_curTileMap; } }

	public static SODA.Tile Cell(int row, int col)
	{
		return Map.m_dictTileLayers["elem"].Tiles[(int)Map.MapSize.x * row + col];
	}

	/// <summary>The elements on the board, cell by cell, leaving out the empty cells.</summary>
	public static IEnumerable<SODA.Tile> Elements()
	{
		return Map.m_dictTileLayers["elem"].Tiles.Where(t => t != null);
	}

	/// <summary>Plays the moves the board offers until none are left and OutMovePanel opens.</summary>
	public static void RunOutOfMoves()
	{
		for (int i = 0; i < 20 && LevelDataMapUtil.instance.m_nCurMoves > 0; i++) AnyMove();
		Assert.True(RunUntil(() => Find("OutMovePanel(Clone)") != null, 40f));
	}

	/// <summary>The active object of that name (the last one made), or null.</summary>
	public static GameObject Find(string name)
	{
		return Engine.Live().LastOrDefault(g => g.activeInHierarchy && g.name == name);
	}

	/// <summary>The text of the active label of that name.</summary>
	public static string Text(string name)
	{
		return Find(name).GetComponent<Text>().text;
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(Dir, true);
	}
}
