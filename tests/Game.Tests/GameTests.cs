using System.Linq;
using SODA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A level in GameScene, as the host builds it: swaps, matches, specials, moves, goals, and the end panels.</summary>
public class GameTests
{
	static TileMap Map { get { return LevelDataMapUtil.instance.m_curTileMap; } }

	static string Tag(int row, int col)
	{
		Tile t = Map.m_dictTileLayers["elem"].Tiles[(int)Map.MapSize.x * row + col];
		return t == null ? null : t.m_strTag;
	}

	static bool Full()
	{
		return Enumerable.Range(0, 81).All(k => Map.m_dictTileLayers["elem"].Tiles[k] != null);
	}

	[Fact]
	public void SwapWithoutMatchSwapsBackAndCostsNoMove()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			Assert.Equal("elem1", Tag(0, 0));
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
			Program.Command("drag 3 3 3 4");
			Assert.Equal("19", GameRun.Text("MoveCount"));
			Assert.True(LevelDataMapUtil.instance.m_nTotalScore > 0);
			Assert.Contains(Enumerable.Range(0, 9), c => Tag(2, c) != null && Tag(2, c).Contains("_4"));
			Assert.Equal(1, LevelDataMapUtil.instance.m_targetInfoList[0].collectCount);
			Assert.True(GameRun.Find("GameTarget(Clone)").GetComponent<Animator>().GetBool("Done"));
			Assert.True(GameRun.RunUntil(Full, 5f));
		}
	}

	[Fact]
	public void WinSavesTheScoreGivesALifeBackAndOpensTheNextLevel()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(1, 3);
			Assert.Equal(2, DBHandler.instance.GetLifeInfo().lifeCount);
			Program.Command("drag 3 4 4 4");
			Assert.Equal("1", GameRun.Text("TargetCount"));
			Assert.True(GameRun.RunUntil(() => GameRun.Find("LevelCompletePanel(Clone)") != null, 60f));
			Assert.Equal(0, LevelDataMapUtil.instance.m_nCurMoves);
			int score = DBHandler.instance.GetScore(1);
			Assert.Equal(LevelDataMapUtil.instance.m_nTotalScore, score);
			Assert.Equal(score.ToString(), GameRun.Text("Score"));
			Assert.Equal(3, DBHandler.instance.GetLifeInfo().lifeCount);
			run.Click("Button_next");
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			Assert.Equal(EnterSelectLevel.PassNewLevel, RamData.enterSelectLevel);
			Assert.True(GameRun.Find("Level_2(Clone)").GetComponent<Button>().enabled);
		}
	}

	[Fact]
	public void SecondLevelWinsByFreeingTheRabbit()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(2);
			Program.Command("drag 3 3 3 4");
			Assert.True(GameRun.RunUntil(() => GameRun.Find("LevelCompletePanel(Clone)") != null, 60f));
			Assert.Equal(2, DBHandler.instance.GetMaxPassedLevel());
		}
	}

	[Fact]
	public void OutOfMovesOpensOutMoveThenFailedThenRetryReopensTheLevel()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(3);
			for (int i = 0; i < 5; i++)
			{
				Assert.True(GameRun.RunUntil(GameRun.BoardReady, 20f));
				GameRun.AnyMove();
			}
			Assert.True(GameRun.RunUntil(() => GameRun.Find("OutMovePanel(Clone)") != null, 20f));
			Assert.Equal("Go on with " + Config.ADD5MOVES_GEM, GameRun.Find("Button_buyMoves").transform.Find("Text").GetComponent<Text>().text);
			run.Click("Button_close");
			Assert.Equal("Oh bad luck! Keep trying!", GameRun.Text("Description"));
			run.Click("Button_retry");
			Assert.Equal("SelectLevelScene", Engine.CurrentScene);
			Assert.Equal("Level 3", GameRun.Text("LevelTitle"));
		}
	}

	[Fact]
	public void RetryWithNoLivesOpensRefill()
	{
		using (GameRun run = new GameRun())
		{
			run.PlayLevel(3, 1);
			Assert.Equal(0, DBHandler.instance.GetLifeInfo().lifeCount);
			RamData.enterSelectLevel = EnterSelectLevel.Retry;
			Application.LoadLevel("SelectLevelScene");
			Engine.Run(1f);
			Assert.NotNull(GameRun.Find("RefillHeartPanel(Clone)"));
		}
	}
}
