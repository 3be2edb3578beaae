using System;
using System.IO;
using UnityEngine;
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
		Program.Boot();
		Engine.Run(1f);
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(Dir, true);
	}
}
