/*
 * Drives climb mode end to end through GameRun. A test writes a climb entry into the save under a
 * day key and restarts the game on it. It then clicks through ClimbInfo, ClimbScene and GameScene
 * and checks the scene, the panel labels and DBHandler's climb fields. Stages are won with one
 * fixed drag and lost by opening the out-of-moves panel directly, so no test depends on real play.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The climb event, behind its switch: each test starts from a save that holds a climb run for a day,
/// and reaches the panels and ClimbScene by their public calls, as the map's hidden button would.</summary>
public class ClimbTests
{
	/// <summary>
	/// Local date moved back by daysAgo, in the key format climbLevels uses. It reads DateTime.Now
	/// each time, so a test that runs across midnight could compare two different days.
	/// </summary>
	static string Day(int daysAgo)
	{
		return DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd");
	}

	/// <summary>
	/// Replaces the day's entry in climbLevels with a fresh one that has every flag false, then
	/// restarts the game on it through EditSave. The cast expects climbLevels to already be a
	/// dictionary in the save.
	/// </summary>
	static void HoldRun(GameRun run, int left, int daysAgo = 0)
	{
		run.EditSave(d => ((Dictionary<string, object>)d["climbLevels"])[Day(daysAgo)] = new Dictionary<string, object> {
			{ "leftLevels", left }, { "ingameFlag", false }, { "rewardFlag", false }, { "ClosedFlag", false } });
	}

	/// <summary>A save with a run of left stages for today and the given lives, then the map, ClimbInfo and its Climb button.</summary>
	static void EnterClimb(GameRun run, int left, int lives = 5)
	{
		// Each of the next three calls restarts the game. SetLives edits the save that already
		// holds the run, so both changes are loaded by the last boot.
		run.Start();
		HoldRun(run, left);
		run.SetLives(lives);
		run.Click("Button_guest");
		// The map's climb button is expected to be hidden, so ClimbInfo is opened straight under
		// Canvas.
		Assert.Null(GameRun.Find("Button_climb"));
		ClimbInfoScript.CreateAndShow(GameRun.Find("Canvas").transform);
		// One simulated second lets the panel open before its button is clicked.
		Engine.Run(1f);
		run.Click("Button_climb");
		Assert.Equal("ClimbScene", Engine.CurrentScene);
	}

	static void StartStage(GameRun run, int stage)
	{
		run.Click("Stage" + stage);
		run.Click("Button_start");
		Assert.Equal("GameScene", Engine.CurrentScene);
		Assert.True(GameRun.RunUntil(GameRun.BoardReady, 20f));
	}

	[Fact]
	public void ClimbSceneShowsWhatIsLeftOfTheRun()
	{
		using (GameRun run = new GameRun())
		{
			EnterClimb(run, 3);
			// With 3 left of five stages, stages 1 and 2 show as passed, stage 3 is playable and
			// stage 4 stays locked; the playable stage is 5 - left + 1.
			Assert.True(GameRun.Find("Stage1").transform.Find("pass").gameObject.activeSelf);
			Assert.True(GameRun.Find("Stage2").transform.Find("pass").gameObject.activeSelf);
			Assert.False(GameRun.Find("Stage3").transform.Find("pass").gameObject.activeSelf);
			Assert.True(GameRun.Find("Stage3").GetComponent<Button>().enabled);
			Assert.False(GameRun.Find("Stage4").GetComponent<Button>().enabled);
		}
	}

	[Fact]
	public void StartingAStageSpendsALifeOnTheFirstLevelsAndPlaysAClimbLevel()
	{
		using (GameRun run = new GameRun())
		{
			EnterClimb(run, 5, 3);
			run.Click("Stage1");
			Assert.Equal("5 Levels Left", GameRun.Text("LevelTitle"));
			Assert.Equal("Remove the chocolates!", GameRun.Text("TargetDescription"));
			run.Click("Button_start");
			Assert.InRange(RamData.level, 901, 905);
			// Lives start at 3. A life is spent only on levels 901 to 903 and kept from 904 on, so
			// level 902 leaves 2 and level 904 leaves 3.
			Assert.Equal(RamData.level < 904 ? 2 : 3, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.True(RamData.m_bClimbFlag);
			Assert.Equal("GameScene", Engine.CurrentScene);
			Assert.True(GameRun.RunUntil(GameRun.BoardReady, 20f));
			Assert.Equal("Level 1", GameRun.Text("LevelTitle"));
			Assert.Equal("elem1", GameRun.Cell(3, 3).m_strTag);
		}
	}

	[Fact]
	public void WinningAStageReturnsWithOneStageFewer()
	{
		using (GameRun run = new GameRun())
		{
			EnterClimb(run, 5);
			StartStage(run, 1);
			// A fixed swap between cells (3,4) and (4,4) is expected to clear the stage in one
			// move.
			Program.Command("drag 3 4 4 4");
			// The in-game flag holds while the stage runs and is cleared once the result brings
			// the game back to ClimbScene.
			Assert.True(DBHandler.instance.bClimbIngameFlag);
			Assert.True(GameRun.RunUntil(() => Engine.CurrentScene == "ClimbScene", 60f));
			Assert.Equal(4, DBHandler.instance.nClimbLevelLeft);
			Assert.False(DBHandler.instance.bClimbIngameFlag);
			Assert.True(GameRun.Find("Stage1").transform.Find("pass").gameObject.activeSelf);
			Assert.Equal("4 Levels Left", GameRun.Text("LevelTitle"));
			// Climb stages leave the normal level 1 score untouched.
			Assert.Equal(0, DBHandler.instance.GetScore(1));
		}
	}

	[Fact]
	public void LosingAStageOpensClimbFailedAndTheRunStartsAgain()
	{
		using (GameRun run = new GameRun())
		{
			EnterClimb(run, 3);
			StartStage(run, 3);
			List<TargetInfo> targets = LevelDataMapUtil.instance.m_targetInfoList;
			// Opening the out-of-moves panel at once makes the stage a loss without playing it
			// out.
			LevelDataMapUtil.instance.m_GameSceneUI.ShowOutMove(ref targets, false);
			Engine.Run(1f);
			// The first close returns to ClimbScene with stage 3 marked failed. The second close
			// dismisses the failed panel, after which the run is back to 5 left.
			run.Click("Button_close");
			Assert.Equal("ClimbScene", Engine.CurrentScene);
			Assert.True(GameRun.Find("Stage3").transform.Find("fail").gameObject.activeSelf);
			run.Click("Button_close");
			Assert.Equal(5, DBHandler.instance.nClimbLevelLeft);
		}
	}

	[Fact]
	public void FinishingTheRunGivesTheRewardAndClosesIt()
	{
		using (GameRun run = new GameRun())
		{
			EnterClimb(run, 1);
			StartStage(run, 5);
			Program.Command("drag 3 4 4 4");
			Assert.True(GameRun.RunUntil(() => GameRun.Find("ClimbBonusRewardPanel(Clone)") != null, 60f));
			// The finished run pays 40 gems, three hours of unlimited life (with a minute of slack
			// for the time already run) and 4 of the third game item.
			Assert.Equal(40, DBHandler.instance.GetGemCount());
			Assert.True(DBHandler.instance.CheckUnlimitedLife());
			Assert.InRange(DBHandler.instance.GetUnlimitedLifeSec(), 3 * 3600 - 60, 3 * 3600);
			Assert.Equal(4, DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[2]));
			Assert.True(DBHandler.instance.bClimbRewardFlag);
			Assert.Equal("40", GameRun.Text("GemCountText"));
			run.Click("Button_reward");
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			// Reads the save back with the same RC4 and MiniJSON steps as EditSave, so the closed
			// flag is checked as stored rather than in memory.
			Dictionary<string, object> saved = (Dictionary<string, object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(Rc4Helper.DecodeRC4(PlayerPrefs.GetString("db"))))["climbLevels"];
			Assert.True((bool)((Dictionary<string, object>)saved[Day(0)])["ClosedFlag"]);
		}
	}

	[Fact]
	public void QuittingAClimbLevelBeforeAMoveGivesTheLifeBackAndAfterOneFails()
	{
		using (GameRun run = new GameRun())
		{
			EnterClimb(run, 5, 3);
			StartStage(run, 1);
			int lives = DBHandler.instance.GetLifeInfo().lifeCount;
			run.Click("Button_setting");
			run.Click("Button_quit");
			run.Click("Button_quitLevel");
			Assert.Equal("ClimbScene", Engine.CurrentScene);
			// Quitting before any move refunds the life spent at the start, and no failed panel
			// opens.
			Assert.Equal(lives + 1, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.Null(GameRun.Find("ClimbFailedPanel(Clone)"));
			StartStage(run, 1);
			// A single move is enough for the same quit to count as a loss.
			GameRun.AnyMove();
			run.Click("Button_setting");
			run.Click("Button_quit");
			run.Click("Button_quitLevel");
			Assert.Equal("ClimbScene", Engine.CurrentScene);
			Assert.NotNull(GameRun.Find("ClimbFailedPanel(Clone)"));
		}
	}

	[Fact]
	public void ClimbRunIsKeptUnderItsDayForThreeDays()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			DBHandler db = DBHandler.instance;
			// With no run held, climb is off, the day string is empty and 100 stages are left.
			Assert.False(db.isClimbEnable());
			Assert.Equal("", db.getClimbCurTimeStr());
			Assert.Equal(100, db.nClimbLevelLeft);
			// A run three days old is not picked up. The next edit shows that a run two days old
			// is picked up, under its own day.
			HoldRun(run, 4, 3);
			Assert.Equal(100, DBHandler.instance.nClimbLevelLeft);
			HoldRun(run, 2, 2);
			Assert.Equal(Day(2), DBHandler.instance.getClimbCurTimeStr());
			Assert.Equal(2, DBHandler.instance.nClimbLevelLeft);
			HoldRun(run, 5, 0);
			Assert.Equal(5, DBHandler.instance.nClimbLevelLeft);
			DBHandler.instance.nClimbLevelLeft = 3;
			DBHandler.instance.bClimbIngameFlag = true;
			// After closeCurClimb and a restart, the counts set just above are what loads, and the
			// reward flag is still false.
			DBHandler.instance.closeCurClimb();
			run.Start();
			Assert.Equal(3, DBHandler.instance.nClimbLevelLeft);
			Assert.True(DBHandler.instance.bClimbIngameFlag);
			Assert.False(DBHandler.instance.bClimbRewardFlag);
		}
	}
}
