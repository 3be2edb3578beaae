/*
 * Drives one level of GameScene at a time through GameRun and the host's text commands, then reads
 * the result back from the tile layers, LevelDataMapUtil, DBHandler and named UI objects. Each
 * test owns a GameRun in a using block, so the run is disposed even when an assertion throws.
 * Moves are written "drag r1 c1 r2 c2" on a 9 by 9 board whose row 0 is the bottom row. Set
 * rewrites cells before a drag so a test can lay out a chosen shape. GameRun.RunUntil lets engine
 * time pass until a condition holds or a limit in seconds runs out.
 */
using System.Linq;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A level in GameScene, as the host builds it: swaps, matches, specials, moves, goals, and the end panels.</summary>
public class GameTests
{
	/// <summary>
	/// Shortcut to the tile map of the level currently loaded by GameRun.
	/// </summary>
	static TileMap Map { get { return GameRun.Map; } }

	/// <summary>
	/// Gives null for an empty cell, so callers can compare tags without checking for a tile first.
	/// </summary>
	static string Tag(int row, int col)
	{
		Tile t = GameRun.Cell(row, col);
		return t == null ? null : t.m_strTag;
	}

	/// <summary>
	/// True once the board holds 81 elements, every cell of the 9 by 9 grid; used to wait for the
	/// refill after a match.
	/// </summary>
	static bool Full()
	{
		return GameRun.Elements().Count() == 81;
	}

