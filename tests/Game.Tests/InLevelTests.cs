/*
 * Plays inside a level through GameRun and checks what boosters, bought moves, quitting, settings,
 * the guide and the no-move shuffle do to tiles, moves, lives, gems and item counts kept by
 * DBHandler and LevelDataMapUtil. Each test owns a GameRun disposed by its using block. Expected
 * numbers build on the stock these runs start with: 20 gems and three of each booster, as the
 * counts below show.
 */
using System.Collections.Generic;
using System.Linq;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Boosters, five more moves, quitting, settings, the guide, shuffle and hint, in a level as the host builds it.</summary>
public class InLevelTests
{
	/// <summary>
	/// Shortcut to the tile map of the level currently loaded by GameRun.
	/// </summary>
	static TileMap Map { get { return GameRun.Map; } }

	static List<Tile> Where(System.Func<Tile, bool> which)
	{
		// Snapshots the matching elements into a list, so later checks see the tiles as they were
		// before the action.
		return GameRun.Elements().Where(which).ToList();
	}

	/// <summary>Lollipop 1 takes the cell, 2 its row and column, 3 every cookie of its kind; each spends one and no move.</summary>
	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	[InlineData(3)]
	public void BoosterClearsItsReachAndSpendsOneWithoutAMove(int item)
	{
		using (GameRun run = new GameRun())
		{
			// With 15 as the third argument all three booster buttons are present; with 5 only the
			// first is, as shown further down.
			run.PlayLevel(2, 5, 15);
			string key = Config.GAMEITEM_KEY[item - 1];
			// The cells each booster should clear are collected before it is used: (0,0) alone,
			// everything in row 0 or column 0, or every element sharing the tag at (0,0).
			List<Tile> reach = item == 1 ? new List<Tile> { GameRun.Cell(0, 0) }
				: item == 2 ? Where(t => t.m_nRow == 0 || t.m_nCol == 0)
				: Where(t => t.m_strTag == GameRun.Cell(0, 0).m_strTag);
			// A tile that must survive: (8,8) shares neither row nor column with (0,0), and on
			// level 2 (0,1) holds a different kind than (0,0).
			Tile outside = item == 3 ? GameRun.Cell(0, 1) : GameRun.Cell(8, 8);
			run.Click("Button_item" + item);
			// Dragging a cell onto itself is used here as a tap that fires the selected booster at
			// (0,0).
			Program.Command("drag 0 0 0 0");
			Engine.Run(2f);
			// t == null goes through Unity's overloaded equality, which is true for destroyed
			// objects, where Assert.Null would only see the live reference.
			Assert.All(reach, t => Assert.True(t == null));
			Assert.True(outside != null);
			// One use takes the stock from 3 to 2, both stored and on the button, and the 20 moves
			// stay untouched.
			Assert.Equal(2, DBHandler.instance.GetGameItemCount(key));
			Assert.Equal("2", GameRun.Find("Button_item" + item).transform.Find("CountText").GetComponent<Text>().text);
			Assert.Equal(20, LevelDataMapUtil.instance.m_nCurMoves);
		}
	}

