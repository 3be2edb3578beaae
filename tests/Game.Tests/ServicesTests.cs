/*
 * Drives the Facebook login, friend score sync, analytics, remote config, daily bonus, ads and
 * in-app purchase through GameRun and Engine. Each test works on one fresh run. The optional
 * GameRun argument is the Facebook user id the run logs in as, and leaving it out makes the login
 * fail. Many checks only hold after Engine.Run has advanced time so that queued callbacks can
 * complete. The FB_DATA environment variable names a file that the Facebook calls read and write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using OnePF;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	[Fact]
	public void FacebookLoginMergesScoresAndAFriendReceivesThem()
	{
		// Declared outside both runs so the second user can compare against what the first one
		// synced.
		List<int> annScores;
		using (GameRun ann = new GameRun("1001"))
		{
			ann.Start();
			DBHandler.instance.SaveLevelScore(1, 1500);
			ann.Click("Button_facebook");
			Assert.Equal("1001", FBHandler.instance.user.userId);
			Assert.True(FBHandler.instance.friends.ContainsKey("1002"));
			Assert.True(SynDataHandler.instance.fetchScoresSuccess);
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			annScores = DBHandler.instance.GetScores();
			// The check uses >= because cloud scores are merged in, and a merged value may be
			// higher than the local 1500.
			Assert.True(annScores[0] >= 1500);
		}
		// User 1002 is a friend of 1001 and must receive 1001's synced scores under that id after
		// the first run ends.
		using (GameRun bob = new GameRun("1002"))
		{
			bob.Start();
			DBHandler.instance.SaveLevelScore(1, 900);
			bob.Click("Button_facebook");
			Assert.Equal(annScores, SynDataHandler.instance.friendScores["1001"]);
		}
	}

	[Fact]
	public void FailingProfileQueryIsRetriedThreeTimes()
	{
		using (GameRun run = new GameRun("1001"))
		{
			run.Start();
			string printed = GameRun.Printed(() =>
			{
				FBHandler.instance.Login();
				// Clearing the users table after login starts makes the profile query fail. One
				// attempt plus three retries prints four failures.
				File.WriteAllText(Environment.GetEnvironmentVariable("FB_DATA"), "{\"users\":{}}");
				Engine.Run(2f);
			});
			Assert.Equal(4, printed.Split("Unsupported request").Length - 1);
		}
	}

	[Fact]
	public void AnalyticsSingletonOutlivesADestroyedCopy()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			Analytics.Flurry flurry = Analytics.Flurry.Instance;
			// Destroying a second Flurry component must not replace or clear the existing
			// Instance.
			UnityEngine.Object.Destroy(new GameObject("copy").AddComponent<Analytics.Flurry>());
			Engine.Run(0.1f);
			Assert.Same(flurry, Analytics.Flurry.Instance);
		}
	}

	[Fact]
	public void FailedLoginHidesTheOverlayAndStays()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			run.Click("Button_facebook");
			Assert.False(FB.IsLoggedIn);
			Assert.Null(GameObject.Find("LoadingUI"));
			Assert.Equal("LoginScene", Engine.CurrentScene);
		}
	}

	[Fact]
	public void OwnCloudScoresMergeIntoTheSave()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			DBHandler db = DBHandler.instance;
			db.SaveLevelScore(1, 800);
			db.SaveLevelScore(2, 700);
			// Merging takes the higher score for each level: [600] leaves 800. Then [900,500,400]
			// gives 900 over 800, keeps 700 over 500, and adds level 3 as 400.
			db.SynScores(new List<object> { 600 });
			Assert.Equal(800, db.GetScore(1));
			db.SynScores(new List<object> { 900, 500, 400 });
			Assert.Equal(new List<int> { 900, 700, 400 }, db.GetScores());
		}
	}

	[Fact]
	public void LogoutClearsTheCachesAndTellsObservers()
	{
		using (GameRun run = new GameRun("1001"))
		{
			run.Start();
			run.Click("Button_facebook");
			FBHandler.instance.Logout();
			Assert.False(FB.IsLoggedIn);
			Assert.Empty(FBHandler.instance.friends);
			Assert.Null(FBHandler.instance.user.userId);
			Assert.False(SynDataHandler.instance.fetchScoresSuccess);
		}
	}

	[Fact]
	public void RemoteConfigComesFromTheServer()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// The remote values are only present once a second of engine time lets the server
			// reply arrive.
			Engine.Run(1f);
			Assert.Equal(3, DBHandler.instance.adStartLevel);
			Assert.Equal(1, DBHandler.instance.rateBonus);
			Assert.Equal(7, DBHandler.instance.dailyBonusList.Count);
		}
	}

	[Theory]
	[InlineData(1, 2)]
	[InlineData(3, 1)]
	public void DailyBonusDayRollsOverAndRestartsAfterAMissedDay(int daysAgo, int expectedDays)
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			DBHandler.instance.dailyBonusDateStringList = new List<object> { DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd") };
			DBHandler.instance.dailyReward = true;
			// Restarting reruns the daily check and clears the pending reward flag.
			run.Start();
			List<object> days = DBHandler.instance.dailyBonusDateStringList;
			Assert.Equal(expectedDays, days.Count);
			Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), days[days.Count - 1]);
			Assert.False(DBHandler.instance.dailyReward);
		}
	}

	[Fact]
	public void RewardVideoGivesGemsUpToTenADay()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// This runs the limit minus one times, leaving exactly one watch allowed.
			for (int i = 1; i < Config.MAX_WATCHVIDEOCOUNT_ONEDAY; i++) DBHandler.instance.WatchVideoDone();
			Assert.True(DBHandler.instance.CanWatchVideo());
			DBHandler.instance.WatchVideoDone();
			Assert.False(DBHandler.instance.CanWatchVideo());
			DBHandler.instance.iap = true;
			// The daily limit is reached, so this adds nothing. Gems are 20 plus one bonus for
			// each WatchVideoDone call.
			AdManager.instance.ShowRewardVideo();
			Engine.Run(0.5f);
			Assert.Equal(20 + Config.MAX_WATCHVIDEOCOUNT_ONEDAY * Config.DEFAULT_VIDEO_GEM_BONUS, DBHandler.instance.GetGemCount());
		}
	}

	[Fact]
	public void InterstitialNeedsThePassedLevelsAndAMinuteBetween()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			Assert.DoesNotContain("Interstitial ad shown", GameRun.Printed(() => AdManager.instance.ShowInterstitial()));
			// Passing every level up to adStartLevel unlocks interstitials. Before that, nothing
			// is shown.
			for (int level = 1; level <= DBHandler.instance.adStartLevel; level++) DBHandler.instance.SaveLevelScore(level, 100);
			Assert.Contains("Interstitial ad shown", GameRun.Printed(() => { AdManager.instance.ShowInterstitial(); Engine.Run(0.2f); }));
			// An immediate second call right after one was shown shows nothing.
			Assert.DoesNotContain("Interstitial ad shown", GameRun.Printed(() => AdManager.instance.ShowInterstitial()));
		}
	}

	[Fact]
	public void PaidPurchaseGrantsThePack()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			try
			{
				// This is a static flag that makes purchases succeed. The finally block resets it
				// so later tests do not inherit it.
				OpenIAB.TestPays = true;
				IabScript.instance.Purchase(2);
				Engine.Run(0.2f);
			}
			finally { OpenIAB.TestPays = false; }
			// The total is 20 starting gems plus pack 2's gems plus 10 more. The unlimited life
			// total rises to about two hours.
			Assert.Equal(20 + IabScript.GEMS[2] + 10, DBHandler.instance.GetGemCount());
			Assert.True(DBHandler.instance.iap);
			Assert.InRange(DBHandler.instance.GetUnlimitedLifeSec(), 7190, 7200);
		}
	}

	[Fact]
	public void InviteAndShareReachTheFacebookStandIn()
	{
		using (GameRun run = new GameRun("1001"))
		{
			run.Start();
			run.Click("Button_facebook");
			FBHandler.instance.InviteFriends();
			FBHandler.instance.Share("My score", "I passed level 3");
			// Invites and shares are written to the FB_DATA file, so the invite to friend 1002 and
			// the share text should appear there.
			string data = File.ReadAllText(Environment.GetEnvironmentVariable("FB_DATA"));
			Assert.Contains("\"to\":\"1002\"", data);
			Assert.Contains("I passed level 3", data);
		}
	}
}
