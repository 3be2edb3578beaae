/*
 * Decides which board cells count as jam, which can still receive jam, and spreads jam to new
 * cells after chains and prop effects. A cell's key is MapSize.x * row + col, and all checks read
 * the per-key tiles of the named layers from SodaUtil.getLayerByName. Chain and line effects queue
 * JAMINFO entries in the shared static list m_listNeedCheckJamKeys. growJamFun then drains that
 * list, handing each growable key to TileMap.delayGrowJam with a staggered delay. The bomb effect
 * skips the queue and schedules its ring cells directly. Pretzel elements and blocking layers stop
 * jam from growing or travelling further along a line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
	public class SodaJamUtil
	{
		/// <summary>
		/// A cell can receive jam only if the jam layer exists and the cell has no meta tile, no
		/// tile in the netTerrain, trans, cookie, ice or coc layers, no jam yet, and no element
		/// tagged "pretzel".
		/// </summary>
		public static bool isCanGrowJam(int nkey)
		{
			TileLayer elem_layer = SodaUtil.getLayerByName("elem");
			TileLayer netTerrain_layer = SodaUtil.getLayerByName("netTerrain");
			TileLayer trans_layer = SodaUtil.getLayerByName("trans");
			TileLayer cookie_layer = SodaUtil.getLayerByName("cookie");
			TileLayer ice_layer = SodaUtil.getLayerByName("ice");
			TileLayer coc_layer = SodaUtil.getLayerByName("coc");
			TileLayer jam_layer = SodaUtil.getLayerByName("jam");

			// A level without a jam layer never grows jam, so this is checked before any jam tile
			// is read.
			if (jam_layer == null)
			{
				return false;
			}

			TileLayer meta_layer = SodaUtil.getLayerByName("meta");

			if (meta_layer.Tiles[nkey] != null)
			{
				return false;
			}

			if (netTerrain_layer.Tiles[nkey] != null
					|| trans_layer.Tiles[nkey] != null
					|| cookie_layer.Tiles[nkey] != null
					|| ice_layer.Tiles[nkey] != null
					|| coc_layer.Tiles[nkey] != null
					|| jam_layer.Tiles[nkey] != null)
			{
				return false;
			}

			Tile tile_net = elem_layer.Tiles[nkey];

			if (tile_net != null && tile_net.m_strTag == "pretzel")
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// Marks the target to grow jam when either of the two input tiles sits on a jam grid. A
		/// null argument leaves the target unchanged.
		/// </summary>
		public static void checkProp5TargetJamEnable(Tile tile1, Tile tile2, Tile target)
		{
			if (tile1 == null || tile2 == null || target == null)
			{
				return;
			}

			bool bJam1 = SodaJamUtil.isJamGridByTile(tile1);
			bool bJam2 = SodaJamUtil.isJamGridByTile(tile2);

			if (bJam1 || bJam2)
			{
				target.m_bNeedGrowJam = true;
			}
		}
		/// <summary>
		/// Converts the tile's row and column to a key. For example, with MapSize.x = 9, row 2 and
		/// col 3 give key 21.
		/// </summary>
		public static bool isJamGridByTile(Tile tile)
		{
			if (tile == null)
			{
				return false;
			}

			int nKey = (int)(TileMap.GetInstance().MapSize.x * tile.m_nRow + tile.m_nCol);
			bool bJamGrid = SodaJamUtil.isJamGrid(nKey);

			return bJamGrid;
		}


		/// <summary>
		/// A cell can pass jam on if it already counts as jam, or if its element is flagged
		/// m_bNeedGrowJam, meaning jam is pending there but not yet grown.
		/// </summary>
		public static bool isCanInfectJamGrid(int nkey)
		{
			bool bJamGrid = SodaJamUtil.isJamGrid(nkey);
			if (bJamGrid)
			{
				return true;
			}

			TileLayer elem_layer = SodaUtil.getLayerByName("elem");
			Tile elemTile = elem_layer.Tiles[nkey];

			if (elemTile != null && elemTile.m_bNeedGrowJam)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// A cell counts as jam only when it has a jam tile and nothing covers it: a meta tile or
		/// any cover layer tile makes it non-jam even if jam is present underneath.
		/// </summary>
		public static bool isJamGrid(int nkey)
		{
			TileLayer netTerrain_layer = SodaUtil.getLayerByName("netTerrain");
			TileLayer trans_layer = SodaUtil.getLayerByName("trans");
			TileLayer cookie_layer = SodaUtil.getLayerByName("cookie");
			TileLayer ice_layer = SodaUtil.getLayerByName("ice");
			TileLayer coc_layer = SodaUtil.getLayerByName("coc");
			TileLayer meta_layer = SodaUtil.getLayerByName("meta");

			if (meta_layer.Tiles[nkey] != null)
			{
				return false;
			}


			if (netTerrain_layer.Tiles[nkey] != null
					|| trans_layer.Tiles[nkey] != null
					|| cookie_layer.Tiles[nkey] != null
					|| ice_layer.Tiles[nkey] != null
					|| coc_layer.Tiles[nkey] != null)
			{
				return false;
			}

			// The jam layer is looked up only after the cover checks pass, and a missing layer
			// means no jam anywhere.
			TileLayer jam_layer = SodaUtil.getLayerByName("jam");


			if (jam_layer == null)
			{
				return false;
			}

			if (jam_layer.Tiles[nkey] != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks the raw jam layer without regard to covers, so a covered jam cell returns true
		/// here but false from isJamGrid.
		/// </summary>
		public static bool isGridHasJam(int nkey)
		{
			TileLayer jam_layer = SodaUtil.getLayerByName("jam");

			if (jam_layer.Tiles[nkey] != null)
			{
				return true;
			}

			return false;
		}

		public static void checkGrowJam(ref List<Tile> chain)
		{
			checkGrowJam(ref chain, false);
		}

		/// <summary>
		/// If any tile in the chain is jam or has jam pending, every chain tile is queued and jam
		/// is grown on all of them. Otherwise nothing happens. With bImmediately, every delay is
		/// zero.
		/// </summary>
		public static void checkGrowJam(ref List<Tile> chain, bool bImmediately)
		{
			int nTotalLen = chain.Count;

			if (nTotalLen == 0)
			{
				return;
			}

			bool bFlag = false;


			// Stops at the first infecting tile, since one is enough to spread jam to the whole
			// chain.
			for (int i = 0; i < nTotalLen; i++)
			{
				Tile tile = chain[i];
				int nkey = (int)(TileMap.GetInstance().MapSize.x * tile.m_nRow + tile.m_nCol);
				bool bJamFlag = SodaJamUtil.isCanInfectJamGrid(nkey);

				if (bJamFlag)
				{
					bFlag = true;

					break;
				}
			}

			if (!bFlag)
			{
				return;
			}

			// Chain tiles that already count as jam are queued too, but growJamFun skips them.
			for (int i = 0; i < nTotalLen; i++)
			{
				Tile tile = chain[i];
				int nkey = (int)(TileMap.GetInstance().MapSize.x * tile.m_nRow + tile.m_nCol);

				JAMINFO jamInfo = new JAMINFO(nkey);
				jamInfo.m_bWaitGrowJamFlag = true;

				m_listNeedCheckJamKeys.Add(jamInfo);
			}

			growJamFun(bImmediately);
		}

		/// <summary>
		/// Linear search of the shared queue for the first entry with this key. On a miss, index
		/// stays -1 and the result is false.
		/// </summary>
		private static bool isNeedCheckJamKey(int nkey, out int index)
		{
			index = -1;

			int nCount = m_listNeedCheckJamKeys.Count;

			for (int i = 0; i < nCount; i++)
			{
				int key = m_listNeedCheckJamKeys[i].m_nkey;

				if (key == nkey)
				{
					index = i;

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Re-checks growability at scheduling time, so a cell that became blocked or already has
		/// jam is not handed to TileMap.
		/// </summary>
		public static void delayGrowJam(int nkey, float ftime)
		{
			bool bCanGrow = SodaJamUtil.isCanGrowJam(nkey);

			if (!bCanGrow)
			{
				return;
			}

			TileMap.GetInstance().delayGrowJam(nkey, ftime);
		}

		/// <summary>
		/// Attaches a "bee_jam" sprite under the effect's child named "bee". It returns quietly
		/// when the effect or that child is missing.
		/// </summary>
		public static void addBeeJamToTile(ParticleEffectObj psFishFlyEffect)
		{
			if (psFishFlyEffect == null)
			{
				return;
			}

			Transform parentTransform = psFishFlyEffect.transform.Find("bee");

			if (parentTransform == null)
			{
				return;
			}

			string path = "animation_resource/bee_jam";

			Sprite unitSprite = Resources.Load<Sprite>(path);


			GameObject jamObj = new GameObject();
			jamObj.name = "bee_jam";
			jamObj.transform.SetParent(parentTransform);

			jamObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
			// A 330 degree turn plus a scale of (-1, -1) flips the sprite on both axes, leaving it
			// at 150 degrees overall relative to the bee.
			jamObj.transform.localRotation = Quaternion.Euler(0f, 0f, 330f);
			jamObj.transform.localScale = new UnityEngine.Vector3(-1f, -1f, 1f);

			SpriteRenderer sptRender = jamObj.AddComponent<SpriteRenderer>();

			sptRender.sprite = unitSprite;
			// Drawn in the "UI" sorting layer at order 1, so it renders by those settings rather
			// than by the scene's default layer.
			sptRender.sortingLayerName = "UI";
			sptRender.sortingOrder = 1;
		}

		#region
		/// <summary>
		/// Scans only the sub-board rectangle (end bounds exclusive) and returns at the first cell
		/// that counts as jam.
		/// </summary>
		public static bool isLevelHasJamGrid()
		{
			int startX = TileMap.GetInstance().getSubBoardStartX();
			int startY = TileMap.GetInstance().getSubBoardStartY();
			int endX = TileMap.GetInstance().getSubBoardEndX();
			int endY = TileMap.GetInstance().getSubBoardEndY();

			for (int col = startX; col < endX; col++)
			{
				for (int row = startY; row < endY; row++)
				{
					int nKey = (int)(TileMap.GetInstance().MapSize.x * row + col);
					bool bJam = SodaJamUtil.isJamGrid(nKey);

					if (bJam)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Counts cells across the full MapSize, not just the sub-board, that have neither a meta
		/// tile nor a jam tile. Cover layers are not considered here.
		/// </summary>
		public static int getLevelCanJamGrids()
		{
			TileLayer jam_layer = SodaUtil.getLayerByName("jam");
			TileLayer meta_layer = SodaUtil.getLayerByName("meta");

			int totalNum = 0;

			int startX = 0;
			int startY = 0;
			int endX = (int)TileMap.GetInstance().MapSize.x;
			int endY = (int)TileMap.GetInstance().MapSize.y;

			for (int col = startX; col < endX; col++)
			{
				for (int row = startY; row < endY; row++)
				{
					int nKey = (int)(TileMap.GetInstance().MapSize.x * row + col);

					Tile meta_tile = meta_layer.Tiles[nKey];
					Tile jam_tile = jam_layer.Tiles[nKey];

					if (meta_tile == null && jam_tile == null)
					{
						totalNum++;
					}
				}
			}

			return totalNum;
		}
		#endregion

		/// <summary>
		/// If any chain tile stands on a jam grid, every fish prop in the chain gets m_bJamBeeFlag.
		/// Non-fish tiles are left unchanged.
		/// </summary>
		public static void checkJamFish(ref List<Tile> chain)
		{
			bool bJam = false;

			for (int i = 0; i < chain.Count; i++)
			{
				Tile tile = chain[i];

				bool bJamTile = isJamGridByTile(tile);

				if (bJamTile)
				{
					bJam = true;
					break;
				}
			}

			if (!bJam)
			{
				return;
			}

			for (int i = 0; i < chain.Count; i++)
			{
				Tile tile = chain[i];

				if (tile.m_enumPropType == enumPROPTYPE.PropType_FISH)
				{
					tile.m_bJamBeeFlag = true;
				}
			}
		}

		/// <summary>
		/// Shared queue of keys waiting to grow jam. It is filled by checkGrowJam and the line-prop
		/// walks, and growJamFun always empties it at the end, so entries never carry over between
		/// calls.
		/// </summary>
		public static List<JAMINFO> m_listNeedCheckJamKeys = new List<JAMINFO>();

		#region
		public static void growJamFun()
		{
			growJamFun(false);
		}

		/// <summary>
		/// Walks the queue in order and schedules growth for entries that are not yet jam and still
		/// carry m_bWaitGrowJamFlag. Each scheduled cell's element is flagged m_bNeedGrowJam first,
		/// so it can infect others before the jam appears.
		/// </summary>
		public static void growJamFun(bool bImmediately)
		{
			TileLayer jam_layer = SodaUtil.getLayerByName("jam");

			// Without a jam layer, queued keys are dropped so they cannot leak into a later call.
			if (jam_layer == null)
			{
				SodaJamUtil.m_listNeedCheckJamKeys.Clear();

				return;
			}

			TileLayer elem_layer = SodaUtil.getLayerByName("elem");

			int nCount = SodaJamUtil.m_listNeedCheckJamKeys.Count;

			int waitGrowJamCount = 0;
			float fInterval = 0.04f;

			// Larger batches use a tighter stagger so the whole wave still finishes quickly. With
			// 30 entries, the spacing is 0.02s instead of 0.04s.
			if (nCount > 25)
			{
				fInterval = 0.02f;
			}

			for (int i = 0; i < nCount; i++)
			{
				int nkey = SodaJamUtil.m_listNeedCheckJamKeys[i].m_nkey;
				bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

				if (bJamGrid)
				{
					continue;
				}

				// Clearing the flag below means a duplicate key later in the same queue is
				// scheduled only once.
				bool bWaitGrowJamFlag = SodaJamUtil.m_listNeedCheckJamKeys[i].m_bWaitGrowJamFlag;

				if (!bWaitGrowJamFlag)
				{
					continue;
				}

				Tile elemTile = elem_layer.Tiles[nkey];

				if (elemTile != null)
				{
					elemTile.m_bNeedGrowJam = true;
				}

				m_listNeedCheckJamKeys[i].m_bWaitGrowJamFlag = false;

				// Only scheduled cells advance the counter. The third scheduled cell at a 0.04
				// interval starts at 0.15 + 2 * 0.04 = 0.23s.
				float ftime = 0.15f + waitGrowJamCount * fInterval;

				if (bImmediately)
				{
					ftime = 0f;
				}

				SodaJamUtil.delayGrowJam(nkey, ftime);

				waitGrowJamCount++;
			}

			SodaJamUtil.m_listNeedCheckJamKeys.Clear();
		}


		/// <summary>
		/// Handles a horizontal line prop at nPropKey. It finds the nearest jam source on the
		/// prop's row in each direction within the sub-board, then spreads jam outward from each
		/// source along the row.
		/// </summary>
		public static void checkJamGridProp4H(int nPropKey)
		{
			// Recovers row and column from the key. With MapSize.x = 9, key 21 gives row 2 and col
			// 3.
			int nRow = (int)(nPropKey / TileMap.GetInstance().MapSize.x);
			int nCol = (int)(nPropKey % TileMap.GetInstance().MapSize.x);

			List<int> listHKeys = new List<int>();

			int startCol = TileMap.GetInstance().getSubBoardStartX();
			int endCol = TileMap.GetInstance().getSubBoardEndX();

			// The leftward search starts at the prop's own column and accepts pending jam. A
			// pretzel stops the search before that cell is examined.
			for (int col = nCol; col >= startCol; col--)
			{
				int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + col);

				bool bIsPretzel = SodaPretzelUtil.isPretzelKey(nkey);

				if (bIsPretzel)
				{
					break;
				}

				bool bCanInfectJamGrid = SodaJamUtil.isCanInfectJamGrid(nkey);

				if (bCanInfectJamGrid)
				{
					listHKeys.Add(nkey);

					break;
				}
			}

			// The rightward search starts one column past the prop and accepts only cells that
			// already count as jam.
			for (int col = nCol + 1; col < endCol; col++)
			{
				int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + col);

				bool bIsPretzel = SodaPretzelUtil.isPretzelKey(nkey);

				if (bIsPretzel)
				{
					break;
				}

				bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

				if (bJamGrid)
				{
					listHKeys.Add(nkey);

					break;
				}
			}


			int nCount = listHKeys.Count;

			// No source on the row means nothing to spread. The shared queue is emptied so stale
			// entries are not grown by a later call.
			if (nCount == 0)
			{
				SodaJamUtil.m_listNeedCheckJamKeys.Clear();

				return;
			}

			for (int i = 0; i < nCount; i++)
			{
				int curKey = listHKeys[i];
				int nCol_ = (int)(curKey % TileMap.GetInstance().MapSize.x);

				// When the source is the prop cell itself, nCol_ equals nCol, so both this branch
				// and the one below run and jam spreads both ways from the prop.
				if (nCol_ <= nCol)
				{
					for (int col = nCol_; col >= startCol; col--)
					{
						int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + col);

						bool bIsPretzel_ = SodaPretzelUtil.isPretzelKey(nkey);

						bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

						// During the walk, existing jam cells are passed over. A cell that cannot
						// grow jam is passed over if it is a meta grid and otherwise ends the
						// walk. Growable cells are queued.
						if (bJamGrid)
						{
							continue;
						}

						bool bCanInfectJamGrid = SodaJamUtil.isCanGrowJam(nkey);

						if (!bCanInfectJamGrid)
						{

							bool bIsMetaTile = SodaUtil.isMetaGrid(nRow, col);

							if (bIsMetaTile)
							{
								continue;
							}
							else
							{
								break;
							}
						}

						JAMINFO keyInfo = new JAMINFO(nkey);
						keyInfo.m_bWaitGrowJamFlag = true;
						SodaJamUtil.m_listNeedCheckJamKeys.Add(keyInfo);


						if (bIsPretzel_)
						{
							break;
						}
					}

					// Each direction's walk is drained straight away, so the right-hand walk
					// starts with an empty queue.
					SodaJamUtil.growJamFun();
				}

				if (nCol_ >= nCol)
				{
					for (int col = nCol_; col < endCol; col++)
					{
						int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + col);

						bool bIsPretzel_ = SodaPretzelUtil.isPretzelKey(nkey);

						bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

						if (bJamGrid)
						{
							continue;
						}

						bool bCanInfectJamGrid = SodaJamUtil.isCanGrowJam(nkey);

						if (!bCanInfectJamGrid)
						{
							bool bIsMetaTile = SodaUtil.isMetaGrid(nRow, col);

							if (bIsMetaTile)
							{
								continue;
							}
							else
							{
								break;
							}
						}

						JAMINFO keyInfo = new JAMINFO(nkey);
						keyInfo.m_bWaitGrowJamFlag = true;
						SodaJamUtil.m_listNeedCheckJamKeys.Add(keyInfo);


						if (bIsPretzel_)
						{
							break;
						}
					}

					SodaJamUtil.growJamFun();
				}
			}
		}

		/// <summary>
		/// Mirrors checkJamGridProp4H on the prop's column. The upward search toward the start row
		/// includes the prop cell and accepts pending jam, while the downward search starts one row
		/// below and accepts only existing jam.
		/// </summary>
		public static void checkJamGridProp4V(int nPropKey)
		{
			int nRow = (int)(nPropKey / TileMap.GetInstance().MapSize.x);
			int nCol = (int)(nPropKey % TileMap.GetInstance().MapSize.x);

			List<int> listVKeys = new List<int>();

			int startRow = TileMap.GetInstance().getSubBoardStartY();
			int endRow = TileMap.GetInstance().getSubBoardEndY();

			for (int row = nRow; row >= startRow; row--)
			{
				int nkey = (int)(TileMap.GetInstance().MapSize.x * row + nCol);

				bool bIsPretzel = SodaPretzelUtil.isPretzelKey(nkey);

				if (bIsPretzel)
				{
					break;
				}

				bool bCanInfectJamGrid = SodaJamUtil.isCanInfectJamGrid(nkey);

				if (bCanInfectJamGrid)
				{
					listVKeys.Add(nkey);

					break;
				}
			}

			for (int row = nRow + 1; row < endRow; row++)
			{
				int nkey = (int)(TileMap.GetInstance().MapSize.x * row + nCol);

				bool bIsPretzel = SodaPretzelUtil.isPretzelKey(nkey);

				if (bIsPretzel)
				{
					break;
				}

				bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

				if (bJamGrid)
				{
					listVKeys.Add(nkey);

					break;
				}
			}


			int nCount = listVKeys.Count;

			if (nCount == 0)
			{
				SodaJamUtil.m_listNeedCheckJamKeys.Clear();

				return;
			}

			for (int i = 0; i < nCount; i++)
			{
				int curKey = listVKeys[i];
				int nRow_ = (int)(curKey / TileMap.GetInstance().MapSize.x);

				// If the source is the prop cell itself, both vertical walks run from it.
				if (nRow_ <= nRow)
				{
					for (int row = nRow_; row >= startRow; row--)
					{
						int nkey = (int)(TileMap.GetInstance().MapSize.x * row + nCol);

						bool bIsPretzel_ = SodaPretzelUtil.isPretzelKey(nkey);

						bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

						if (bJamGrid)
						{
							continue;
						}

						bool bCanInfectJamGrid = SodaJamUtil.isCanGrowJam(nkey);

						if (!bCanInfectJamGrid)
						{
							bool bIsMetaTile = SodaUtil.isMetaGrid(row, nCol);

							if (bIsMetaTile)
							{
								continue;
							}
							else
							{
								break;
							}
						}

						JAMINFO keyInfo = new JAMINFO(nkey);
						keyInfo.m_bWaitGrowJamFlag = true;
						SodaJamUtil.m_listNeedCheckJamKeys.Add(keyInfo);


						if (bIsPretzel_)
						{
							break;
						}
					}

					SodaJamUtil.growJamFun();
				}

				if (nRow_ >= nRow)
				{
					for (int row = nRow_; row < endRow; row++)
					{
						int nkey = (int)(TileMap.GetInstance().MapSize.x * row + nCol);

						bool bIsPretzel_ = SodaPretzelUtil.isPretzelKey(nkey);

						bool bJamGrid = SodaJamUtil.isJamGrid(nkey);

						if (bJamGrid)
						{
							continue;
						}

						bool bCanInfectJamGrid = SodaJamUtil.isCanGrowJam(nkey);

						if (!bCanInfectJamGrid)
						{
							bool bIsMetaTile = SodaUtil.isMetaGrid(row, nCol);

							if (bIsMetaTile)
							{
								continue;
							}
							else
							{
								break;
							}
						}

						JAMINFO keyInfo = new JAMINFO(nkey);
						keyInfo.m_bWaitGrowJamFlag = true;
						SodaJamUtil.m_listNeedCheckJamKeys.Add(keyInfo);


						if (bIsPretzel_)
						{
							break;
						}
					}

					SodaJamUtil.growJamFun();
				}
			}
		}

		/// <summary>
		/// Handles a square bomb centred on nPropKey. It does nothing unless the centre already is
		/// jam or has jam pending, and otherwise schedules jam on growable cells ring by ring out
		/// from the centre.
		/// </summary>
		public static void checkJamGridPropT(int nPropKey, int nBombRange)
		{
			int nRow = (int)(nPropKey / TileMap.GetInstance().MapSize.x);
			int nCol = (int)(nPropKey % TileMap.GetInstance().MapSize.x);

			bool bCanInfectJamGrid = SodaJamUtil.isCanInfectJamGrid(nPropKey);

			if (!bCanInfectJamGrid)
			{
				return;
			}

			TileLayer elem_layer = SodaUtil.getLayerByName("elem");


			int startCol = TileMap.GetInstance().getSubBoardStartX();
			int startRow = TileMap.GetInstance().getSubBoardStartY();
			int endCol = TileMap.GetInstance().getSubBoardEndX();
			int endRow = TileMap.GetInstance().getSubBoardEndY();



			// For example, nBombRange 5 gives gridRange 2, covering rings at distance 1 and 2,
			// which is the full 5x5 square minus the centre.
			int gridRange = (nBombRange - 1) / 2;
			int gridStep = 1;


			//从同心OO ~~~
			do
			{
				for (int row = nRow - gridStep; row <= nRow + gridStep; row++)
				{
					for (int col = nCol - gridStep; col <= nCol + gridStep; col++)
					{
						// Only cells on the current ring's border are visited: a cell qualifies
						// when its row or column offset equals gridStep, so inner cells are not
						// handled twice.
						bool bColard = Math.Abs(col - nCol) == gridStep;
						bool bRowArd = Math.Abs(row - nRow) == gridStep;

						if (!bColard && !bRowArd)
						{
							continue;
						}

						// Ring cells outside the sub-board are skipped, so bombs near an edge
						// affect fewer cells.
						if (col < startCol)
						{
							continue;
						}

						if (col > endCol - 1)
						{
							continue;
						}

						if (row < startRow)
						{
							continue;
						}

						if (row > endRow - 1)
						{
							continue;
						}

						int nkey = (int)(TileMap.GetInstance().MapSize.x * row + col);

						bool bCanInfectJamGrid_ = SodaJamUtil.isCanGrowJam(nkey);

						if (!bCanInfectJamGrid_)
						{
							continue;
						}

						Tile elemTile = elem_layer.Tiles[nkey];

						if (elemTile != null)
						{
							elemTile.m_bNeedGrowJam = true;
						}

						// Delay grows with ring distance: ring 1 starts at 0.08s and ring 2 at
						// 0.16s, so jam visibly spreads outward.
						float ftime = gridStep * 0.08f;
						SodaJamUtil.delayGrowJam(nkey, ftime);

					}
				}
				// As a do-while, ring 1 is always processed even when nBombRange is 1 or 3, where
				// gridRange is 0 or 1.
				gridStep++;

			} while (gridStep <= gridRange);

		}

		/// <summary>
		/// Runs the vertical line spread and then the horizontal one through the same cell.
		/// </summary>
		public static void checkJamGridProp4Vand4H(int nPropKey)
		{
			checkJamGridProp4V(nPropKey);
			checkJamGridProp4H(nPropKey);
		}

		/// <summary>
		/// Produces a three-wide cross. It runs both lines through the prop, then vertical lines
		/// through the columns left and right of it, then horizontal lines through the rows above
		/// and below it.
		/// </summary>
		public static void checkJamGridProp4HVandT(int nPropKey)
		{
			checkJamGridProp4V(nPropKey);
			checkJamGridProp4H(nPropKey);

			bool bJamGrid = SodaJamUtil.isJamGrid(nPropKey);

			////////////////////------V---

			int nCurRow = (int)(nPropKey / TileMap.GetInstance().MapSize.x);
			int nCurCol = (int)(nPropKey % TileMap.GetInstance().MapSize.x);


			int startCol = TileMap.GetInstance().getSubBoardStartX();
			int startRow = TileMap.GetInstance().getSubBoardStartY();
			int endCol = TileMap.GetInstance().getSubBoardEndX();
			int endRow = TileMap.GetInstance().getSubBoardEndY();


			for (int i = -1; i <= 1; i++)
			{
				int nCol = nCurCol + i;

				// Skipping i == 0 avoids repeating the vertical pass already done through the
				// prop, and out-of-board neighbour columns are dropped.
				if (nCol < startCol || nCol > endCol - 1 || i == 0)
				{
					continue;
				}

				int nkey = (int)(TileMap.GetInstance().MapSize.x * nCurRow + nCol);

				checkJamGridProp4V(nkey);
			}

			////////////////////------H---

			for (int k = -1; k <= 1; k++)
			{
				// The same pattern on rows: only the rows directly above and below within the
				// sub-board get an extra horizontal pass.
				int nRow = nCurRow + k;

				if (nRow < startRow || nRow > endRow - 1 || k == 0)
				{
					continue;
				}

				int nkey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCurCol);

				checkJamGridProp4H(nkey);
			}
		}
		#endregion
	}
}
