/*
 * Builds the map scene through GameRun and checks what the player sees and what DBHandler stores:
 * open levels and stars, lives and their countdown, gems, the start-panel gate, refills, the shop,
 * daily bonus, rating, Facebook login and inbox, settings, feedback, camera sizing and quitting.
 * Each test owns a GameRun in a using block, and gem totals build on a starting stock of 20.
 * Environment switches the process-wide FB_USER_ID between two players, and the last test runs the
 * host as a separate process, since quitting ends it.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The level map (SelectLevelScene) and the panels it opens, as the host builds them.</summary>
public class MapTests
{
	static bool Open(int level)
	{
		// A level counts as open when its map button is enabled.
		return GameRun.Find("Level_" + level + "(Clone)").GetComponent<Button>().enabled;
	}

	static int Stars(int level)
	{
		// Counts the active children of the level's StarsContainer, the number of stars it shows.
		Transform stars = GameRun.Find("Level_" + level + "(Clone)").transform.Find("StarsContainer");
		int n = 0;
		foreach (Transform star in stars) if (star.gameObject.activeSelf) n++;
		return n;
	}

	[Fact]
	public void GuestMapShowsGemsUnlimitedLivesAndOpenLevelsWithStars()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// Scores are stored before the guest login so the map is built with them: level 1
			// shows three stars, level 2 one, level 3 is open with none and level 4 is closed.
			DBHandler.instance.SaveLevelScore(1, 3500);
			DBHandler.instance.SaveLevelScore(2, 900);
			run.Click("Button_guest");
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			Assert.Equal("20", GameRun.Text("GemCountText"));
			// Guests see the infinity logo in place of the heart counter, and no message count.
			Assert.NotNull(GameRun.Find("InfinityLogo"));
			Assert.Null(GameRun.Find("HeartCountText"));
			Assert.Null(GameRun.Find("MessageCount"));
			Assert.True(Open(1) && Open(2) && Open(3));
			Assert.False(Open(4));
			Assert.Equal(3, Stars(1));
			Assert.Equal(1, Stars(2));
			Assert.Equal(0, Stars(3));
		}
	}

	[Fact]
	public void StarsAreCountedAboveEachThreshold()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			LevelDropParamLoader table = LevelDropParamLoader.getInstance();
			// For level 1 a star is added only when the score is above a threshold: 2000 gives 1
			// but 2001 gives 2, 3000 gives 2 but 3001 gives 3. An unknown level gives 0.
			Assert.Equal(0, table.getStarByScore(1, 0));
			Assert.Equal(1, table.getStarByScore(1, 2000));
			Assert.Equal(2, table.getStarByScore(1, 2001));
			Assert.Equal(2, table.getStarByScore(1, 3000));
			Assert.Equal(3, table.getStarByScore(1, 3001));
			Assert.Equal(0, table.getStarByScore(999, 5000));
		}
	}

	[Fact]
	public void LivesCountAndCountDownFollowTheClock()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			run.SetLives(3, 300);
			run.Click("Button_guest");
			Assert.Equal("3", GameRun.Text("HeartCountText"));
			// The countdown may have ticked a few seconds below 25:00 by the time it is read.
			Assert.Matches("^(25:00|24:5[0-9])$", GameRun.Text("HeartCountDownText"));
			Assert.Null(GameRun.Find("InfinityLogo"));
			// Setting 7 is capped at 5 with no recovery time; spending one leaves 4, and with 0
			// lives ReduceOneLife refuses.
			run.SetLives(7);
			Assert.Equal(5, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.Equal(0, DBHandler.instance.GetLifeInfo().recoverSec);
			Assert.True(DBHandler.instance.ReduceOneLife());
			Assert.Equal(4, DBHandler.instance.GetLifeInfo().lifeCount);
			run.SetLives(0, 100);
			Assert.False(DBHandler.instance.ReduceOneLife());
		}
	}

	[Fact]
	public void UnlimitedLivesAreNotSpent()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			run.SetLives(2);
			// While unlimited lives are on, ReduceOneLife succeeds without lowering the count.
			DBHandler.instance.SetUnlimitedLife(1);
			Assert.True(DBHandler.instance.ReduceOneLife());
			Assert.Equal(2, DBHandler.instance.GetLifeInfo().lifeCount);
		}
	}

	[Fact]
	public void ChosenLevelShowsItsGoalThenStartSpendsALifeAndLoadsTheGame()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			run.SetLives(3);
			run.Click("Button_guest");
			// dailyReward is set so the level click opens the start panel instead of the daily
			// bonus.
			DBHandler.instance.dailyReward = true;
			run.Click("Level_1(Clone)");
			Assert.Equal("Level 1", GameRun.Text("LevelTitle"));
			Assert.Equal("Remove the chocolates!", GameRun.Text("TargetDescription"));
			Assert.NotNull(GameRun.Find("NotLogin"));
			// Start spends a life, 3 to 2, records level 1 in RamData and loads GameScene.
			run.Click("Button_start");
			Assert.Equal(2, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.Equal(1, RamData.level);
			Assert.Equal("GameScene", Engine.CurrentScene);
		}
	}

	[Fact]
	public void NoLivesOpenRefillInsteadOfStart()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// With 0 lives the level click opens the refill panel instead of the start panel.
			run.SetLives(0);
			run.Click("Button_guest");
			DBHandler.instance.dailyReward = true;
			run.Click("Level_1(Clone)");
			Assert.NotNull(GameRun.Find("RefillHeartPanel(Clone)"));
			Assert.Null(GameRun.Find("StartPanel(Clone)"));
		}
	}

	[Fact]
	public void StartPanelGateOpensBonusNoticeOrRateInItsPlace()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			Transform map = GameRun.Find("Canvas").transform;
			List<TargetInfo> targets = LevelTargetInfoLoader.getInstance().getLevelTargetParams(1);
			DBHandler db = DBHandler.instance;

			// With runNormalFlag off the start panel pushes nothing; the shared flag is set back
			// so the later steps run normally.
			db.runNormalFlag = false;
			StartPanelScript.CreateAndShow(map, targets, 1);
			Engine.Run(1f);
			Assert.Empty(PopPanel.popPanels);
			db.runNormalFlag = true;

			// Without the day's bonus the daily bonus panel takes the start panel's place.
			db.dailyReward = false;
			StartPanelScript.CreateAndShow(map, targets, 1);
			Engine.Run(1f);
			Assert.NotNull(GameRun.Find("DailyBonusPanel(Clone)"));
			Assert.Null(GameRun.Find("StartPanel(Clone)"));
			db.dailyReward = true;

			// A level past Config.MAX_LEVEL_COUNT gets a notice; Back closes it and a second of
			// engine time lets it go.
			StartPanelScript.CreateAndShow(map, targets, Config.MAX_LEVEL_COUNT + 1);
			Engine.Run(1f);
			Assert.Equal("More levels will come soon!", GameRun.Text("Description"));
			PopPanel.popPanels.Peek().Back();
			Engine.Run(1f);

			// At db.ratePopStartLevel the rate panel comes first; once it is backed out, the same
			// level opens the start panel.
			StartPanelScript.CreateAndShow(map, targets, db.ratePopStartLevel);
			Engine.Run(1f);
			Assert.NotNull(GameRun.Find("RatePanel(Clone)"));
			PopPanel.popPanels.Peek().Back();
			Engine.Run(1f);
			StartPanelScript.CreateAndShow(map, targets, db.ratePopStartLevel);
			Engine.Run(1f);
			Assert.NotNull(GameRun.Find("StartPanel(Clone)"));
		}
	}

	[Fact]
	public void RefillSpendsFiveGemsForFullLives()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// From 1 life and 20 gems, buying costs 5 gems and fills lives to 5, which the map's
			// gem count shows; buying again when full only shows a notice and costs nothing.
			run.SetLives(1);
			run.Click("Button_guest");
			run.Click("Button_heart");
			run.Click("Button_buy");
			Assert.Equal(15, DBHandler.instance.GetGemCount());
			Assert.Equal(5, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.Equal("15", GameRun.Text("GemCountText"));
			run.Click("Button_heart");
			run.Click("Button_buy");
			Assert.Equal("Your heart is full!", GameRun.Text("Description"));
			Assert.Equal(15, DBHandler.instance.GetGemCount());
		}
	}

	[Fact]
	public void RefillWithTooFewGemsOpensTheShop()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			run.SetLives(1);
			// AddGem(-16) leaves 4 gems, one short of the refill, so the shop opens and gems and
			// lives stay put.
			DBHandler.instance.AddGem(-16);
			run.Click("Button_guest");
			run.Click("Button_heart");
			run.Click("Button_buy");
			Assert.NotNull(GameRun.Find("ShopPanel(Clone)"));
			Assert.Equal(4, DBHandler.instance.GetGemCount());
			Assert.Equal(1, DBHandler.instance.GetLifeInfo().lifeCount);
		}
	}

	[Fact]
	public void ShopPassesThePackToBillingWhichAnswersUnpaid()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			// The shop shows the first-purchase reward and the second pack's price; clicking the
			// pack goes to billing, which prints that it was not paid, removes the Loading object
			// and grants no gems.
			run.Click("Button_gem");
			Assert.NotNull(GameRun.Find("Firstreward(Clone)"));
			Assert.Equal("$4.99", GameRun.Find("Pack2(Clone)").transform.Find("buybutton/Text").GetComponent<Text>().text);
			string printed = GameRun.Printed(() => run.Click("Pack2(Clone)"));
			Assert.Contains("com.song.crush.gem.tier5 was not paid", printed);
			Assert.Null(GameRun.Find("Loading"));
			Assert.Equal(20, DBHandler.instance.GetGemCount());
		}
	}

	[Fact]
	public void DailyBonusGivesTheDaysGemsOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			// A fresh player has no bonus yet, so the level click opens the daily bonus: day 1
			// offers 2 gems and day 2 is disabled.
			Assert.False(DBHandler.instance.dailyReward);
			run.Click("Level_1(Clone)");
			Assert.Equal("x 2", GameRun.Find("Day1").transform.Find("bonusGemCount").GetComponent<Text>().text);
			Assert.False(GameRun.Find("Day2").GetComponent<Button>().enabled);
			Button day1 = GameRun.Find("Day1").GetComponent<Button>();
			// Two clicks on day 1 still pay once, 20 to 22; afterwards the level opens the start
			// panel and gems stay at 22.
			day1.Click();
			day1.Click();
			Engine.Run(1f);
			Assert.Equal(22, DBHandler.instance.GetGemCount());
			Assert.Equal("22", GameRun.Text("GemCountText"));
			Assert.True(DBHandler.instance.dailyReward);
			run.Click("Level_1(Clone)");
			Assert.NotNull(GameRun.Find("StartPanel(Clone)"));
			Assert.Equal(22, DBHandler.instance.GetGemCount());
		}
	}

	[Fact]
	public void RateButtonAfterTenLevelsGivesGemsOpensTheStoreOnceAndGoes()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			// The feedback button is hidden on a fresh map; after a restart with levels 1 to 10
			// scored it shows.
			Assert.Null(GameRun.Find("Button_feedback"));
			run.Start();
			for (int i = 1; i <= 10; i++) DBHandler.instance.SaveLevelScore(i, 5000);
			run.Click("Button_guest");
			DBHandler.instance.rateBonus = 2;
			run.Click("Button_feedback");
			// Rating prints the store address, marks the player rated, adds Config.RATE_BONUS_GEM
			// to the 20 gems and hides the button; a rate panel opened again neither opens the
			// store nor pays again.
			string printed = GameRun.Printed(() => run.Click("Button_rate"));
			Assert.Contains("market://details?id=APP_PACKAGE_ID", printed);
			Assert.True(DBHandler.instance.rated);
			Assert.Equal(20 + Config.RATE_BONUS_GEM, DBHandler.instance.GetGemCount());
			Assert.Equal((20 + Config.RATE_BONUS_GEM).ToString(), GameRun.Text("GemCountText"));
			Assert.Null(GameRun.Find("Button_feedback"));
			RatePanelScript.CreateAndShow(GameRun.Find("Canvas").transform);
			printed = GameRun.Printed(() => run.Click("Button_rate"));
			Assert.DoesNotContain("market://", printed);
			Assert.Equal(20 + Config.RATE_BONUS_GEM, DBHandler.instance.GetGemCount());
		}
	}

	[Fact]
	public void LoginFromTheTopListReloadsTheMapAndPanelsOpenAgain()
	{
		using (GameRun run = new GameRun("1001"))
		{
			run.OpenMap();
			DBHandler.instance.dailyReward = true;
			run.Click("Level_1(Clone)");
			// Logging in from the level's top list reloads the map, so the open start panel is
			// gone and a second click brings it back.
			run.Click("FBLoginButton");
			Assert.True(FB.IsLoggedIn);
			Assert.Null(GameRun.Find("StartPanel(Clone)"));
			run.Click("Level_1(Clone)");
			Assert.NotNull(GameRun.Find("StartPanel(Clone)"));
		}
	}

	[Fact]
	public void SettingsAreSavedAndApplied()
	{
		using (GameRun run = new GameRun("1001"))
		{
			run.OpenMap();
			// Both toggles are stored and survive the restart by run.Start; after logging in again
			// the first AudioSource is muted.
			run.Click("Button_setting");
			run.Click("Button_music");
			run.Click("Button_sound");
			Assert.False(DBHandler.instance.musicOn);
			Assert.False(DBHandler.instance.soundOn);
			Assert.Equal("music_off", GameRun.Find("Button_music").GetComponent<Image>().overrideSprite.name);
			run.Click("Button_guest");
			run.Start();
			Assert.False(DBHandler.instance.musicOn);
			run.Click("Button_guest");
			Assert.True(AudioManager.instance.GetComponents<AudioSource>()[0].mute);

			// In the info panel the notification toggle is stored off and its check mark hidden.
			run.Click("Button_info");
			run.Click("Button_notification");
			Assert.False(DBHandler.instance.notification);
			Assert.Null(GameRun.Find("Check"));
			run.Click("Button_close");
		}
	}

	[Fact]
	public void InfoLogsOutOfFacebookAndConnectsAgain()
	{
		using (GameRun run = new GameRun("1001"))
		{
			run.Start();
			run.Click("Button_facebook");
			run.Click("Button_info");
			// The info panel's Facebook button reads Logout while logged in and Connect after
			// logging out, and logs in again when clicked.
			Assert.Equal("Logout", GameRun.Find("Button_fb").transform.Find("Text").GetComponent<Text>().text);
			run.Click("Button_fb");
			Assert.False(FB.IsLoggedIn);
			Assert.Equal("Connect", GameRun.Find("Button_fb").transform.Find("Text").GetComponent<Text>().text);
			run.Click("Button_fb");
			Assert.True(FB.IsLoggedIn);
		}
	}

	[Fact]
	public void InboxAcceptsHeartsAnswersRequestsAndDeletesThem()
	{
		using (GameRun run = new GameRun("1002"))
		{
			run.Start();
			run.Click("Button_facebook");
			// Player 1002 sends a heart to 1001 and asks for hearts, then the process switches to
			// 1001 with 2 lives and restarts.
			FBHandler.instance.SendHeart(new[] { "1001" });
			run.Click("Button_heart");
			run.Click("Button_ask");
			Environment("1001");
			run.Start();
			run.SetLives(2);
			run.Click("Button_facebook");
			// Player 1001 sees two messages; checking all and sending accepts the heart, 2 lives
			// to 3, and answers with an app request giving a heart to 1002, after which the inbox
			// and its counter clear and no request to 1001 remains in the Facebook data file.
			Assert.Equal("2", GameRun.Text("MessageCountText"));
			run.Click("Button_message");
			Assert.Equal("Bob", GameRun.Find("MessageButton(Clone)").transform.Find("FromName").GetComponent<Text>().text);
			string printed = GameRun.Printed(() => { run.Click("Button_checkAll"); run.Click("Button_send"); });
			Assert.Contains("FB.AppRequest \"Give you one heart in", printed);
			Assert.Contains("to 1002", printed);
			Assert.Equal(3, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.Empty(FBHandler.instance.messages);
			Assert.Null(GameRun.Find("MessageCount"));
			Assert.DoesNotContain("\"to\": \"1001\"", File.ReadAllText(FB.DataPath));
		}
	}

	static void Environment(string fbUserId)
	{
		// Sets FB_USER_ID for the whole process, not only for one run.
		System.Environment.SetEnvironmentVariable("FB_USER_ID", fbUserId);
	}

	[Fact]
	public void AskingForHeartsWhileLoggedOutShowsTheLoginNotice()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			run.Click("Button_heart");
			run.Click("Button_ask");
			// Asking for hearts while logged out shows a notice to connect first.
			Assert.Equal("You must connect to Facebook first!", GameRun.Text("Description"));
		}
	}

	[Fact]
	public void VideoGivesTwoGemsAndTheMapCountFollows()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			run.Click("Button_video");
			// A video gives 2 gems, 20 to 22, and the time scale is back at 1 afterwards.
			Assert.Equal(22, DBHandler.instance.GetGemCount());
			Assert.Equal("22", GameRun.Text("GemCountText"));
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void FeedbackLastTabRewardsOnce()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			FeedbackPanelScript.CreateAndShow(GameRun.Find("Canvas").transform);
			Engine.Run(1f);
			Assert.NotNull(GameRun.Find("Tab1"));
			// The first Next gives nothing; the second reaches Tab3, adds 5 gems (20 to 25) and 3
			// of the first booster (3 to 6), sets feedback and removes the Next button.
			run.Click("Button_next");
			Assert.Equal(20, DBHandler.instance.GetGemCount());
			run.Click("Button_next");
			Assert.NotNull(GameRun.Find("Tab3"));
			Assert.Equal(25, DBHandler.instance.GetGemCount());
			Assert.Equal(6, DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[0]));
			Assert.True(DBHandler.instance.feedback);
			Assert.Null(GameRun.Find("Button_next"));
		}
	}

	[Fact]
	public void TabletScreenSizesTheCameraFromItsOwnWidth()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			// The real screen size, width unit and singleton are restored in finally, so later
			// tests in the same process see the normal screen.
			int width = Screen.width, height = Screen.height;
			float widthUnit = Config.ScreenWidthUnit;
			Screen.width = 768;
			Screen.height = 1024;
			try
			{
				// The singleton is cleared so the new MultiScreenScript can take its place and
				// size the camera.
				MultiScreenScript.instance = null;
				new GameObject("MultiScreen").AddComponent<MultiScreenScript>();
				// For a 768 by 1024 screen the expected size is 1024 × 10.4 × 0.5 / 768 ≈ 6.933,
				// compared to three decimal places.
				Assert.Equal(1024 * 10.4f * 0.5f / 768, Camera.main.orthographicSize, 3);
			}
			finally
			{
				Screen.width = width;
				Screen.height = height;
				Config.ScreenWidthUnit = widthUnit;
				MultiScreenScript.instance = null;
			}
		}
	}

	[Fact]
	public void EscapeBacksOutOfAPanelThenAsksToQuit()
	{
		using (GameRun run = new GameRun())
		{
			run.OpenMap();
			run.Click("Button_gem");
			// Escape pops the shop off popPanels at once, but its object is gone only after a
			// second of engine time; a second escape with no panel open asks to quit.
			Program.Command("escape");
			Assert.Empty(PopPanel.popPanels);
			Engine.Run(1f);
			Assert.Null(GameRun.Find("ShopPanel(Clone)"));
			Program.Command("escape");
			Assert.Equal("Do you want to quit the game now?", GameRun.Text("Description"));
			Assert.Equal("Quit", GameRun.Find("Button_ok").transform.Find("Text").GetComponent<Text>().text);
		}
	}

	[Fact]
	public void QuitNoticeOkEndsTheProcess()
	{
		// Quitting ends the process, so the host runs on its own; a fresh preferences file named
		// by a new GUID, with server data stored beside it, keeps this run's state separate.
		string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location);
		ProcessStartInfo start = new ProcessStartInfo(Path.Combine(dir, "Host"))
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir
		};
		start.Environment["UNITY_PLAYERPREFS"] = Path.Combine(Path.GetTempPath(), "gametest-quit-" + System.Guid.NewGuid().ToString("N") + ".json");
		start.Environment["GAME_SERVER_PORT"] = "0";
		start.Environment["GAME_SERVER_DATA"] = start.Environment["UNITY_PLAYERPREFS"] + ".server";
		using (Process host = Process.Start(start))
		{
			// Commands go in on standard input; ReadToEnd returns once the host closes its output.
			host.StandardInput.WriteLine("click Button_guest");
			host.StandardInput.WriteLine("escape");
			host.StandardInput.WriteLine("click Button_ok");
			host.StandardInput.WriteLine("screen");
			string output = host.StandardOutput.ReadToEnd();
			Assert.True(host.WaitForExit(30000));
			// The host echoes each command after "> "; click Button_ok is echoed but screen never
			// is, so the process ended at the OK, and with a non-zero exit code.
			Assert.Contains("> click Button_ok", output);
			Assert.DoesNotContain("> screen", output);
			Assert.NotEqual(0, host.ExitCode);
		}
	}
}
