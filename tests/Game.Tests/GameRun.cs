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

	public GameRun()
	{
		Directory.CreateDirectory(Dir);
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Dir, "prefs.json"));
		Environment.SetEnvironmentVariable("FB_DATA", Path.Combine(Dir, "fb.json"));
		Environment.SetEnvironmentVariable("FB_USER_ID", null);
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
