/*
 * Checks the player save that DBHandler holds. It covers a new player's starting stock, values
 * read back when the game starts again within one GameRun, and how the save is stored under the
 * "db" PlayerPrefs key.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class SavedDataTests
{
	[Fact]
	public void NewPlayerStartsWithGemsBoostersLivesAndAnHourUnlimited()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			DBHandler db = DBHandler.instance;
			Assert.Equal(20, db.GetGemCount());
			foreach (string key in Config.GAMEITEM_KEY)
				Assert.Equal(3, db.GetGameItemCount(key));
			Assert.Equal(5, db.GetLifeInfo().lifeCount);
			Assert.True(db.CheckUnlimitedLife());
			// Unlimited life counts down from an hour in seconds, so the range allows a few
			// seconds of run time.
			Assert.InRange(db.GetUnlimitedLifeSec(), 3590, 3600);
		}
	}

	[Fact]
	public void SecondStartReadsTheSavedValuesBack()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			DBHandler.instance.AddGem(7);
			DBHandler.instance.useGameItem(Config.GAMEITEM_KEY[1]);
			// The second Start loads the save written by the first one. That gives 20 + 7 = 27
			// gems, and the booster count drops from 3 to 2.
			run.Start();
			Assert.Equal(27, DBHandler.instance.GetGemCount());
			Assert.Equal(2, DBHandler.instance.GetGameItemCount(Config.GAMEITEM_KEY[1]));
		}
	}

	[Fact]
	public void SaveIsRc4HexNotPlainJson()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			string stored = PlayerPrefs.GetString("db");
			// The stored value is uppercase hex only. The prefs file never shows the JSON key, and
			// the JSON can only be read after decoding.
			Assert.Matches(new Regex("^[0-9A-F]+$"), stored);
			Assert.DoesNotContain("gem", File.ReadAllText(PlayerPrefs.FilePath));
			Assert.Contains("\"gem\":20", Rc4Helper.DecodeRC4(stored));
		}
	}
}