	[Fact]
	public void SwapWithoutMatchSwapsBackAndCostsNoMove()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			Assert.Equal("elem1", Tag(0, 0));
			// Level 2 deals elem1 at (0,0) and elem3 at (0,1); swapping them makes no line, so
			// both tiles return to their cells and the level's 20 moves stay untouched.
			Program.Command("drag 0 0 0 1");
			Assert.Equal("elem1", Tag(0, 0));
			Assert.Equal("elem3", Tag(0, 1));
			Assert.Equal(20, LevelDataMapUtil.instance.m_nCurMoves);
			Assert.Equal("20", GameRun.Text("MoveCount"));
		}
	}

	[Fact]
	public void MatchRemovesScoresCountsTheGoalAndRefills()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			// This swap does make a match, so one move is spent (20 to 19), the score rises and
			// one collected cookie counts toward the first goal.
			Program.Command("drag 3 3 3 4");
			Assert.Equal("19", GameRun.Text("MoveCount"));
			Assert.True(LevelDataMapUtil.instance.m_nTotalScore > 0);
			// Some cell of row 2 now carries a tag containing _4, the marker Set maps to a striped
			// prop type.
			Assert.Contains(Enumerable.Range(0, 9), c => Tag(2, c) != null && Tag(2, c).Contains("_4"));
			Assert.Equal(1, LevelDataMapUtil.instance.m_targetInfoList[0].collectCount);
			// The goal's animator gets its Done flag, and the board then has up to five seconds to
			// fill every cell again.
			Assert.True(GameRun.Find("GameTarget(Clone)").GetComponent<Animator>().GetBool("Done"));
			Assert.True(GameRun.RunUntil(Full, 5f));
		}
	}

	[Fact]
	public void WinSavesTheScoreGivesALifeBackAndOpensTheNextLevel()
	{
		using (GameRun run = new GameRun())
		{
			// The second argument is the lives before the level starts; starting spends one, so 3
			// becomes 2.
			run.PlayLevel(1, 3);
			Assert.Equal(2, DBHandler.instance.GetLifeInfo().lifeCount);
			// This single move meets level 1's goal; TargetCount shows 1 at once, while the
			// complete panel may take up to 60 seconds of engine time.
			Program.Command("drag 3 4 4 4");
			Assert.Equal("1", GameRun.Text("TargetCount"));
			Assert.True(GameRun.RunUntil(() => GameRun.Find("LevelCompletePanel(Clone)") != null, 60f));
			// By then no moves are left, the stored score for level 1 equals the run's total, and
			// the life spent on starting is returned, 2 back to 3.
			Assert.Equal(0, LevelDataMapUtil.instance.m_nCurMoves);
			int score = DBHandler.instance.GetScore(1);
			Assert.Equal(LevelDataMapUtil.instance.m_nTotalScore, score);
			Assert.Equal(score.ToString(), GameRun.Text("Score"));
			Assert.Equal(3, DBHandler.instance.GetLifeInfo().lifeCount);
			// Next goes to the map with PassNewLevel as the entry reason, and level 2's button is
			// enabled there.
			run.Click("Button_next");
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			Assert.Equal(EnterSelectLevel.PassNewLevel, RamData.enterSelectLevel);
			Assert.True(GameRun.Find("Level_2(Clone)").GetComponent<Button>().enabled);
		}
	}

	[Fact]
	public void WinWithMoreStarsThanTheStoredScoreShowsMoreStars()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(1);
			// A stored score of 1 means the win earns more stars than were saved, which the map is
			// told through MoreStars.
			DBHandler.instance.SaveLevelScore(1, 1);
			Program.Command("drag 3 4 4 4");
			Assert.True(GameRun.RunUntil(() => GameRun.Find("LevelCompletePanel(Clone)") != null, 60f));
			Assert.Equal(EnterSelectLevel.MoreStars, RamData.enterSelectLevel);
		}
	}

	[Fact]
	public void OutOfMovesOpensOutMoveThenFailedThenRetryReopensTheLevel()
	{
		// The same id is passed to FetchScores below.
		using (GameRun run = new GameRun("1003"))
		{
			run.PlayLevel(3);
			// With no moves left the out-of-moves panel offers more moves for Config.ADD5MOVES_GEM
			// gems; closing it gives the failed panel instead.
			GameRun.RunOutOfMoves();
			Assert.Equal("Go on with " + Config.ADD5MOVES_GEM, GameRun.Find("Button_buyMoves").transform.Find("Text").GetComponent<Text>().text);
			run.Click("Button_close");
			Assert.Equal("Oh bad luck! Keep trying!", GameRun.Text("Description"));
			// Logging in from the failed panel and fetching scores for this id must leave exactly
			// one active long rank invite after a second.
			run.Click("FBLoginButton");
			SynDataHandler.instance.FetchScores(new System.Collections.Generic.List<string> { "1003" });
			Engine.Run(1f);
			Assert.Single(Engine.Live(), g => g.activeInHierarchy && g.name == "RankInviteLong(Clone)");
			// Retry returns to the map, which opens the panel titled with the same level.
			run.Click("Button_retry");
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			Assert.Equal("Level 3", GameRun.Text("LevelTitle"));
		}
	}

	[Theory]
	[InlineData(1, "RefillHeartPanel(Clone)")]
	[InlineData(5, "StartPanel(Clone)")]
	public void RetryOpensRefillWithNoLivesElseTheStartPanel(int lives, string panel)
	{
		using (GameRun run = new GameRun())
		{
			// Lives given minus the one spent on start: 1 leaves 0, so the map offers a refill; 5
			// leaves 4, so the start panel opens.
			run.PlayLevel(3, lives);
			Assert.Equal(lives - 1, DBHandler.instance.GetLifeInfo().lifeCount);
			// The map is loaded directly with Retry as the entry reason and given a second of
			// engine time to open its panel.
			RamData.enterSelectLevel = EnterSelectLevel.Retry;
			Application.LoadLevel("SelectLevelScene");
			Engine.Run(1f);
			Assert.NotNull(GameRun.Find(panel));
		}
	}

	[Fact]
	public void EffectsGoalsAndLeftoverMovesOnEdgeInput()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			// A cell is marked as a fish target and 100 moves are left over; restMoveToProp runs
			// on a worker thread so a call that never returns fails after five seconds instead of
			// hanging.
			GameRun.Cell(1, 1).m_bFishTarget = true;
			LevelDataMapUtil.instance.m_nCurMoves = 100;
			Assert.True(System.Threading.Tasks.Task.Run(() => SodaUtil.restMoveToProp()).Wait(5000));
			// This effect type with this name yields no object.
			Assert.Null(ParticleEffectObj.CreateAndShow(Vector2.zero, enumParticleEffectType.EnumPSEffectType_SAVEELEMBOTTLE, "elem7_bottle"));
			// With one balloon required, the level's targets are not yet finished.
			LevelDataMapUtil.instance.m_targetParams.nMaxBalloon = 1;
			Assert.False(LevelDataMapUtil.instance.isTargetFinished());
			// Even with the trans layer removed, a balloon tag at (0,1) is found by
			// checkRemoveBalloon(0) and marked for removal.
			Map.m_dictTileLayers.Remove("trans");
			GameRun.Cell(0, 1).m_strTag = "balloon";
			SodaBalloonUtil.checkRemoveBalloon(0);
			Assert.True(GameRun.Cell(0, 1).m_bIsNeedRemove);
		}
	}

	[Fact]
	public void GridsOrderByRowThenColumnAndSpansCompareByTheirEnds()
	{
		// Grids compare rows first: (1,5) is less than (2,0) although its column is larger, and a
		// grid is not greater than an equal one.
		Assert.False(new Grid(2, 0) < new Grid(1, 5));
		Assert.True(new Grid(1, 5) < new Grid(2, 0));
		Assert.False(new Grid(1, 1) > new Grid(1, 1));
		// Two fresh Across values are equal and hash alike, so a set holding only a reports b as
		// present; == and != also accept null on either side.
		Across a = new Across(), b = new Across(), none = null;
		Assert.Contains(b, new System.Collections.Generic.HashSet<Across> { a });
		Assert.True(none == null);
		Assert.True(a != none);
	}

	/// <summary>Puts a tile of the tag in a cell the way the level loader does, replacing what was there.</summary>
	static void Set(int row, int col, string tag)
	{
		// Cells are stored row by row, so on the 9-wide map row 2, column 3 has key 9*2+3 = 21,
		// the same index used into the coc layer below.
		int key = (int)Map.MapSize.x * row + col;
		TileLayer elem = Map.m_dictTileLayers["elem"];
		// The old tile's object is destroyed rather than just overwritten, so no stray object
		// stays on the board.
		if (elem.Tiles[key] != null) Object.Destroy(elem.Tiles[key].gameObject);
		Tile t = SodaUtil.getTileByTag(tag);
		t.m_nRow = row;
		t.m_nCol = col;
		t.m_dirTag = Map.m_dictTileLayers["dir"].Tiles[key].m_dirTag;
		// Checked in order _4H, _4V, then exactly elem_5: elem6_4H becomes PropType_4H, elem_5
		// becomes PropType_5 and plain elem6 stays PropType_NULL.
		t.m_enumPropType = tag.Contains("_4H") ? enumPROPTYPE.PropType_4H : tag.Contains("_4V") ? enumPROPTYPE.PropType_4V : tag == "elem_5" ? enumPROPTYPE.PropType_5 : enumPROPTYPE.PropType_NULL;
		// World position takes the column as x and the row as y.
		t.gameObject.transform.position = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));
		elem.Tiles[key] = t;
	}

	static bool Has(System.Func<string, bool> tag)
	{
		// True when any element's tag passes the predicate.
		return GameRun.Elements().Any(t => tag(t.m_strTag));
	}

	[Theory]
	[InlineData("0 0,0 1,0 3,1 2", "1 2 0 2", "_4")]
	[InlineData("0 0,0 1,0 3,0 4,1 2", "1 2 0 2", "elem_5")]
	[InlineData("0 0,0 1,1 2,2 2,0 3", "0 3 0 2", "_T")]
	[InlineData("0 0,0 1,1 0,1 2", "1 2 1 1", "_fish")]
	public void MatchShapesMakeTheirSpecials(string cells, string drag, string special)
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			// Each comma-separated entry of cells is "row col", and each such cell becomes elem6
			// before the drag.
			foreach (string cell in cells.Split(','))
				Set(int.Parse(cell.Split(' ')[0]), int.Parse(cell.Split(' ')[1]), "elem6");
			// Checked first, so the special can only come from this drag.
			Assert.False(Has(t => t.Contains(special)));
			// In the first case elem6 sits at (0,0), (0,1), (0,3) and (1,2); dragging (1,2) down
			// into (0,2) fills a row of four, giving a _4 tag. Five in a row gives elem_5, a row
			// of three crossing the column (0,2), (1,2), (2,2) gives _T, and the block (0,0),
			// (0,1), (1,0), (1,1) gives _fish.
			Program.Command("drag " + drag);
			Assert.True(Has(t => t.Contains(special)));
		}
	}

	/// <summary>Lines up elem6 at the three cells, the last one beside its place, and drags it in; what the game printed.</summary>
	static string MatchSix(int row, int col, int row2, int col2, int row3, int col3, int toRow, int toCol)
	{
		Set(row, col, "elem6");
		Set(row2, col2, "elem6");
		Set(row3, col3, "elem6");
		// Printed captures what the game writes while the drag runs and the board settles for up
		// to ten seconds, so callers can search it for an exception.
		return GameRun.Printed(() => { Program.Drag(row3, col3, toRow, toCol); GameRun.RunUntil(GameRun.BoardReady, 10f); });
	}

	[Fact]
	public void ChocolateLeftAloneGrowsAndIsCountedWhenCleared()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(1);
			TargetInfo goal = LevelDataMapUtil.instance.m_targetInfoList[0];
			Tile[] coc = Map.m_dictTileLayers["coc"].Tiles;
			// A fixed seed keeps where chocolate spreads the same on every run.
			UnityEngine.Random.seed = 1;
			// After this move the cell at row 2, column 3 (key 21) holds coc1 and one chocolate is
			// still to clear.
			Program.Command("drag 3 4 3 3");
			Assert.True(GameRun.RunUntil(GameRun.BoardReady, 10f));
			Assert.Equal("coc1", coc[2 * 9 + 3].m_strTag);
			Assert.Equal(1, goal.targetCount - goal.collectCount);
			// A match on the top row, away from the chocolate, clears none, so it grows: (2,3)
			// becomes coc2, (2,2) gains coc1 and two remain.
			Assert.DoesNotContain("Exception", MatchSix(8, 0, 8, 1, 7, 2, 8, 2));
			Assert.Equal("coc2", coc[2 * 9 + 3].m_strTag);
			Assert.Equal("coc1", coc[2 * 9 + 2].m_strTag);
			Assert.Equal(2, goal.targetCount - goal.collectCount);
			// A column match at rows 3 to 5 of column 2 lies next to (2,2) and clears its coc1, so
			// the count falls back to 1.
			MatchSix(3, 2, 4, 2, 5, 1, 5, 2);
			Assert.Null(coc[2 * 9 + 2]);
			Assert.Equal(1, goal.targetCount - goal.collectCount);
		}
	}

	[Fact]
	public void ColourBombSwappedClearsThatColour()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			// A colour bomb is placed beside level 2's elem3; the drag is issued directly and half
			// a second of engine time lets the lightning effect appear.
			Set(0, 0, "elem_5");
			Assert.Equal("elem3", Tag(0, 1));
			Program.Drag(0, 0, 0, 1);
			Engine.Run(0.5f);
			Assert.NotNull(Object.FindObjectOfType<LightningBolt>());
			// Then up to ten seconds for the bomb to leave (0,0) and the score to rise.
			Assert.True(GameRun.RunUntil(() => Tag(0, 0) != "elem_5" && LevelDataMapUtil.instance.m_nTotalScore > 0, 10f));
		}
	}

	[Fact]
	public void TwoStripedSpecialsSwappedCombine()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			Set(0, 0, "elem6_4H");
			Set(0, 1, "elem7_4V");
			// Two striped specials side by side; swapping them spends one move and both are
			// consumed.
			Program.Command("drag 0 0 0 1");
			Assert.Equal("19", GameRun.Text("MoveCount"));
			Assert.False(Has(t => t == "elem6_4H" || t == "elem7_4V"));
		}
	}

	[Fact]
	public void FacebookPlayersWinIsSentToTheServer()
	{
		using (GameRun run = new GameRun("1001"))
		{
			// This run starts from the title and logs in with Facebook; dailyReward is set so
			// level 1 opens its start panel rather than the daily bonus.
			run.Start();
			run.Click("Button_facebook");
			DBHandler.instance.dailyReward = true;
			run.Click("Level_1(Clone)");
			run.Click("Button_start");
			// Level 1 shows its guide first; the guide is dismissed with its button and the board
			// awaited before the winning move.
			Assert.True(GameRun.RunUntil(() => GameRun.Find("GuidInfoPanel(Clone)") != null, 20f));
			run.Click("Button_guide");
			Assert.True(GameRun.RunUntil(GameRun.BoardReady, 20f));
			Program.Command("drag 3 4 4 4");
			Assert.True(GameRun.RunUntil(() => GameRun.Find("LevelCompletePanel(Clone)") != null, 60f));
			int status;
			// The server is asked for friend scores with the friend list RC4-encoded in the body;
			// the decoded answer must hold this player's saved level 1 score.
			string answer = GameRun.Server.Answer("/update?friend=1", "data=" + Rc4Helper.EncodeRC4("{\"friends\":[\"1001\"]}"), out status);
			Assert.Contains(DBHandler.instance.GetScore(1).ToString(), Rc4Helper.DecodeRC4(answer));
		}
	}

	[Fact]
	public void EveryShippedLevelHasItsRowsAndLanguageKeysRead()
	{
		using (GameRun run = new GameRun())
		{
			run.Start();
			// Levels 1 to 3 each need a level asset, drop parameters, exactly one target and a
			// first sub-level indexed 1.
			for (int level = 1; level <= 3; level++)
			{
				Assert.NotNull(Resources.Load("levels/" + Util.getLevelNamesByLevelID(level)));
				Assert.NotNull(LevelDropParamLoader.getInstance().getDropParamByLevelID(level));
				Assert.Single(LevelTargetInfoLoader.getInstance().getLevelTargetParams(level));
				Assert.Equal(1, SubLevelTargetParamLoader.getInstance().getSubLevelTargetParam(level, 1).nSubLevelIndex);
			}
			// The I18N component is added and engine time advanced before lookups; a known key
			// gives its English text and an unknown key an empty string.
			I18N i18n = new GameObject("I18N").AddComponent<I18N>();
			Engine.Run(0.1f);
			Assert.Equal("Retry", i18n.LocaledString("retry"));
			Assert.Equal("", i18n.LocaledString("missing"));
		}
	}
}