	[Fact]
	public void EmptyBoosterOpensPurchaseWhichSpendsGemsAndRefills()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2, 5, 15);
			// Three uses empty the stock of item1, so clicking it opens the purchase panel.
			DBHandler.instance.useGameItem("item1");
			DBHandler.instance.useGameItem("item1");
			DBHandler.instance.useGameItem("item1");
			run.Click("Button_item1");
			Assert.Equal("Lollipop", GameRun.Text("ItemName"));
			// Buying takes 20 gems to 5 and refills the stock to 3; a second purchase with only 5
			// gems opens the shop and leaves the stock at 0.
			run.Click("Button_buy");
			Assert.Equal(5, DBHandler.instance.GetGemCount());
			Assert.Equal(3, DBHandler.instance.GetGameItemCount("item1"));
			Assert.Equal("3", GameRun.Find("Button_item1").transform.Find("CountText").GetComponent<Text>().text);
			DBHandler.instance.useGameItem("item1");
			DBHandler.instance.useGameItem("item1");
			DBHandler.instance.useGameItem("item1");
			run.Click("Button_item1");
			run.Click("Button_buy");
			Assert.NotNull(GameRun.Find("ShopPanel(Clone)"));
			Assert.Equal(0, DBHandler.instance.GetGameItemCount("item1"));
		}
	}

	[Fact]
	public void BoostersStayLockedUntilTheirLevelsArePassed()
	{
		using (GameRun run = new GameRun())
		{
			// With 5 as the third argument only booster 1's button exists; saving scores for
			// levels 6 to 11 then unlocks booster 2 but not 3.
			run.PlayLevel(2, 5, 5);
			Assert.NotNull(GameRun.Find("Button_item1"));
			Assert.Null(GameRun.Find("Button_item2"));
			Assert.Null(GameRun.Find("Button_item3"));
			Assert.True(Util.isBoosterUnlocked(1));
			for (int level = 6; level <= 11; level++) DBHandler.instance.SaveLevelScore(level, 100);
			Assert.True(Util.isBoosterUnlocked(2));
			Assert.False(Util.isBoosterUnlocked(3));
		}
	}

	[Fact]
	public void FiveMoreMovesCostNineGemsAndPlayGoesOn()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(3);
			GameRun.RunOutOfMoves();
			// From 20 gems, buying subtracts Config.ADD5MOVES_GEM, sets the counter to 5 and
			// closes the panel; the next move leaves 4.
			run.Click("Button_buyMoves");
			Assert.Equal(20 - Config.ADD5MOVES_GEM, DBHandler.instance.GetGemCount());
			Assert.Equal("5", GameRun.Text("MoveCount"));
			Assert.Null(GameRun.Find("OutMovePanel(Clone)"));
			GameRun.AnyMove();
			Assert.Equal(4, LevelDataMapUtil.instance.m_nCurMoves);
		}
	}

	[Fact]
	public void FiveMoreMovesWithTooFewGemsOpensTheShop()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(3);
			// AddGem(-12) leaves 8 gems, too few for the moves, so the shop opens over the
			// still-open out-of-moves panel and no gems are spent.
			DBHandler.instance.AddGem(-12);
			GameRun.RunOutOfMoves();
			run.Click("Button_buyMoves");
			Assert.NotNull(GameRun.Find("ShopPanel(Clone)"));
			Assert.NotNull(GameRun.Find("OutMovePanel(Clone)"));
			Assert.Equal(8, DBHandler.instance.GetGemCount());
		}
	}

	[Fact]
	public void QuitBeforeAMoveGivesTheLifeBack()
	{
		using (GameRun run = new GameRun())
		{
			// Quitting before any move returns the life spent on start, 2 back to 3.
			run.PlayLevel(2, 3);
			Assert.Equal(2, DBHandler.instance.GetLifeInfo().lifeCount);
			run.Click("Button_setting");
			run.Click("Button_quit");
			run.Click("Button_quitLevel");
			Assert.Equal(3, DBHandler.instance.GetLifeInfo().lifeCount);
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
		}
	}

	[Fact]
	public void QuitAfterAMoveFails()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2, 3);
			// After a move, quitting shows the failed notice and the life stays spent.
			Program.Command("drag 3 3 3 4");
			run.Click("Button_setting");
			run.Click("Button_quit");
			run.Click("Button_quitLevel");
			Assert.Equal("You pressed the quit button.", GameRun.Text("Description"));
			Assert.Equal(2, DBHandler.instance.GetLifeInfo().lifeCount);
		}
	}

	[Fact]
	public void SettingsInALevelAreSavedAndApplied()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			run.Click("Button_setting");
			// Turning both toggles off is stored and mutes every AudioSource on the audio manager;
			// the sound button switches to its off sprite.
			run.Click("Button_music");
			run.Click("Button_sound");
			Assert.False(DBHandler.instance.musicOn);
			Assert.False(DBHandler.instance.soundOn);
			Assert.True(AudioManager.instance.GetComponents<AudioSource>().All(a => a.mute));
			Assert.Equal("sound_off", GameRun.Find("Button_sound").GetComponent<Image>().overrideSprite.name);
		}
	}

	[Fact]
	public void GuideShowsItsMoveAndTakesOnlyThatMove()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// Starts from the title as a guest so level 1's guide runs; 1.5 seconds lets its first
			// info text and animation show.
			run.Click("Button_guest");
			DBHandler.instance.dailyReward = true;
			run.Click("Level_1(Clone)");
			run.Click("Button_start");
			Assert.True(GameRun.RunUntil(() => GameRun.Find("GuidInfoPanel(Clone)") != null, 20f));
			Engine.Run(1.5f);
			Assert.Equal("Pop bottles to raise the juice level!", GameRun.Text("Info"));
			Assert.NotNull(GameRun.Find("Guide_elem2bottle_crush(Clone)"));
			Assert.NotNull(GameRun.Find("Soda"));
			run.Click("Button_guide");
			Assert.Equal("Tap on 2 or more matched gummies to collect them!", GameRun.Text("Info"));
			// Key 9*3+4 = 31 is row 3, column 4, where the guided move starts; its mask tile is
			// shown.
			Assert.True(Map.m_dictTileLayers["guideMask"].Tiles[9 * 3 + 4].gameObject.activeSelf);
			// A drag elsewhere is refused: no move is spent and the guide panel stays; only the
			// guided drag from (3,4) to (4,4) spends a move and closes it.
			Program.Command("drag 0 0 0 1");
			Assert.Equal(20, LevelDataMapUtil.instance.m_nCurMoves);
			Assert.NotNull(GameRun.Find("GuidInfo2Panel(Clone)"));
			Program.Command("drag 3 4 4 4");
			Assert.Equal(19, LevelDataMapUtil.instance.m_nCurMoves);
			Assert.Null(GameRun.Find("GuidInfo2Panel(Clone)"));
		}
	}

	[Fact]
	public void BoardWithNoMoveIsShuffledAndAHintFollows()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(3);
			// Shipped with no possible move, the bottom row 1 3 5 2 4 1 3 5 2 was dealt again.
			Assert.NotEqual("elem1 elem3 elem5 elem2 elem4 elem1 elem3 elem5 elem2", string.Join(" ", Enumerable.Range(0, 9).Select(c => GameRun.Cell(0, c).m_strTag)));
			Tile a, b;
			// After the shuffle a swappable pair exists, and a hint is printed to the screen
			// within 30 seconds.
			Assert.True(SwapCookieUtil.isMatch3Enable(out a, out b, false));
			Assert.True(GameRun.RunUntil(() => Program.Screen().Contains("hint: "), 30f));
		}
	}
}
