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
