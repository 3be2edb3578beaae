/*
 * Static helpers for a grid match-three board held in one shared TileMap. They convert between
 * world positions and row/column cells, look up named tile layers and clone tiles out of tile
 * sets. They also walk the direction paths pieces fall along, spawn new pieces, fire special
 * pieces and pick targets for the flying piece. Most methods read m_tileMapInstance, so
 * InitTileMapInstance must run before them, and a cell is addressed by key = MapSize.x * row + col
 * into every layer's flat Tiles array. Removal is mostly requested by setting flags such as
 * m_bIsNeedRemove, immediate removals go through TileMap methods, and LeanTween completion
 * callbacks chain animation steps back into this class and TileMap.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;


namespace SODA
{
    /// <summary>
    /// Holds only static members, so every caller shares one board reference and the scratch
    /// collections declared here.
    /// </summary>
    public class SodaUtil
    {
		/// <summary>
		/// The board every helper works on; it stays null until InitTileMapInstance assigns it, and
		/// nearly every method dereferences it without a check.
		/// </summary>
		public static TileMap m_tileMapInstance;
        public static int m_sCurUsedGOindex = 0;
		
		/// <summary>
		/// Seconds the color-bomb sequence lasts. Its lightning and energy effects live 0.2 s
		/// longer, and the bomb tile is scaled over this time plus 0.1 s before TileMap.removeProp5
		/// runs.
		/// </summary>
		public static float m_fProp5Time = 1.2f;
        /// <summary>
        /// Extra offsets added to half the map size outside editor mode. With a 9 by 9 map they
        /// give an X offset of 4.5 and a Y offset of 5.0, which places the grid half a tile lower
        /// than an evenly centered layout.
        /// </summary>
        private static float m_fFixedOffsetX = 0;
        private static float m_fFixedOffsetY = 0.5f;

        /// <summary>
        /// Cleared at the start of each dropOldElement_newFunc pass.
        /// </summary>
        public static Dictionary<int, int> m_mapBugPos = new Dictionary<int, int>();

		// 初始化游戏场景
		public static void InitTileMapInstance( TileMap tileMap )
		{
			// Stores the reference as is; passing null makes every later helper fail on first use.
			m_tileMapInstance = tileMap;
		}
		
		/// <summary>
		/// Lifts the point to z = 0 and reuses the Vector3 check, which ignores z anyway.
		/// </summary>
		public static bool IsInTileMap( Vector2 pos )
		{
			Vector3 v;
			v = new Vector3( pos.x, pos.y, 0 );
			return IsInTileMap( v );
		}

        /// <summary>
        /// Tests a world point against the board rectangle. Both edges count as inside, so a point
        /// exactly on the outer border still passes.
        /// </summary>
        public static bool IsInTileMap(Vector3 pos)
        {
            float nOffsetX = 0;
            float nOffsetY = 0;
            float nMinX = 0;
            float nMaxX = 0;
            float nMinY = 0;
            float nMaxY = 0;

            // Big-board levels outside the editor use a fixed 9 by 9 tile window around the world
            // origin, ignoring the map transform and MapSize. With TileSize 1 the window runs from
            // -4.5 to 4.5 in X and from -5.0 to 4.0 in Y.
            if (!Config.EDITOR_FLAG && m_tileMapInstance.m_bBigBoardFlag)
            {
                nOffsetX = 4.5f + m_fFixedOffsetX;
                nOffsetY = 4.5f + m_fFixedOffsetY;
                float curX = 0;
                float curY = 0;
                nMinX = curX - nOffsetX;
                nMaxX = nMinX + 9 * m_tileMapInstance.TileSize.x;
                nMinY = curY - nOffsetY;
                nMaxY = nMinY + 9 * m_tileMapInstance.TileSize.y;
                return (pos.x >= nMinX && pos.x <= nMaxX) &&
                       (pos.y >= nMinY && pos.y <= nMaxY);
            }

            // Outside the editor the rectangle is centered on the map transform using half the map
            // size; in the editor both offsets stay 0, so the rectangle starts at the transform
            // position.
            if (!Config.EDITOR_FLAG)
            {
                nOffsetX = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                nOffsetY = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            // Example: transform at the origin, MapSize 9 by 9 and TileSize 1 give X from -4.5 to
            // 4.5 and Y from -5.0 to 4.0, the same window as the big-board branch.
            nMinX =( m_tileMapInstance.transform.position .x) - nOffsetX;
            nMaxX = nMinX + m_tileMapInstance.MapSize.x * m_tileMapInstance.TileSize.x;
            nMinY =( m_tileMapInstance.transform.position .y) - nOffsetY;
            nMaxY = nMinY + m_tileMapInstance.MapSize.y * m_tileMapInstance.TileSize.y;
            return (pos.x >= nMinX && pos.x <= nMaxX) &&
                    (pos.y >= nMinY && pos.y <= nMaxY);

        }

        /// <summary>
        /// Inverse of GetGridIndexPosInWorldSpace: returns x = column and y = row of the cell under
        /// a world point, using the same offsets so the two conversions agree.
        /// </summary>
        public static Vector2 TransformPositionToGridIndex(Vector2 position)
        {
            float nOffsetX = 0;
            float nOffsetY = 0;

            if (!Config.EDITOR_FLAG)
            {
                nOffsetX = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                nOffsetY = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }

            // The int cast truncates toward zero, so a point up to one tile outside the low edges
            // still lands on index 0. Example with a 9 by 9 map, TileSize 1 and the transform at
            // the origin: the world point (0, 0) gives column (0 + 4.5) / 1 = 4 and row (0 + 5.0)
            // / 1 = 5.
            Vector2 gridIndex = new Vector2((int)((position.x - (m_tileMapInstance.transform.position.x) + nOffsetX) / m_tileMapInstance.TileSize.x),
                (int)((position.y - (m_tileMapInstance.transform.position.y) + nOffsetY) / m_tileMapInstance.TileSize.y));
            // Clamping means any point, even one far off the board, yields a valid cell; use
            // IsInTileMap when a point must really be on the board.
            return ClampGridIndex( gridIndex );
        }

        public static Vector2 TransformPositionToGridIndex(Vector3 position)
        {
            Vector2 pos2d = new Vector2(position.x, position.y);
            return TransformPositionToGridIndex(pos2d);
        }

        /// <summary>
        /// Clamps each axis to 0 .. size - 1 and truncates. For a 9-wide map, column 12 becomes 8
        /// and column -3 becomes 0.
        /// </summary>
        public static Vector2 ClampGridIndex(Vector2 gridIndex)
        {
            return new Vector2((int)Mathf.Clamp(gridIndex.x, 0, m_tileMapInstance.MapSize.x - 1),
                (int)Mathf.Clamp(gridIndex.y, 0, m_tileMapInstance.MapSize.y - 1));
        }

        /// <summary>
        /// Returns the world center of a cell. Example with a 9 by 9 map, TileSize 1 and the
        /// transform at the origin: column 4, row 5 gives x = 4 + 0.5 - 4.5 = 0 and y = 5 + 0.5 -
        /// 5.0 = 0.5. The indices are not clamped, so callers can compute spawn points above or
        /// below the board.
        /// </summary>
        public static Vector2 GetGridIndexPosInWorldSpace(Vector2 gridIndex)
        {
            Vector2 pos = new Vector2(gridIndex.x * m_tileMapInstance.TileSize.x,
                gridIndex.y * m_tileMapInstance.TileSize.y);
            // Moves from the cell's lower-left corner to its center.
            pos += new Vector2(0.5f * m_tileMapInstance.TileSize.x, 0.5f * m_tileMapInstance.TileSize.y);

            float nOffsetX = 0;
            float nOffsetY = 0;

            if(!Config.EDITOR_FLAG)
            {
                nOffsetX = m_tileMapInstance.MapSize.x / 2 + m_fFixedOffsetX;
                nOffsetY = m_tileMapInstance.MapSize.y / 2 + m_fFixedOffsetY;
            }
            pos += new Vector2((m_tileMapInstance.transform.position.x) - nOffsetX, (m_tileMapInstance.transform.position.y) - nOffsetY);
            return pos;
        }

        /// <summary>
        /// True only when the meta layer holds a tile tagged "meta2" at the cell, and false when
        /// the level has no meta layer. The key indexes the array directly, so row and column must
        /// lie inside the map.
        /// </summary>
        public static bool isMeta2Grid( int row, int col )
        {
            TileLayer tileLayer = getLayerByName( "meta" );
            if (tileLayer == null)
            {
                return false;
            }

            int nKey = (int)( m_tileMapInstance.MapSize.x * row + col );
            Tile t = tileLayer.Tiles[nKey];
            if (t != null && t.m_strTag == "meta2")
            {
                return true;
            }
            return false;

        }
		
		/// <summary>
		/// True when a net, netTerrain or trans tile covers the key. All three layers are
		/// dereferenced, so the level must contain each of them.
		/// </summary>
		public static bool isNetTileKey( int nKey )
		{
			TileLayer tileLayerNet = getLayerByName( "net" );
            TileLayer tileLayerNetterrain = getLayerByName("netTerrain");
            TileLayer tileLayerTrans = getLayerByName("trans");
			Tile tileNet = tileLayerNet.Tiles[nKey];
            Tile tileNetterrain = tileLayerNetterrain.Tiles[nKey];
            Tile tileTrans = tileLayerTrans.Tiles[nKey];
            if (tileNet != null || tileNetterrain != null || tileTrans != null )
            {
                return true;
            }
			return false;
		}
        
        /// <summary>
        /// Returns null for an unknown name. Outside the editor the lookup goes through the map's
        /// m_dictTileLayers dictionary; in the editor it scans TileLayers, matches GameObject names
        /// and returns the first match.
        /// </summary>
        public static TileLayer getLayerByName( string strLayerName)
        {
            if ( !Config.EDITOR_FLAG )
            {
				bool bContain = m_tileMapInstance.m_dictTileLayers.ContainsKey( strLayerName );
				if ( bContain == true )
				{
					return m_tileMapInstance.m_dictTileLayers[strLayerName];
				}
                return null;
            }
            int nCount = m_tileMapInstance.TileLayers.Count;
            for (int i = 0; i < nCount; i++)
            {
                if (strLayerName == m_tileMapInstance.TileLayers[i].gameObject.name)
                {
                    return m_tileMapInstance.TileLayers[i];
                }
            }
            return null;
        }
		
		/// <summary>
		/// True when any tile, whatever its tag, sits in the meta layer at the cell; false when the
		/// level has no meta layer.
		/// </summary>
		public static bool isMetaGrid( int nRow, int nCol )
		{
			TileLayer tileLayer = getLayerByName( "meta" );
            if (tileLayer == null)
            {
                return false;
            }
            int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			if ( nKey < 0 ||  nKey  > tileLayer.Tiles.Length )
			{ 
				return false;
			}
            Tile t = tileLayer.Tiles[ nKey ];
			if ( t == null )
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// A cell needs filling only when it is not a meta cell and holds no elem, elemBear, coc or
        /// cookie tile. A level without an elem layer reports false for every cell, and the
        /// elemBear, coc and cookie layers must exist once the elem check passes.
        /// </summary>
        public static bool isNeedFillGrid( int nRow, int nCol )
        {
            bool bMetaFlag = isMetaGrid(nRow, nCol);
            if ( bMetaFlag )
            {
                return false;
            }

            TileLayer tileLayer = getLayerByName("elem");
            if (tileLayer == null)
            {
                return false;
            }
            int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            if (nKey < 0 || nKey > tileLayer.Tiles.Length)
            {
                return false;
            }
            Tile elemTile = tileLayer.Tiles[nKey];
            if (elemTile != null)
            {
                return false;
            }

            TileLayer layerNutBear = getLayerByName("elemBear");
            TileLayer layerCoc = getLayerByName("coc");
            TileLayer layerCookie = getLayerByName("cookie");
            Tile bearTile = layerNutBear.Tiles[nKey];
            Tile cocTile = layerCoc.Tiles[nKey];
            Tile cookieTile = layerCookie.Tiles[nKey];
            if (bearTile != null || cocTile != null || cookieTile != null )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clones a random special piece, picking a color from elem1 to elem5 and one of five
        /// kinds. Unity's integer Random.Range excludes its upper bound, so both draws return 1 to
        /// 5. Example: color 3 with kind 2 gives the tag "elem3_4V" and PropType_4V, while kind 5
        /// ignores the color and uses "elem_5".
        /// </summary>
        public static Tile getRandomPropTile( out string strElemType )
        {
            strElemType = string.Empty;
            int nRandomElemIndex = Random.Range(1,6);
            string strElemTag = string.Format("elem{0}", nRandomElemIndex);

            int nRandomIndex = Random.Range( 1, 6);
            enumPROPTYPE enumPropType = enumPROPTYPE.PropType_NULL;
            switch( nRandomIndex )
            {
                case  1:
                    {
                        //fish
                        strElemType = strElemTag + "_fish";
                        enumPropType = enumPROPTYPE.PropType_FISH;

                        break;
                    }
                case  2:
                    {
                        // 4V_prop
                        strElemType = strElemTag + "_4V";
                        enumPropType = enumPROPTYPE.PropType_4V;
						break;
                    }
                case  3:
                    {//4H_prop
                        strElemType = strElemTag + "_4H";
                        enumPropType = enumPROPTYPE.PropType_4H;
                        break;
                    }
                case  4:
                    {//弹药道具 T
                        strElemType = strElemTag + "_T";
                        enumPropType = enumPROPTYPE.PropType_T;
                        break;
                    }
                case  5:
                    {// 彩球道具
                        strElemType = "elem_5";
                        enumPropType = enumPROPTYPE.PropType_5;
                        break;
                    }
                // Not reachable with the 1 to 5 draw; it would leave the tag empty and the type
                // PropType_NULL.
                default:
                    break;
            }
            CookieLog.Log("getRandomPropTile:  -- " + strElemType);

            // The composed tag must exist in a tile set, because the returned tile is written to
            // directly.
            Tile propTile = getTileByTag(strElemType);
            propTile.m_enumPropType = enumPropType;
            return propTile;
        }

        /// <summary>
        /// Tries to produce a nut tile for a spawn column. Returns false with a null tile when the
        /// column already holds a nut or the level's limits allow no more nuts.
        /// </summary>
        public static bool getRandomNutTile( out Tile randomTile, int nCol )
        {
            //查询当前列有没有Nut
            bool bNutFlag = false;

            TileLayer layerElem = getLayerByName("elem");
            // Scans every row of the column in the elem layer; any tag containing "nut" prevents a
            // second nut in the same column.
            for (int i = 0; i < m_tileMapInstance.MapSize.y; i++)
            {
                int nKey = (int)(m_tileMapInstance.MapSize.x * i + nCol);
                Tile randomElemTile = layerElem.Tiles[nKey];
                if (randomElemTile == null)
                {
                    continue;
                }
                if (randomElemTile.m_strTag.Contains("nut"))
                {
                    bNutFlag = true;
                    break;
                }
            }
            if (bNutFlag)
            {
                randomTile = null;
                return false;
            }

            // Random.Range(0, 100) returns 0 to 99, so values 51 to 99 pick "nut1" (49 in 100) and
            // values 0 to 50 pick "nut2" (51 in 100).
            int nRandom = Random.Range(0, 100);
            string strElemType = string.Empty;
            int nCurLevelNutNum = 0;
            int nRefreshNutCount = 0;
            if (nRandom > 50)
            {
                strElemType = "nut1";
            }
            else
            {
                strElemType = "nut2";
            }
           
            // Both limits must pass: fewer nuts of this kind on the board than the level's refresh
            // value, and fewer than the targets still to collect. Example: with a refresh value of
            // 2, one nut on the board and 3 targets left, a nut spawns; with 2 on the board, none
            // does.
            nCurLevelNutNum = m_tileMapInstance.getCurLevelNuts(strElemType);
            nRefreshNutCount = Util.getRefreshNutValue(LevelDataMapUtil.instance.m_nLevelID, strElemType);
            if (nCurLevelNutNum < nRefreshNutCount)
            {
                int nLeftTargetNum = LevelDataMapUtil.instance.getRestTargetNum(strElemType);
                if (nCurLevelNutNum < nLeftTargetNum)
                {
                    randomTile = getTileByTag(strElemType);
                    // Counts the spawned nut at once, so later spawns in the same refill see the
                    // new total.
                    m_tileMapInstance.addCurLevelNuts(strElemType);
                    return true;
                }
            }
            randomTile = null;
            return false;
        }

        /// <summary>
        /// Builds a new elem tile from a random drop entry of the tile set manager. The tile is
        /// created at cell (0, 0) and named after it, and the refill methods then overwrite its
        /// row, column and position. Returns null when no tile sets exist, tile set 0 is empty or
        /// no drop data is chosen.
        /// </summary>
        public static Tile getRandomTile( out string strElemType )
        {
            strElemType = string.Empty;

            int nRow = 0;
            int nCol = 0;

            if ( LevelDataMapUtil.instance.m_tileSetManager.TileSets.Count == 0)
			{
				return null;
			}
			
            TileSet tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[0];
            int nCount = tileSet.TileList.Count;
			if ( nCount == 0 )
			{
				return null;
			}
			bool bNormalTileFlag = true;
			// Outside the running state, the tile set manager is asked for its non-normal drop
			// selection.
			if ( m_tileMapInstance.m_enumGameStatus != enumGameStatus.STATUS_RUNNING )
			{//特定关卡下落动物会出现落动物，但最后的结果会是无法配对，所以需要特殊处理
				bNormalTileFlag = false;
			}
			TileData tileData = LevelDataMapUtil.instance.m_tileSetManager.getRandomDropTileData( bNormalTileFlag );
			if ( tileData == null )
			{
				return null;
			}
			
			strElemType = tileData.Tag;
            TileLayer tileLayer = getLayerByName("elem");
            // Placeholder cell (0, 0); it only sets the initial world position and the name.
            Vector2 worldPos = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            GameObject tile = getNewTile(new Vector3(worldPos.x, worldPos.y, 0), tileData, tileLayer.Alpha / 255f,
            tileLayer.SortingLayer);

            if (tileData.Tag != null)
            {
                tile.tag = tileData.Tag;
            }

            tile.layer = tileLayer.PhysicsLayer;
            tile.name = "Tile_" + nCol + "_" + nRow;
            tile.transform.parent = tileLayer.transform;
            tile.transform.Rotate(0, 0, tileData.Rotation);

            // Adds a Tile component when the new object carries none.
            Tile t2 = tile.GetComponent(typeof(Tile)) as Tile;
            if (!t2){
               t2 = tile.AddComponent(typeof(Tile)) as Tile;
            }
            t2.m_nRow = nRow;
            t2.m_nCol = nCol;
			// Set before initSameKindSubTag is called, so the tile's tag is already stored when
			// that call runs.
			t2.m_strTag = tileData.Tag;
			t2.initSameKindSubTag();
			
            SpriteRenderer sprite = t2.GetComponent<SpriteRenderer>();
            // Every refilled piece uses the shared custom sprite material.
            sprite.material = LevelDataMapUtil.instance.m_customSpriteMaterial;

            return t2;
        }

		// 根据Tile Tag,复制相应的Tile
		public static Tile getTileByTag( string strTag )
		{
			if ( LevelDataMapUtil.instance.m_tileSetManager.TileSets.Count == 0 )
			{
				return null;
            }

            TileSet tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[0];
            bool bIsConveyor = strTag.Contains("conveyor");
            if (bIsConveyor)
            {
                tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[3];
            }
            if (strTag.Contains("dir"))
            {
                tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[1];
            }
            else if (strTag.Contains("bear"))
            {
                tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[2];
            }
            else if (strTag.Contains("board"))
            {
                tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[4];
            }
            int nCount = tileSet.TileList.Count;
            if (nCount == 0)
            {
                return null;
            }
			int nIndex = -1;
            // Linear search for the first entry whose Tag equals strTag exactly.
            for (int i = 0; i < nCount; i++ )
            {
                TileData tileData = tileSet.TileList[i];
                if ( tileData.Tag == strTag )
                {
                    nIndex = i;
                    break;
                }
            }
            if ( nIndex < 0 || nIndex > nCount - 1 )
            { 
                CookieLog.Log("----error -- getTileByTag----");
                return null;
            }
            // Row and column 100 are a placeholder cell; the refill, soda and replace methods in
            // this class reassign m_nRow, m_nCol and the position afterwards.
            int nRow = 100;
            int nCol = 100;
            
            
            TileData tileData2 = tileSet.TileList[nIndex];
            string strLayerName = "elem";
            // Example: "ice1" goes to the ice layer, "blackcoc" to coc and "netTerrain" to
            // netTerrain; a tag matching none of these substrings goes to elem.
            if (strTag.Contains("ice"))
            {
                strLayerName = "ice";
            }
            if (strTag.Contains("coc"))
            {
                strLayerName = "coc";
            }
            if (strTag.Contains("soda"))
            {
                strLayerName = "soda";
            }
            if (strTag.Contains("trans"))
            {
                strLayerName = "trans";
            }
            if ( strTag.Contains("cookie"))
            {
                strLayerName = "cookie";
            }
            if ( strTag.Contains("netTerrain"))
            {
                strLayerName = "netTerrain";
            }

            TileLayer tileLayer = getLayerByName(strLayerName);
            Vector2 worldPos = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            GameObject tile = getNewTile(new Vector3(worldPos.x, worldPos.y, 0), tileData2, tileLayer.Alpha / 255f,
            tileLayer.SortingLayer);

            if (tileData2.Tag != null)
            {
                tile.tag = tileData2.Tag;
            }

            tile.layer = tileLayer.PhysicsLayer;
            tile.name = "Tile_" + nCol + "_" + nRow;
            tile.transform.parent = tileLayer.transform;
            tile.transform.Rotate(0, 0, tileData2.Rotation);

            Tile t2 = tile.GetComponent(typeof(Tile)) as Tile;
            if (!t2)
            {
                t2 = tile.AddComponent(typeof(Tile)) as Tile;
            }
            t2.m_nRow = nRow;
            t2.m_nCol = nCol;
            t2.m_strTag = tileData2.Tag;
			t2.initSameKindSubTag();

            SpriteRenderer sprite = t2.GetComponent<SpriteRenderer>();
            sprite.material = LevelDataMapUtil.instance.m_customSpriteMaterial;

            // Some tags get special rendering: "nutOut" draws on the UI sorting layer, "meta2"
            // uses the mask material, "jam" starts inactive, and any tag containing "Prob" uses
            // the probability material. The "Prob" check comes last, so it overrides the material
            // set above.
            if (t2.m_strTag == "nutOut")
            {
                sprite.material = LevelDataMapUtil.instance.m_customSpriteMaterial;
                sprite.sortingLayerName = "UI";
            }
            if (t2.m_strTag == "meta2")
            {
                sprite.material = LevelDataMapUtil.instance.m_customSpriteMaskMaterial;
            }
            if (t2.m_strTag == "jam")
            {
                tile.SetActive(false);
            }
            if (t2.m_strTag.Contains("Prob"))
            {
                sprite.material = LevelDataMapUtil.instance.m_ProbTileMaterial;
            }

            return t2;
        }

        // 随机在该位置填充一个Elem
        public static void randomElemFillGrid( int nRow, int nCol)
        {
            if (LevelDataMapUtil.instance.m_tileSetManager.TileSets.Count == 0)
            {
                return;
            }

            TileSet tileSet = LevelDataMapUtil.instance.m_tileSetManager.TileSets[0];
            int nCount = tileSet.TileList.Count;
            if (nCount == 0)
            {
                return;
            }

            int nRandom = Random.Range(0, 6);
            TileData tileData = tileSet.TileList[nRandom];
            TileLayer tileLayer = getLayerByName("elem");
            // The same key indexes every layer, including the elem slot written at the end.
            int nGridIndex = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);

            Vector2 worldPos = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            GameObject tile = getNewTile(new Vector3(worldPos.x, worldPos.y, 0), tileData, tileLayer.Alpha / 255f,
                 tileLayer.SortingLayer);

            if (tileData.Tag != null)
            {
                tile.tag = tileData.Tag;
            }

            tile.layer = tileLayer.PhysicsLayer;
            tile.name = "Tile_" + nCol + "_" + nRow;
            tile.transform.parent = tileLayer.transform;
            tile.transform.Rotate(0, 0, tileData.Rotation);

            Tile t2 = tile.GetComponent(typeof(Tile)) as Tile;
            if (!t2){
               t2 = tile.AddComponent(typeof(Tile)) as Tile;
            }
            SpriteRenderer sprite = t2.GetComponent<SpriteRenderer>();
            sprite.material = LevelDataMapUtil.instance.m_customSpriteMaterial;
            t2.m_nRow = nRow;
            t2.m_nCol = nCol;
			t2.m_strTag = tileData.Tag;
			t2.initSameKindSubTag();

            tileLayer.Tiles[nGridIndex] = t2;
        }

        // 把一个布尔值设为true
        public static void setStableFlag( object obj )
        {
            // LeanTween completion callback whose parameter is the tweened GameObject. Objects
            // without a Tile component are left alone.
            GameObject triggerObject = obj as GameObject;
            Tile t = triggerObject.GetComponent(typeof(Tile)) as Tile;
            if ( t != null )
            {
                t.m_bStableFlag = true;
            }
        }
        #region 下落填补 和 查看可下落网格 相关函数        
        /**
       * 判断该位置网格是否为空白网格
       */
		public static bool isBlankGrid(int row, int col)
		{
			
            int nGridIndex = (int)(m_tileMapInstance.MapSize.x * row + col);

            TileLayer tileLayerMeta = getLayerByName("meta");
            TileLayer tileLayerCoc = getLayerByName("coc");
            TileLayer tileLayerCookie = getLayerByName("cookie");
            TileLayer tileLayerNet = getLayerByName("net");
            TileLayer tileLayerNetterrain = getLayerByName("netTerrain");
            TileLayer tileLayerTrans = getLayerByName("trans");
            TileLayer tileLayerElemBear = getLayerByName("elemBear");
            if (tileLayerMeta != null)
            {
                Tile metaTile = tileLayerMeta.Tiles[nGridIndex];
                if (metaTile != null)
                {
                    if (metaTile.m_strTag == "meta")
                    {
                        return true;
                    }

                    if (metaTile.m_strTag == "meta2")
                    {
                        // The masked neighbor is the upstream cell along the drop direction: TB
                        // looks one row up, BT one row down, LR one column left and RL one column
                        // right. Rows grow upward in world space, as GetGridIndexPosInWorldSpace
                        // shows. Example: a meta2 cell at row 3 falling TB checks row 4.
                        enumDropDir enumDir = getGridDropDir(row, col);
                        int nMaskRow = -1;
                        int nMaskCol = -1;

                        switch (enumDir)
                        {
                            case enumDropDir.DropDir_TB:
                                nMaskRow = row + 1;
                                nMaskCol = col;
                                break;
                            case enumDropDir.DropDir_BT:
                                nMaskRow = row - 1;
                                nMaskCol = col;
                                break;
                            case enumDropDir.DropDir_LR:
                                nMaskRow = row;
                                nMaskCol = col - 1;
                                break;
                            case enumDropDir.DropDir_RL:
                                nMaskRow = row;
                                nMaskCol = col + 1;
                                break;
                            default:
                                break;
                        }

                        // A neighbor outside the map skips the neighbor checks, and so does
                        // DropDir_NULL, which keeps both indices at -1.
                        if (nMaskRow >= 0 && nMaskRow < m_tileMapInstance.MapSize.y
                            && nMaskCol >= 0 && nMaskCol < m_tileMapInstance.MapSize.x)
                        {
                            int nMaskGridIndex = (int)(m_tileMapInstance.MapSize.x * nMaskRow + nMaskCol);
                            if (tileLayerCoc.Tiles[nMaskGridIndex] != null)
                            {
                                return true;
                            }
                            if (tileLayerCookie.Tiles[nMaskGridIndex] != null)
                            {
                                return true;
                            }
                            if (tileLayerNet.Tiles[nMaskGridIndex] != null)
                            {
                                return true;
                            }
                            if ( tileLayerNetterrain.Tiles[nMaskGridIndex] != null )
                            {
                                return true;
                            }
                            if (tileLayerTrans.Tiles[nMaskGridIndex] != null)
                            {
                                return true;
                            }
                            if (tileLayerElemBear.Tiles[nMaskGridIndex] != null)
                            {
                                return true;
                            }
                        }
                    }

                }
            }
            // These checks also run for meta2 cells whose neighbor is clear and for cells with no
            // meta tile.
            if (tileLayerCoc != null)
            {
                Tile cocTile = tileLayerCoc.Tiles[nGridIndex];
                if (cocTile != null)
                {
                    return true;
                }
            }

            if (tileLayerElemBear != null)
            {
                Tile bearTile = tileLayerElemBear.Tiles[nGridIndex];
                if (bearTile != null)
                {
                    return true;
                }
            }

			if ( tileLayerCookie != null )
			{
			    Tile cookieTile = tileLayerCookie.Tiles[ nGridIndex ];
			    if (cookieTile != null)
			    {
			        return true;
			    }
			}


            return false;
        }
		
		// 判断网格是是否可以掉落时合成五消道具
		public static bool isCanDropGrid( int row, int col )
		{
			bool bBlankFlag = isBlankGrid(row, col);
			if ( bBlankFlag )
			{
			    return false;
			}
			
			TileLayer layerElem = getLayerByName("elem");
			if (layerElem == null)
			{
				return false;
			}
			int nKey = (int)(m_tileMapInstance.MapSize.x * row + col);
			Tile elemTile = layerElem.Tiles[ nKey ];
			
			// When an elem is present its canDrop result is final; the cover checks below run only
			// for empty cells.
			if ( elemTile != null )
			{
				return elemTile.canDrop();
			}
			
            // 有coc的地格不可落下
            TileLayer cocLayer = getLayerByName("coc");
            if (cocLayer != null)
            {
                Tile cocTile = cocLayer.Tiles[nKey];
                if (cocTile != null)
                {
                    return false;
                }
            }
			
            // 有cookie的地格不可落下
        	TileLayer cookieLayer = getLayerByName("cookie");
			if ( cookieLayer != null )
			{
				Tile cookieTile = cookieLayer.Tiles[ nKey ];
				if ( cookieTile != null )
				{
					return false;
				}
			}
			
            // 透明云朵键不可落下
        	TileLayer transLayer = getLayerByName("trans");
			if ( transLayer != null )
			{
				Tile transTile = transLayer.Tiles[ nKey ];
				if ( transTile != null )
				{
					return false;
				}
			}
			
            // 气泡键不可落下
			bool bBaloonFlag = SodaBalloonUtil.isBalloonKey( nKey );
			if ( bBaloonFlag == true )
			{
				return false;
			}
			
			return true;
		}

		// 判断一个网络值不为Key的网格是否为死亡路径，
		// 就是该网格所在的一条通向大牌底的路径是否存在可掉落的网格
		public static bool isNoDrop( int nRow, int nCol )
		{
			TileLayer layerElem = getLayerByName("elem");			
			string strDirTag = getDirTagByGrid( nRow, nCol);
			int nIndex = getDirIndex( nRow, nCol);
			List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strDirTag];
			int nGridIndex = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			bool bSodaFlag = SwapCookieUtil.isWaterKey( nGridIndex );
			if ( !bSodaFlag )
			{
				// Example: a cell at index 4 checks indices 3, 2, 1 and 0; a droppable elem at
				// index 2 returns false before index 1 is examined.
				for (int i = nIndex - 1; i >= 0; i--)
				{
					Tile dirTile = tiles[i];
					int row = dirTile.m_nRow;
					int col = dirTile.m_nCol;
					int nGridIndex2 = ( int )(m_tileMapInstance.MapSize.x * row + col);
					
					Tile elemTile = layerElem.Tiles[nGridIndex2];
					if ( elemTile != null && elemTile.canDrop() )
					{
						return false;
					}
	
	                // Index 0 is the entry where new pieces appear, so an open entry counts as a
	                // source even without an elem.
	                if (i == 0 && isCanDropGrid(row, col))
	                {
	                    return false;
	                }
	
	                // 有大牌遮挡时停止查找
	                if (!isCanDropGrid(row, col))
	                {
	                    return true;
	                }
				}
			}
			else
			{
				for (int i = nIndex + 1; i < tiles.Count; i++)
				{
					Tile dirTile = tiles[i];
					int row = dirTile.m_nRow;
					int col = dirTile.m_nCol;
					int nGridIndex2 = ( int )(m_tileMapInstance.MapSize.x * row + col);
					
					Tile elemTile = layerElem.Tiles[ nGridIndex2 ];
					if ( elemTile != null && elemTile.canDrop() )
					{
						return false;
					}
	
	                if (i == 0 && isCanDropGrid(row, col))
	                {
	                    return false;
	                }
	
	                // 有大牌遮挡时停止查找
	                if (!isCanDropGrid(row, col))
	                {
	                    return true;
	                }
				}
			}

			return false; 
		}

		
    	// 德州扑克问题，当该位置为死角方向时，应当是上一个箭头指向的网格状态
		public static bool isDeathCorner_Dir( int nRow, int nCol )
		{
			int nPreDirKey = getPreDirKey( nRow, nCol );
			if ( nPreDirKey < 0 )
			{
                return true;
			}
			int row = nPreDirKey / (int)m_tileMapInstance.MapSize.x;
			int col = nPreDirKey % (int)m_tileMapInstance.MapSize.x;
			return isDeathCorner(row, col); 
		}
		
        // 判断当前掉落路径实际是否从上个地格开始掉落（判断上个地格是否可掉落）
        private static bool isDropNewElemGrid(int nRow, int nCol)
        {
            int nDropGridIndex = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            TileLayer portalLayer = getLayerByName("portal");
            Tile portalOutTile = portalLayer.Tiles[nDropGridIndex];
            if (portalOutTile != null)
            {
                return true;
            }

            bool bSodaFlag = SwapCookieUtil.isWaterKey(nDropGridIndex);
            string strDirTag = getDirTagByGrid(nRow, nCol);
            int nIndex = getDirIndex(nRow, nCol);
            List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strDirTag];

            bool bFlag1 = bSodaFlag && ( nIndex == ( tiles.Count - 1 ) );
            bool bFlag2 = !bSodaFlag && ( nIndex == 0 );
            if (bFlag1 || bFlag2 )
            {
                if (isCanDropGrid(nRow, nCol))
                {
                    return true;
                }
            }

            return false;
        }
		
		// 判断网格是否为死角，所谓死角是指 当前位置的下个路径方向的其他两个邻居死角无法掉落才为死角的位置
		public static bool isDeathCorner( int nRow, int nCol )
		{
			if (nCol < 0 || nCol >= m_tileMapInstance.MapSize.x || nRow < 0 || nRow >= m_tileMapInstance.MapSize.y)
			{
                return true;
			}
			
			bool bMetaFlag = isMeta2Grid(nRow, nCol);
			if ( bMetaFlag )
			{
				return true;
			}
			
			
			// Portal cells and open entry cells count as alive because new pieces can arrive
			// there, so this test comes before the isCanDropGrid check.
			bool bDropNewElemGridFlag = isDropNewElemGrid( nRow, nCol );
			if ( bDropNewElemGridFlag == true )
			{ // 特殊处理， 当前位置网格是开始路径的位置，但却无法掉落，因此没法掉落新的 元素方块，只能死论了
				return false;
			}
			
			if (!isCanDropGrid(nRow, nCol))
			{
			   return true;
			}

			// Example: a TB cell at row 3, column 4 asks about (4, 4), (4, 5) and (4, 3), the
			// three cells above it.
			enumDropDir enumDir = getGridDropDir( nRow, nCol);
			switch (enumDir)
			{
			    case enumDropDir.DropDir_TB:
			        {// 从上到下
			            return isDeathCorner(nRow + 1, nCol) && isDeathCorner(nRow + 1, nCol + 1) && isDeathCorner(nRow + 1, nCol - 1);
			        }
			    case enumDropDir.DropDir_BT:
			        {// 从下到上
			            return isDeathCorner(nRow - 1, nCol) && isDeathCorner(nRow - 1, nCol + 1) && isDeathCorner(nRow - 1, nCol - 1);
			        }
			    case enumDropDir.DropDir_LR:
			        {// 从左到右
			            return isDeathCorner(nRow, nCol - 1) && isDeathCorner(nRow - 1, nCol - 1) && isDeathCorner(nRow + 1, nCol - 1);
			        }
			    case enumDropDir.DropDir_RL:
			        {// 从右到左
			            return isDeathCorner(nRow, nCol + 1) && isDeathCorner(nRow - 1, nCol + 1) && isDeathCorner(nRow + 1, nCol + 1);
			        }
			    default:
			        break;
			}
			return true;
		}
		
		
		/// <summary>
		/// Records a crossing and reports a clash, comparing b only with entries that come before
		/// it in the list. Returns false when the list already holds b, and true when an earlier
		/// crossing ends on the same grid from a different start. Otherwise appends b and returns
		/// false. The list is cleared at the start of each drop pass.
		/// </summary>
		public static bool checkAcrossOccupied( Across b )
		{
			for ( int i = 0; i < m_tileMapInstance.m_acrossVector.Count; i++ )
			{
				Across across = m_tileMapInstance.m_acrossVector[i];
				if ( across == b )
				{
					return false;
				}
				
				if ( across.endGrid == b.endGrid && across.startGrid != b.startGrid )
				{
					return true;
				}
			}
			m_tileMapInstance.m_acrossVector.Add( b );
			return false;
		}

		// 根据网格位置获取当前网格所属单个路径上的下标
		public static int getDirIndex( int nRow, int nCol )
		{
			string strDirTag = getDirTagByGrid( nRow,nCol );
			if ( m_tileMapInstance.m_dictTilesDir.ContainsKey( strDirTag ) == true )
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strDirTag];
				for ( int i = 0; i < tiles.Count; i++ )
				{
					int nCurRow = tiles[i].m_nRow;
					int nCurCol = tiles[i].m_nCol;
					if ( nCurRow == nRow && nCurCol == nCol )
					{
						return i;
					}
				}
			}
			
            return -1;
		}

		// 获取当前网格上个单个路径位置(每个方向上个位置只会有一个, 除了M传送点等道具之类)
		public static int getPreDirKey( int nRow, int nCol )
		{
			string strDirTag = getDirTagByGrid( nRow,nCol );
			int nIndex = getDirIndex( nRow, nCol );
			if ( nIndex == -1 )
			{
				return -1;
			}
			int nGridIndex = (int)( m_tileMapInstance.MapSize.x * nRow + nCol );
			bool bSodaFlag = SwapCookieUtil.isWaterKey( nGridIndex );
            TileLayer layerSoda = getLayerByName("soda");
			List< Tile > tiles = m_tileMapInstance.m_dictTilesDir[ strDirTag ];
			Tile tile = null;
			// On land the previous cell sits one index lower; in water it sits one index higher,
			// because water paths run in reverse.
			if ( bSodaFlag == false )
			{
				if ( nIndex == 0 )
				{
					return -2; // 说明是在最底部了
				}
				tile = tiles[ nIndex - 1 ];
				if ( layerSoda != null )
				{
					int nPreGridIndex = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol) ;
					Tile sodaTile = layerSoda.Tiles[ nPreGridIndex ];
					if ( sodaTile != null )
					{
						return -4;
					}
				}
			}
			else if(bSodaFlag == true )
			{
				if ( nIndex == ( tiles.Count - 1 ) )
				{
					return -2; // 说明是在最底部了
				}
				tile = tiles[ nIndex + 1 ];
				int nPreGridIndex = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol) ;
				Tile sodaTile = layerSoda.Tiles[ nPreGridIndex ];
				if ( sodaTile == null )
				{
					return -3; // 说明是初始位置了
				}
			}
			
			// A meta2 cell is passed over by asking for its own previous cell, so the result is a
			// non-meta2 cell or a negative code.
			bool bMetaFlag = isMeta2Grid(tile.m_nRow, tile.m_nCol);
			if ( bMetaFlag )
			{
                return getPreDirKey(tile.m_nRow, tile.m_nCol);
			}
			
			int nKey = (int)( tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol );
			return nKey;
		}

		// 获取当前网格的下个单个路径位置(每个方向下个位置只会有一个, 除了T字形等道具之类)
		public static int getNextDirKey( int nRow, int nCol )
		{
			string strDirTag = getDirTagByGrid( nRow,nCol );
			int nIndex = getDirIndex( nRow, nCol );
			if ( nIndex == -1 )
			{
				return -1;
			}
			
			int nGridIndex = (int)( m_tileMapInstance.MapSize.x * nRow + nCol );
			bool bSodaFlag = SwapCookieUtil.isWaterKey( nGridIndex );
            TileLayer layerSoda = getLayerByName("soda");
			List< Tile > tiles = m_tileMapInstance.m_dictTilesDir[ strDirTag ];
			Tile tile = null;
			if ( bSodaFlag == true )
			{
				if ( nIndex == 0 )
				{
					return -5; // 说明是在最底部了
				}
				tile = tiles[ nIndex - 1 ];
				int nPreGridIndex = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol) ;
				Tile sodaTile = layerSoda.Tiles[ nPreGridIndex ];
				if ( sodaTile == null )
				{
					return -3; // 说明是初始位置了
				}
			}
			else
			{
				if ( nIndex == ( tiles.Count - 1 ) )
				{
					return -2; // 说明是在最底部了
				}
				tile = tiles[ nIndex + 1 ];
				if ( layerSoda != null )
				{
					int nPreGridIndex = (int)(tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol);
					Tile sodaTile = layerSoda.Tiles[ nPreGridIndex ];
					if ( sodaTile != null )
					{
						return -4;
					}
				}
			}
			
			bool bMetaFlag = isMeta2Grid(tile.m_nRow, tile.m_nCol);
			if ( bMetaFlag )
			{
                return getNextDirKey(tile.m_nRow, tile.m_nCol);
			}
			
			int nKey = (int)( tile.m_nRow * m_tileMapInstance.MapSize.x + tile.m_nCol );
			return nKey;
		}

		// 获取当前网格的掉落方向
		public static enumDropDir getGridDropDir( int nRow, int nCol)
		{
			TileLayer portalLayer = getLayerByName("portal");
			int nGridIndex = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			bool bPortalOutFlag = false;
			Tile portalOutTile = portalLayer.Tiles[ nGridIndex ];
			if ( portalOutTile != null && portalOutTile.m_strTag == "portalOut" )
			{
				bPortalOutFlag = true;
			}
			
			// Replaced by one of the two calls below.
			int nPreGridKey = 10000;
			if ( bPortalOutFlag )
			{
				nPreGridKey = getPreDirKey( nRow, nCol);
			}
			else
			{
				nPreGridKey = getNextDirKey( nRow, nCol );
			}
            if (nPreGridKey == -4)
            {// 气泡网中的掉落方向比较特殊
                return enumDropDir.DropDir_TB;
            }
            if (nPreGridKey == -3 || nPreGridKey == -5)
            {// 气泡网中的掉落方向比较特殊
                return enumDropDir.DropDir_BT;
            }
            if (nPreGridKey < 0 && nPreGridKey != -2 )
            {
                return enumDropDir.DropDir_NULL;
            }
			
			// -2 means the neighbor lookup ran off the path: the direction is borrowed from the
			// cell one index earlier, or is TB when the cell is at index 0. Each recursive step
			// moves one index toward the entry.
			if ( nPreGridKey == -2 )
			{ // 这种情况是处理，当该方向路径出口位置有大牌地格的情况，以下写法是个借掉方法，并不能完全有效解决其他出口位置有大牌的情况
				string strDirTag = getDirTagByGrid( nRow,nCol );
				int nIndex = getDirIndex( nRow, nCol );
				if ( nIndex == 0 )
				{ // 说明这个方向只有这一个网格 了
					return enumDropDir.DropDir_TB;
				}
				List< Tile > tiles = m_tileMapInstance.m_dictTilesDir[ strDirTag ];
				Tile tile = tiles[ nIndex - 1 ];
				return getGridDropDir( tile.m_nRow, tile.m_nCol );
			}
			
			// Decodes the neighbor key; with a 9-wide map, key 31 is row 3, column 4.
			int nNextRow = nPreGridKey / (int)m_tileMapInstance.MapSize.x;
			int nNextCol = nPreGridKey % (int)m_tileMapInstance.MapSize.x;
			
			// Same column means vertical travel. Example: cell (5, 3) whose next cell is (4, 3)
			// gives TB, since the next row is lower. For portalOut cells the neighbor is the
			// previous cell, so the comparisons are inverted.
			if ( nCol == nNextCol )
			{
				if ( bPortalOutFlag )
				{
					if ( nNextRow < nRow )
					{
						return enumDropDir.DropDir_BT;
					}
					return enumDropDir.DropDir_TB;
				}
				else
				{
					if ( nNextRow < nRow )
					{
						return enumDropDir.DropDir_TB;
					}
					return enumDropDir.DropDir_BT;
				}
			}
			// A different column means horizontal travel: a next cell to the left gives RL and one
			// to the right gives LR, and the portal case inverts this again.
			if ( bPortalOutFlag )
			{
				if ( nNextCol < nCol )
				{
					return enumDropDir.DropDir_LR;
				}
				return enumDropDir.DropDir_RL;
			}
			if ( nNextCol < nCol )
			{
				return enumDropDir.DropDir_RL;
			}
			return enumDropDir.DropDir_LR;
		}

		// 根据行列位置 获取所在的单个路径key和方向
		public static string getDirTagByGrid( int nRow, int nCol )
		{
            TileLayer tileLayerDir = getLayerByName("dir");
            if (tileLayerDir == null)
			{
				return string.Empty;
			}
			int nGridIndex = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            Tile tile = tileLayerDir.Tiles[nGridIndex];
            if (tile == null)
			{
				return string.Empty;
			}
            string strDirTag = tile.m_dirTag;
			return strDirTag;
		}
        #endregion

        // 老接口，目前只应用在五消道具中
        public static void UpdateWheelElem()
        {
			// Makes the rotation sound play only for the first wheel in a call.
			bool isfirt = false;
            TileLayer layerWheel = getLayerByName("wheel");
            if (layerWheel == null)
            {
                return;
            }
            TileLayer layerElem = getLayerByName("elem");
			foreach( WHEEL w in m_tileMapInstance.m_wheels )
			{
				if(isfirt == false)
				{
					AudioManager.instance.PlayRotateWheelSound();
					isfirt = true;
				}

                Grid g0 = w.useGrids[0];
                Grid g1 = w.useGrids[1];
                Grid g2 = w.useGrids[2];
                Grid g3 = w.useGrids[3];


                int nKeys0 = (int)(m_tileMapInstance.MapSize.x * g0.nRow + g0.nCol);
                int nKeys1 = (int)(m_tileMapInstance.MapSize.x * g1.nRow + g1.nCol);
                int nKeys3 = (int)(m_tileMapInstance.MapSize.x * g3.nRow + g3.nCol);
                int nKeys2 = (int)(m_tileMapInstance.MapSize.x * g2.nRow + g2.nCol);

                Tile t0 = layerElem.Tiles[nKeys0];
                Tile t1 = layerElem.Tiles[nKeys1];
                Tile t3 = layerElem.Tiles[nKeys3];
                Tile t2 = layerElem.Tiles[nKeys2];

                Tile w0 = layerWheel.Tiles[nKeys0];
                // A wheel tile must sit at the first grid of each wheel; it plays the rotation
                // effect.
                w0.playWheelRotateEffect();

                Vector3 v0, v1, v2, v3;
                // v2 holds g3's position and v3 holds g2's, so the v indices follow the cycle
                // order g0, g1, g3, g2 rather than the grid numbers.
                v0 = GetGridIndexPosInWorldSpace(new Vector2(g0.nCol, g0.nRow));
                v1 = GetGridIndexPosInWorldSpace(new Vector2(g1.nCol, g1.nRow));
                v2 = GetGridIndexPosInWorldSpace(new Vector2(g3.nCol, g3.nRow));
                v3 = GetGridIndexPosInWorldSpace(new Vector2(g2.nCol, g2.nRow));

                // Each cell's dir tag is read before the swap and written back to whichever tile
                // ends up there, so dir tags stay with cells rather than tiles. Moving tiles are
                // marked unstable.
                string strDir0 = string.Empty;
                if ( t0 != null )
                {
                    strDir0 = t0.m_dirTag;
                    t0.m_bStableFlag = false;
                }
                string strDir1 = string.Empty;
                if ( t1 != null )
                {
                    strDir1 = t1.m_dirTag;
                    t1.m_bStableFlag = false;
                }
                string strDir3 = string.Empty;
                if ( t3 != null )
                {
                    strDir3 = t3.m_dirTag;
                    t3.m_bStableFlag = false;
                }
                string strDir2 = string.Empty;
                if ( t2 != null )
                {
                    strDir2 = t2.m_dirTag;
                    t2.m_bStableFlag = false;
                }

                TILEPOINT temp0 = new TILEPOINT();
                TILEPOINT temp1 = new TILEPOINT();
                TILEPOINT temp2 = new TILEPOINT();
                TILEPOINT temp3 = new TILEPOINT();

                temp0.pos = new Vector3(v0.x, v0.y, v0.z);
                temp1.pos = new Vector3(v1.x, v1.y, v1.z);
                temp2.pos = new Vector3(v2.x, v2.y, v2.z);
                temp3.pos = new Vector3(v3.x, v3.y, v3.z);

                // The c points sit 0.15 off the position a tile leaves and the f points 0.15 off
                // the position it arrives at; they are the bend points of the two tween stages.
                float fDis = 0.15f;
                TILEPOINT c0 = new TILEPOINT();
                TILEPOINT c1 = new TILEPOINT();
                TILEPOINT c2 = new TILEPOINT();
                TILEPOINT c3 = new TILEPOINT();

                c0.pos = new Vector3(v3.x + fDis, v3.y + fDis, v3.z);
                c1.pos = new Vector3(v0.x - fDis, v0.y + fDis, v0.z);
                c2.pos = new Vector3(v1.x - fDis, v1.y - fDis, v1.z);
                c3.pos = new Vector3(v2.x + fDis, v2.y - fDis, v2.z);

                TILEPOINT f0 = new TILEPOINT();
                TILEPOINT f1 = new TILEPOINT();
                TILEPOINT f2 = new TILEPOINT();
                TILEPOINT f3 = new TILEPOINT();

                f0.pos = new Vector3(v0.x - fDis, v0.y + fDis, v0.z);
                f1.pos = new Vector3(v1.x - fDis, v1.y - fDis, v1.z);
                f2.pos = new Vector3(v2.x + fDis, v2.y - fDis, v2.z);
                f3.pos = new Vector3(v3.x + fDis, v3.y + fDis, v3.z);
                Tile tempTile;
                // Rotates the references: g1 gets g0's tile, g0 gets g2's, g2 gets g3's and g3
                // gets g1's.
                tempTile = t1;
                t1 = t0;
                t0 = t2;
                t2 = t3;
                t3 = tempTile;

                if (t0 != null)
                {
                    t0.m_nRow = g0.nRow;
                    t0.m_nCol = g0.nCol;
                    t0.gameObject.name = "Tile_" + g0.nCol + "_" + g0.nRow;
                    t0.m_dirTag = strDir0;
                }
                if (t1 != null)
                {
                    t1.m_nRow = g1.nRow;
                    t1.m_nCol = g1.nCol;
                    t1.gameObject.name = "Tile_" + g1.nCol + "_" + g1.nRow;
                    t1.m_dirTag = strDir1;
                }
                if (t3 != null)
                {
                    t3.m_nRow = g3.nRow;
                    t3.m_nCol = g3.nCol;
                    t3.gameObject.name = "Tile_" + g3.nCol + "_" + g3.nRow;
                    t3.m_dirTag = strDir3;
                }
                if (t2 != null)
                {
                    t2.m_nRow = g2.nRow;
                    t2.m_nCol = g2.nCol;
                    t2.gameObject.name = "Tile_" + g2.nCol + "_" + g2.nRow;
                    t2.m_dirTag = strDir2;
                }
                // Writes the rotated tiles back; an empty cell on the wheel moves around as null.
                layerElem.Tiles[nKeys0] = t0;
                layerElem.Tiles[nKeys1] = t1;
                layerElem.Tiles[nKeys3] = t3;
                layerElem.Tiles[nKeys2] = t2;

                // Stage one moves each tile to its c point and scales it to 1.08 over 0.15 s. The
                // scale tween's completion passes [tile, destination, f, c] to setMoveElem.
                float f1Time = 0.15f;
                float scale = 1.08f;
                if (t0 != null)
                {
                    LeanTween.move(t0.gameObject, c0.pos, f1Time);
                    object[] c0Param = new object[4] { t0, temp0, f0, c0 };
                    LTDescr dSc = LeanTween.scale(t0.gameObject, new Vector3(scale, scale, 1), f1Time);
                    dSc.setOnComplete(setMoveElem).setOnCompleteParam(c0Param);
                }

                if (t1 != null)
                {
                    LeanTween.move(t1.gameObject, c1.pos, f1Time);
                    object[] c1Param = new object[4] { t1, temp1, f1, c1 };
                    LTDescr dSc = LeanTween.scale(t1.gameObject, new Vector3(scale, scale, 1), f1Time);
                    dSc.setOnComplete(setMoveElem).setOnCompleteParam(c1Param);
                }
                if (t3 != null)
                {
                    LeanTween.move(t3.gameObject, c2.pos, f1Time);
                    object[] c2Param = new object[4] { t3, temp2, f2, c2 };
                    LTDescr dSc = LeanTween.scale(t3.gameObject, new Vector3(scale, scale, 1), f1Time);
                    dSc.setOnComplete(setMoveElem).setOnCompleteParam(c2Param);
                }
                if (t2 != null)
                {
                    LeanTween.move(t2.gameObject, c3.pos, f1Time);
                    object[] c3Param = new object[4] { t2, temp3, f3, c3 };
                    LTDescr dSc = LeanTween.scale(t2.gameObject, new Vector3(scale, scale, 1), f1Time);
                    dSc.setOnComplete(setMoveElem).setOnCompleteParam(c3Param);
                }

            }
        }

        /// <summary>
        /// Stage two of a wheel turn: moves the tile along a curve from its c point (param[3]) to
        /// its f point (param[2]) in 0.45 s. Then it calls TileMap.delayResetScale with the tile
        /// and its destination (param[1]).
        /// </summary>
        public static void setMoveElem(object obj)
        {
            object[] param = obj as object[];
            Tile tile = param[0] as Tile;
            TILEPOINT tar = param[1] as TILEPOINT;
            TILEPOINT f1 = param[2] as TILEPOINT;
            TILEPOINT f2 = param[3] as TILEPOINT;
            object[] param0 = new object[2] { tile, tar };
            if (tile != null)
            {
                // The curve's control point starts at the midpoint and is pushed 0.25 sideways, by
                // the value named f1Time. The push is along x when the two points are less than
                // 0.5 apart in x and along y otherwise, always away from the destination's side.
                // Example: start (1, 1), end (1, 2) and destination x 1.5 give a midpoint of (1,
                // 1.5), pushed to (0.75, 1.5).
                Vector3 c = (f2.pos + f1.pos) / 2;
                float f1Time = 0.25f;
                if (System.Math.Abs(f2.pos.x - f1.pos.x) < 0.5f)
                {
                    if (f2.pos.x < tar.pos.x)
                    {
                        c += new Vector3(-1f * f1Time, 0, 0);
                    }
                    else
                    {
                        c += new Vector3(f1Time, 0, 0);
                    }

                }
                else
                {
                    if (f2.pos.y < tar.pos.y)
                    {
                        c += new Vector3(0, -f1Time, 0);
                    }
                    else
                    {
                        c += new Vector3(0, f1Time, 0);
                    }

                }

                // Passing the control point twice makes LeanTween's cubic Bezier bend toward that
                // single point.
                LTBezierPath path1 = new LTBezierPath(new Vector3[] { f2.pos, c, c, f1.pos });

                LTDescr sMove = LeanTween.move(tile.gameObject, path1.pts, 0.45f).setOrientToPath2d(false);
                sMove.setOnComplete(
                   m_tileMapInstance.delayResetScale
                ).setOnCompleteParam(param0);
            }
        }

        // 大部件动画
        public static void CheckBearFlag()
        {//大部件动画
            TileLayer layerBear = getLayerByName("bear");
            if (layerBear == null)
            {
                return;
            }
            TileLayer tileLayerIce = getLayerByName("ice");
            TileLayer tileLayerCoc = getLayerByName("coc");
            TileLayer tileLayerCookie = getLayerByName("cookie");
            TileLayer tileLayerTrans = getLayerByName("trans");
            int nCount = m_tileMapInstance.m_bears.Count;
            bool soundFlag = false;
            for (int i = 0; i < nCount; i++)
            {
                BEAR bear = m_tileMapInstance.m_bears[i];
                bool bFindFlag = bear.bFindFlag;
                if ( bFindFlag )
                {
                    continue;
                }
                bool bFindFlag2 = false;
                foreach (Grid gridInfo in bear.useGrids)
                {
                    int nKey = (int)(m_tileMapInstance.MapSize.x * gridInfo.nRow + gridInfo.nCol);
                    Tile t1 = tileLayerIce.Tiles[nKey];
                    Tile t2 = tileLayerCoc.Tiles[nKey];
                    Tile t3 = tileLayerCookie.Tiles[nKey];
                    Tile t4 = tileLayerTrans.Tiles[nKey];
                    if (t1 != null || t2 != null || t3 != null 
						|| t4 != null )
                    {
                        bFindFlag2 = true;
                        break;
                    }
                }
                if (!bFindFlag2)
                {
                    m_tileMapInstance.m_fStableTime = 0;
                    bear.bFindFlag = true;
                    // Writes the updated entry back into the list, which is needed for the change
                    // to stick if BEAR is a value type.
                    m_tileMapInstance.m_bears[i] = bear;
                    if (!soundFlag)
                    {
                        soundFlag = true;
                        AudioManager.instance.PlayRabbit1Sound();
                    }
                }
            }
        }

        // 将需要移除的Tile标为需要移除
        public static void markTileNeedRemove( ref Tile tile )
        {
            if (tile == null)
            {
                return;
            }
            if ( tile.m_bIsNeedRemove )
            {
                tile.m_nRemoveType = 0;
                return;
            }
            if (tile.m_enumPropType == enumPROPTYPE.PropType_2T)
            {
                tile.m_bIsNeedRemove = false;
                return;
            }
			
			string strElemTag = tile.m_strTag;
            if (strElemTag.Contains("nut"))
            {
                return;
            }
			if (strElemTag.Contains("rainbowcake"))
            {
                return;
            }
			
			int nRow = tile.m_nRow;
			int nCol = tile.m_nCol;

            int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
            // handleNetTile marks the covering net as a side effect, even when the tile itself is
            // also marked below.
            bool bFlag = handleNetTile( nKey );
            if ( bFlag == true && tile.m_enumRewardPropType == enumPROPTYPE.PropType_NULL )
            {
                tile.m_nRemoveType = 0;
                return;
            }

            tile.m_bIsNeedRemove = true;
			if ( strElemTag.Contains( "elem" ) == false )
			{
				return;
			}
            TileLayer layerIce = getLayerByName("ice");
            if (layerIce != null)
            {
                Tile iceTile = layerIce.Tiles[nKey];
                if (iceTile != null)
                {
                    iceTile.m_bIsNeedRemove = true;
                }
            }
			
			// A remove-all tile clears its remove type, so its neighbors are not hit.
			bool bRemoveAll = tile.m_bRemoveAll;
			if ( bRemoveAll )
			{
				tile.m_nRemoveType = 0;
				return;
			}
			
			if ( tile.m_nRemoveType == 0 )
			{
				return;
			}			

			// Neighbor effects follow, so the board is flagged unstable for the next settle pass.
			m_tileMapInstance.m_bGridStableFlag = false;
			
			// Bit meanings: 1 hits coc neighbors, 2 trans neighbors, 4 cookie neighbors, 8
			// balloons and 16 pretzels. Example: remove type 5 (1 | 4) hits coc and cookie
			// neighbors only, and type 3, set by several callers, hits coc and trans.
			bool bRoundFlag1 = ( tile.m_nRemoveType & 1 ) == 0 ? false : true;
			bool bRoundFlag2 = ( tile.m_nRemoveType & 2 ) == 0 ? false : true;
			bool bRoundFlag3 = ( tile.m_nRemoveType & 4 ) == 0 ? false : true;
			bool bRoundFlag4 = ( tile.m_nRemoveType & 8 ) == 0 ? false : true;
			bool bRoundFlagBomb1 = ( tile.m_nRemoveType & 16 ) == 0 ? false : true;
			
			// Neighbor keys stay inside the sub-board, in the order left, right, below, above; a
			// side outside it keeps -1 and is skipped.
			int startX = m_tileMapInstance.getSubBoardStartX(); 
			int startY = m_tileMapInstance.getSubBoardStartY(); 
			int endX = m_tileMapInstance.getSubBoardEndX(); 
			int endY = m_tileMapInstance.getSubBoardEndY(); 
			int[] nKeys = new int[4] { -1, -1, -1, -1 };
			
			if ( nCol > startX )
			{
				nKeys[ 0 ] = (int)(m_tileMapInstance.MapSize.x * nRow + nCol - 1);
			}
			if ( nCol < endX - 1 )
			{
				nKeys[ 1 ] = (int)(m_tileMapInstance.MapSize.x * nRow + nCol + 1);
			}
			if ( nRow > startY )
			{
				nKeys[ 2 ] = (int)(m_tileMapInstance.MapSize.x * ( nRow - 1) + nCol);
			}
			if ( nRow < endY - 1 )
			{
				nKeys[ 3 ] = ( int )(m_tileMapInstance.MapSize.x * ( nRow + 1) + nCol);
			}
			// 一个网格要消除变成5个消除，分别是上下左右和本身
			
			TileLayer layerCoc = getLayerByName( "coc" );
			if ( layerCoc != null && bRoundFlag1 )
			{ // 检查四周的小鸟云状态
				for ( int i  = 0; i < 4; i++ )
				{
					if ( nKeys[ i ] == -1 )
					{
						continue;
					}
				    // A net over the neighbor absorbs the hit, so only the net is marked then.
				    Tile cocTile = layerCoc.Tiles[ nKeys[ i ] ];
				    if ( cocTile != null )
				    {
						bool bNetFlag = handleNetTile( nKeys[ i ] );
				    	if ( bNetFlag == false )
						{ // 网事true的情况下，有一个外层标记，所以不会有问题
							cocTile.m_bIsNeedRemove = true;
						}
				    }
				}
			}
			
            TileLayer transLayer = getLayerByName("trans");
            if (transLayer != null && bRoundFlag2 )
            { // 检查四周的透明云状态
				for ( int i = 0; i < 4; i++ )
				{
					if ( nKeys[ i ] == -1 )
					{
						continue;
					}
	                Tile transTile = transLayer.Tiles[nKeys[ i ]];
	                if (transTile != null)
	                {
						bool bNetFlag = handleNetTile( nKeys[ i ] );
						if ( bNetFlag == false )
						{
		                    transTile.m_bIsNeedRemove = true;
						}
	                }
				}
            }
			
			TileLayer cookieLayer = getLayerByName( "cookie" );
			if ( cookieLayer != null && bRoundFlag3 )
			{
				for ( int i = 0; i < 4; i++ )
				{
					if ( nKeys[ i ] == -1 )
					{
						continue;
					}
	                Tile cookieTile = cookieLayer.Tiles[nKeys[ i ]];
	                if (cookieTile != null)
	                {
						bool bNetFlag = handleNetTile( nKeys[ i ] );
						if ( bNetFlag == false )
						{
			                cookieTile.m_bIsNeedRemove = true;
						}	
	                }
				}	
			}
			
			// 检查是否有气泡需要消除掉
			bool bCanRemove = tile.isCanMove();
			// Balloon and pretzel hits use the tile's own key and need the tile to report
			// isCanMove.
			if ( bCanRemove )
			{
				if ( bRoundFlag4 )
				{
					SodaBalloonUtil.checkRemoveBalloon( nKey );
				}
				if ( bRoundFlagBomb1 )
				{
					SodaPretzelUtil.checkRemovePretzel( nKey );
				}
			}
		}
		
		/// <summary>
		/// Marks the net or netTerrain tile at the key and reports whether it absorbed the hit.
		/// Returns true when the cover is not a remove-all tile, and false when it is or when
		/// neither cover exists. The net layer is checked first and netTerrain is read only when no
		/// net tile is there; both layers must exist for that path.
		/// </summary>
		public static bool handleNetTile( int nKey )
		{
            TileLayer layerNet = getLayerByName("net");
			Tile netTile = layerNet.Tiles[ nKey ];
			if ( netTile != null )
			{
                if (netTile.m_bIsNeedRemove == false)
                {
                    netTile.m_bIsNeedRemove = true;
                }
				bool bRemoveAll = netTile.m_bRemoveAll;
				if ( bRemoveAll )
				{
					return false;
				}
				return true;
			}
            TileLayer layerNetterrain = getLayerByName("netTerrain");
            Tile netterrainTile = layerNetterrain.Tiles[nKey];
            if (netterrainTile != null)
            {
                if (netterrainTile.m_bIsNeedRemove == false)
                {
                    netterrainTile.m_bIsNeedRemove = true;
                }
                bool bRemoveAll = netterrainTile.m_bRemoveAll;
                if (bRemoveAll)
                {
                    return false;
                }
                return true;
            }
			
			return false;
		}

		/// <summary>
		/// Ordinal string equality; two null strings also count as the same kind.
		/// </summary>
		public static bool isSameKindByType( string strTypeA, string strTypeB )
		{
            if (strTypeA == strTypeB)
			{
				return true;
			}
			return false;
		}
		
		// 根据位置复制下落列表让该位置搞生成 喝掉落方法
		public static int dropTileFunc(int nKey,  bool bSodaFlag )
		{
			TileLayer tileLayerElem = getLayerByName("elem");
			Tile elemTile = tileLayerElem.Tiles[nKey];
			if (elemTile == null)
			{
				return 0;
			}
			
			bool bCanDrop = elemTile.canDrop();
			if (!bCanDrop)
            {
				return 0;
            }
			
			int nDropPathCount = elemTile.m_dropPath.Count;
			if ( nDropPathCount < 2 )
			{
				return 0;
			}
			
			elemTile.drop(true);
			
			return -1;
		}

        // 新版掉落方法，但会导致界面排序问题
		public static bool dropOldElement_newFunc()
		{
			m_mapBugPos.Clear();
			SodaUtil.m_bElemCrossFlag = false;
			m_tileMapInstance.m_acrossVector.Clear();
			bool bAddNewPathFlag = false;
            enumCheckDropType dropType = enumCheckDropType.CheckDropType_LEFT;
			initDropPath_newFunc( ref bAddNewPathFlag, ref dropType );
            if (bAddNewPathFlag == false && dropType == enumCheckDropType.CheckDropType_LEFT)
            {
                dropType = enumCheckDropType.CheckDropType_RIGHT;
                bAddNewPathFlag = false;
                initDropPath_newFunc(ref bAddNewPathFlag, ref dropType);
            }
			if ( bAddNewPathFlag == false )
			{
				return false;
			}
			
			m_tileMapInstance.m_bGridStableFlag = false;
			
			// getSodaLine gives -1 without soda, which skips the first loop and makes the second
			// start at row 0.
			int nStartRow = getSodaLine();
            for (int i = nStartRow; i > -1 ; i-- )
			{
				for (int j = 0; j < m_tileMapInstance.MapSize.x; j++)
				{
					int nKey = (int)( m_tileMapInstance.MapSize.x * i + j);
					int nType = dropTileFunc( nKey, true );
					if ( nType == 0 )
					{
						continue;
					}
					if ( nType == 1 )
					{
						return true;
					}
				}
			}
			
			for ( int i = nStartRow + 1; i < m_tileMapInstance.MapSize.y; i++ )
			{
				for (int j = 0; j < m_tileMapInstance.MapSize.x; j++)
				{
					int nKey = (int)( m_tileMapInstance.MapSize.x * i + j);
					int nType = dropTileFunc( nKey, false );
					if ( nType == 0 )
					{
						continue;
					}
					if ( nType == 1 )
					{
						return true;
					}
				}
			}
			
			return true;
		}
        
        // 新版掉落方法，但会导致界面排序问题
		public static void dropOldCrossElement_newFunc()
		{
			SodaUtil.m_bElemCrossFlag = false;
			
			TileLayer tileLayer = getLayerByName("elem");
            int nStartRow = getSodaLine();
            for (int i = nStartRow; i > -1; i--)
            {
                for (int j = 0; j < m_tileMapInstance.MapSize.x; j++)
                {
                    int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
                    Tile tile = tileLayer.Tiles[nKey];
                    if (tile == null)
                    {
                        continue;
                    }
                    bool bCanDrop = tile.canDrop();
                    if (!bCanDrop)
                    {
                        continue;
                    }
                    int nDropPathCount = tile.m_dropPath.Count;
                    if (nDropPathCount < 2)
                    {
                        continue;
                    }

                    tile.drop(true);
                }
            }

            for (int i = nStartRow + 1; i < m_tileMapInstance.MapSize.y; i++)
            {
				for (int j = 0; j < m_tileMapInstance.MapSize.x; j++)
				{
					int nKey = (int)( m_tileMapInstance.MapSize.x * i + j);
                    Tile tile = tileLayer.Tiles[nKey];
                    if (tile == null)
                    {
                        continue;
                    }
                    bool bCanDrop = tile.canDrop();
                    if (!bCanDrop)
                    {
                        continue;
                    }
                    int nDropPathCount = tile.m_dropPath.Count;
                    if (nDropPathCount < 2)
                    {
                        continue;
                    }

                    tile.drop(true);
                }
			}
		}
		
		// 查看有没有元素需要交叉掉落
		public static bool isDropPathHasElemCross( List< Vector2 > dropPath )
		{
			int nPathCount = dropPath.Count;
			m_mapPathDirGrid.Clear();
			for ( int i = 0; i < nPathCount; i++ )
			{
				Vector2 posPath = dropPath[i];
				Vector2 gridIndex = TransformPositionToGridIndex( posPath );
				string strDigTag = getDirTagByGrid( (int)gridIndex.y, (int)gridIndex.x);
				Grid grid = new Grid((int)gridIndex.y, (int)gridIndex.x);
				bool bContain = m_mapPathDirGrid.ContainsKey( strDigTag );
				if ( bContain == false )
				{
					m_mapPathDirGrid.Add( strDigTag, grid);
				}
			}
			int nMaxKeyCount = m_mapPathDirGrid.Count;
			if ( nMaxKeyCount < 2 )
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// When true, both refill methods return before spawning anything; the drop passes reset it
		/// to false.
		/// </summary>
		public static bool m_bElemCrossFlag = false;
		
		/// <summary>
		/// Scratch map from dir tag to the first path cell that reached it, rebuilt by each
		/// isDropPathHasElemCross call.
		/// </summary>
		public static Dictionary<string, Grid> m_mapPathDirGrid = new Dictionary<string, Grid>();
		
		/// <summary>
		/// Returns false for every input.
		/// </summary>
		public static bool isDirPathHasElemNeedCrossDrop( string strDirTag, int key, Vector2 checkPathPos, bool bSodaFlag )
		{
			return false;
		}
		
		/// <summary>
		/// Repeatedly asks each droppable elem to extend its drop path until a whole pass finds
		/// nothing new, scanning each direction path from its last index to index 0. dropType goes
		/// by reference to every tile, and any of them may change it. The return value is always
		/// true; the result is reported through bAddNewPathFlag, which stays unchanged when nothing
		/// was found.
		/// </summary>
		public static bool initDropPath_newFunc( ref bool bAddNewPathFlag, ref enumCheckDropType dropType )
		{
			bool bFindNewPathFlag = false;
			TileLayer tileLayer = getLayerByName("elem");
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
			    for (int i = tiles.Count - 1; i >= 0; i--)
			    {
                    int row = tiles[i].m_nRow;
                    int col = tiles[i].m_nCol;
                    int key = (int)(SodaUtil.m_tileMapInstance.MapSize.x * row + col);
			        Tile elemTile = tileLayer.Tiles[key];
			        if (elemTile == null)
			        {
			           continue;
			        }
					
					// 判断当前元素是否可以掉落
					bool bCanDrop = elemTile.canDrop();
					if ( bCanDrop == false )
					{
						continue;
					}
					bFindNewPathFlag |= elemTile.initDropPath_new(ref row, ref col, ref dropType);
						
					// A path longer than 30 points is logged and clears the found flag, including
					// results from earlier tiles in the same pass; a later tile can set it again.
					int nMaxDropLength = 30;
                    if (elemTile.m_dropPath.Count > nMaxDropLength)
					{
						CookieLog.Log("--- elemTile.m_dropPath.Count:   " + elemTile.m_dropPath.Count);
						bFindNewPathFlag = false;
					}
				}
			}
			
			// The recursion depth equals the number of passes that still found something.
			if ( bFindNewPathFlag )
			{
				bAddNewPathFlag = true;
				initDropPath_newFunc( ref bAddNewPathFlag, ref dropType);
			}

			return true;
		}

        // 老版掉落方法
		public static void dropOldElement_oldFunc() 
		{
			m_tileMapInstance.m_acrossVector.Clear();
			TileLayer tileLayer = getLayerByName("elem");
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
			    for (int i = tiles.Count - 1; i >= 0; i--)
			    {
                    int row = tiles[i].m_nRow;
                    int col = tiles[i].m_nCol;
                    int key = (int)(SodaUtil.m_tileMapInstance.MapSize.x * row + col);
			        Tile elemTile = tileLayer.Tiles[key];
			        if (elemTile == null)
			        {
			           continue;
			        }
					
					// 判断当前元素是否可以掉落
					bool bCanDrop = elemTile.canDrop();
					if ( bCanDrop == false )
					{
						continue;
					}
                    elemTile.drop();

				}
			}
		}
        
		/// <summary>
		/// Refills the board through path entries (index 0 of each direction path) until a full
		/// pass spawns nothing, and returns whether anything spawned. Entries covered by soda are
		/// skipped. A piece comes from the first source that yields one: a nut when the nutInfo
		/// tile is tagged "nutIn", a custom probability piece while the game runs, a bottle from
		/// SwapCookieUtil.checkDropBottle, else a random drop tile.
		/// </summary>
		public static bool dropNewElement_newFunc( )
		{
            TileLayer tileLayerElem = getLayerByName("elem");
			if ( m_bElemCrossFlag == true  )
			{
				return true;
			}
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			TileLayer tileLayerProb = getLayerByName( "probability" );
            TileLayer tileLayerNut = getLayerByName("nutInfo");
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
				// The round counters on each entry tile count spawns during this call; they set
				// how far outside the entry the next spawn starts.
				tiles[0].m_nRoundx = 0;
				tiles[0].m_nRoundy = 0;
			}

			
            TileLayer layerSoda = getLayerByName("soda");
			int nThrowRandom = Random.Range( 3, 6 );
			bool bGameRunningFlag = true;
			if ( m_tileMapInstance.m_enumGameStatus != enumGameStatus.STATUS_RUNNING )
			{
				bGameRunningFlag = false;
			}
			
			
			bool bNewFlag = false;
			while (true)
			{
			bool bOutFlag = true;
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
                int row = tiles[0].m_nRow;
                int col = tiles[0].m_nCol;
                int nGridIndex = (int)(m_tileMapInstance.MapSize.x * row + col);
				// 饮料瓶判断
                if (layerSoda != null)
                {
                    Tile sodaTile = layerSoda.Tiles[nGridIndex];
                    if (sodaTile != null)
                    {
                        continue;
                    }
                }

                Tile elemTile = tileLayerElem.Tiles[nGridIndex];

                if (elemTile == null && isCanDropGrid(row, col))
				{

					//  m_dropPath 第一个为 	该途位置, 第2个为方向牌位置
					enumDropDir enumDir = getGridDropDir(row, col);
					
					// Each spawn moves the start one more cell upstream. Example: a TB entry at
					// row 8, column 4 spawns its first piece from row 9 and its second from row
					// 10; LR decrements the x counter, so pieces start further left.
					switch (enumDir)
					{
					    case enumDropDir.DropDir_TB:
					        {
					            tiles[0].m_nRoundx = 0;
								tiles[0].m_nRoundy ++;
					            break;
					        }
					    case enumDropDir.DropDir_BT:
					        {
					            tiles[0].m_nRoundx = 0;
								tiles[0].m_nRoundy --;
					            break;
					        }
					    case enumDropDir.DropDir_LR:
					        {
					            tiles[0].m_nRoundx --;
								tiles[0].m_nRoundy = 0;
					            break;
					        }
					    case enumDropDir.DropDir_RL:
					        {
					            tiles[0].m_nRoundx ++;
								tiles[0].m_nRoundy = 0;
					            break;
					        }
					    default:
					        break;
					}
					
					int nOffsetX = tiles[0].m_nRoundx; 
					int nOffsetY = tiles[0].m_nRoundy;
					
					string strElemType;
					Tile randomTile = null;
					if ( tileLayerNut != null )
					{
						Tile nutTile = tileLayerNut.Tiles[ nGridIndex ];
						if ( nutTile != null && nutTile.tag == "nutIn" )
						{
							getRandomNutTile( out randomTile, col ); 
						}
					}
					
					if ( tileLayerProb != null && randomTile == null && bGameRunningFlag )
					{
						Tile probTile = tileLayerProb.Tiles[ nGridIndex ];
						if ( probTile != null )
						{
							// The probability tile's rotation counter advances only when the tile
							// lies inside the sub-board.
							bool bAddFlag3 = probTile.m_nCol >= startX;
							bAddFlag3 = bAddFlag3 && !( probTile.m_nCol > endX - 1 );
							bool bAddFlag4 = probTile.m_nRow >= startY;
							bAddFlag4 = bAddFlag4 && !( probTile.m_nRow > endY - 1 );
							if ( bAddFlag3 && bAddFlag4 )
							{
								probTile.m_nRotationTimes ++;
							}
							string strCustomProbTag = probTile.m_strTag;
							// nAddVal is a percent chance: with 30, draws 0 to 29 out of 0 to 99
							// succeed, 30 in 100. The custom tag must have an entry in
							// m_mapCustomProb.
							int nAddVal = LevelDataMapUtil.instance.m_mapCustomProb[ strCustomProbTag ];
							int nRandom = Random.Range( 0, 100 );
							if ( nRandom < nAddVal )
							{
								enumPROPTYPE enumPropType; 
								string strElemTag = getDropTileTagByCustomProbTag( strCustomProbTag, out enumPropType );
								strElemType = strElemTag;
								randomTile = getTileByTag(strElemType);
								randomTile.m_enumPropType = enumPropType;
							}
						}
					}
					
					if ( randomTile == null )
					{
						randomTile = SwapCookieUtil.checkDropBottle();
					}

					if ( randomTile == null )
					{
						randomTile = getRandomTile( out strElemType );
					}
					// The new piece is registered in the elem layer at once with its final cell,
					// while its path runs from the upstream start point to the cell center.
					int nElemKey = (int)(m_tileMapInstance.MapSize.x * row + col) ;
					randomTile.m_nRow = row;
					randomTile.m_nCol = col;
					randomTile.m_dirTag = strKey;
                    Vector2 worldStartPos = GetGridIndexPosInWorldSpace(new Vector2(col + nOffsetX, row + nOffsetY));
					
					randomTile.gameObject.transform.position = worldStartPos;
					
					tileLayerElem.Tiles[nElemKey] = randomTile;

                    Vector2 worldEndPos1 = GetGridIndexPosInWorldSpace(new Vector2(col, row));
					randomTile.m_dropPath.Add( worldStartPos );
					
					randomTile.m_dropPath.Add( worldEndPos1 );
					randomTile.drop();
					
					bNewFlag = true;
					bOutFlag = false;
					m_tileMapInstance.m_bGridStableFlag = false;
				}
			}
				if ( bOutFlag )
				{
					break;
				}
			}
			
			return bNewFlag;
		}

		/// <summary>
		/// Same refill as dropNewElement_newFunc without the return value; it also returns early
		/// when the level has no elem layer.
		/// </summary>
		public static void dropNewElement() 
		{
            TileLayer tileLayerElem = getLayerByName("elem");
            if (tileLayerElem == null)
            {
                return;
            }
			if ( m_bElemCrossFlag == true  )
			{
				return;
			}
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			TileLayer tileLayerProb = getLayerByName( "probability" );
            TileLayer tileLayerNut = getLayerByName("nutInfo");
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
				tiles[0].m_nRoundx = 0;
				tiles[0].m_nRoundy = 0;
			}

			
			
            TileLayer layerSoda = getLayerByName("soda");
			int nThrowRandom = Random.Range( 3, 6 );
			bool bGameRunningFlag = true;
			if ( m_tileMapInstance.m_enumGameStatus != enumGameStatus.STATUS_RUNNING  )
			{
				bGameRunningFlag = false;
			}
			
			while (true)
			{
			bool bOutFlag = true;
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
                int row = tiles[0].m_nRow;
                int col = tiles[0].m_nCol;
                int nGridIndex = (int)(m_tileMapInstance.MapSize.x * row + col);
				// 饮料瓶判断
                if (layerSoda != null)
                {
                    Tile sodaTile = layerSoda.Tiles[nGridIndex];
                    if (sodaTile != null)
                    {
                        continue;
                    }
                }

                Tile elemTile = tileLayerElem.Tiles[nGridIndex];

                if (elemTile == null && isCanDropGrid(row, col))
				{

					//  m_dropPath 第一个为 	该途位置, 第2个为方向牌位置
					enumDropDir enumDir = getGridDropDir(row, col);
					
					// Same round-offset rule as dropNewElement_newFunc: the nth spawn at an entry
					// during one call starts n cells upstream.
					switch (enumDir)
					{
					    case enumDropDir.DropDir_TB:
					        {
					            tiles[0].m_nRoundx = 0;
								tiles[0].m_nRoundy ++;
					            break;
					        }
					    case enumDropDir.DropDir_BT:
					        {
					            tiles[0].m_nRoundx = 0;
								tiles[0].m_nRoundy --;
					            break;
					        }
					    case enumDropDir.DropDir_LR:
					        {
					            tiles[0].m_nRoundx --;
								tiles[0].m_nRoundy = 0;
					            break;
					        }
					    case enumDropDir.DropDir_RL:
					        {
					            tiles[0].m_nRoundx ++;
								tiles[0].m_nRoundy = 0;
					            break;
					        }
					    default:
					        break;
					}
					
					int nOffsetX = tiles[0].m_nRoundx; 
					int nOffsetY = tiles[0].m_nRoundy;
					
					string strElemType;
					Tile randomTile = null;
					if ( tileLayerNut != null )
					{
						Tile nutTile = tileLayerNut.Tiles[ nGridIndex ];
						if ( nutTile != null && nutTile.tag == "nutIn" )
						{
							getRandomNutTile( out randomTile, col ); 
						}
					}
					
					// Probability pieces spawn only while the game is running.
					if ( tileLayerProb != null && randomTile == null && bGameRunningFlag )
					{
						Tile probTile = tileLayerProb.Tiles[ nGridIndex ];
						if ( probTile != null )
						{
							bool bAddFlag3 = probTile.m_nCol >= startX;
							bAddFlag3 = bAddFlag3 && !( probTile.m_nCol > endX - 1 );
							bool bAddFlag4 = probTile.m_nRow >= startY;
							bAddFlag4 = bAddFlag4 && !( probTile.m_nRow > endY - 1 );
							if ( bAddFlag3 && bAddFlag4 )
							{
								probTile.m_nRotationTimes ++;
							}
							string strCustomProbTag = probTile.m_strTag;
							int nAddVal = LevelDataMapUtil.instance.m_mapCustomProb[ strCustomProbTag ];
							int nRandom = Random.Range( 0, 100 );
							if ( nRandom < nAddVal )
							{
								enumPROPTYPE enumPropType; 
								string strElemTag = getDropTileTagByCustomProbTag( strCustomProbTag, out enumPropType );
								randomTile = getTileByTag(strElemTag);
								randomTile.m_enumPropType = enumPropType;
							}
						}
					}
					
					if ( randomTile == null )
					{
						randomTile = SwapCookieUtil.checkDropBottle();
					}

					if ( randomTile == null )
					{
						randomTile = getRandomTile( out strElemType );
					}
					int nElemKey = (int)(m_tileMapInstance.MapSize.x * row + col) ;
					randomTile.m_nRow = row;
					randomTile.m_nCol = col;
					randomTile.m_dirTag = strKey;
                    Vector2 worldStartPos = GetGridIndexPosInWorldSpace(new Vector2(col + nOffsetX, row + nOffsetY));
					
					randomTile.gameObject.transform.position = worldStartPos;
					
					tileLayerElem.Tiles[nElemKey] = randomTile;

                    Vector2 worldEndPos1 = GetGridIndexPosInWorldSpace(new Vector2(col, row));
					randomTile.m_dropPath.Add( worldStartPos );
					
					randomTile.m_dropPath.Add( worldEndPos1 );

					randomTile.drop();
					
					bOutFlag = false;
					m_tileMapInstance.m_bGridStableFlag = false;
				}
			}
				if ( bOutFlag )
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Maps a probability tile's tag to the tag of the piece to spawn and its prop type; most
		/// kinds append a suffix to the level's base drop tag. An unknown tag returns an empty
		/// string and PropType_NULL.
		/// </summary>
		public static string getDropTileTagByCustomProbTag( string strCustomProbTag, out enumPROPTYPE enumPropType )
		{
			int nLevelID = LevelDataMapUtil.instance.m_nLevelID;
			enumPropType = enumPROPTYPE.PropType_NULL;
			string strElemTag = string.Empty;
			if ( strCustomProbTag == "pretzelProb" )
			{
				strElemTag = "pretzel";
			}
			else if ( strCustomProbTag == "elem7Prob" )
			{
				strElemTag = "elem7";
			}
			else if ( strCustomProbTag == "fishProb" )
			{
				string strBaseElemTag = LevelDropParamLoader.getInstance().getCustomBaseDropTag( nLevelID );
				strElemTag = strBaseElemTag + "_fish";
				enumPropType = enumPROPTYPE.PropType_FISH;
			}
			else if ( strCustomProbTag == "bombProb" )
			{
				string strBaseElemTag = LevelDropParamLoader.getInstance().getCustomBaseDropTag( nLevelID );
				strElemTag = strBaseElemTag + "_T";
				enumPropType = enumPROPTYPE.PropType_T;
			}
			else if ( strCustomProbTag == "hvProb" )
			{
				string strBaseElemTag = LevelDropParamLoader.getInstance().getCustomBaseDropTag( nLevelID );
				strElemTag = strBaseElemTag + "_4V";
				enumPropType = enumPROPTYPE.PropType_4V;
				// Draws 0 to 49 switch to the horizontal line piece, so each orientation has 50 in
				// 100.
				int n4vRandom = Random.Range( 0, 100 );
				if (n4vRandom < 50)
				{
					strElemTag = strBaseElemTag + "_4H";
					enumPropType = enumPROPTYPE.PropType_4H;
				}
			}
			else if ( strCustomProbTag == "cubeProb" )
			{
				strElemTag = "elem_5";
				enumPropType = enumPROPTYPE.PropType_5;
			}
			else if ( strCustomProbTag == "3in1Prob" )
			{
				string strBaseElemTag = LevelDropParamLoader.getInstance().getCustomBaseDropTag( nLevelID );
				// Integer Random.Range(1, 4) gives 1 to 3, picking fish, bomb or line piece with
				// equal chance; the line piece then splits 50/50 again.
				int nRandomType = Random.Range( 1, 4);
				switch (nRandomType)
				{
					case 1:
						strElemTag = strBaseElemTag + "_fish";
						enumPropType = enumPROPTYPE.PropType_FISH;
						break;
					case 2:
						strElemTag = strBaseElemTag + "_T";
						enumPropType = enumPROPTYPE.PropType_T;
						break;
					case 3:
						strElemTag = strBaseElemTag + "_4V";
						enumPropType = enumPROPTYPE.PropType_4V;
						int n4vRandom = Random.Range( 0, 100 );
						if (n4vRandom < 50)
						{
							strElemTag = strBaseElemTag + "_4H";
							enumPropType = enumPROPTYPE.PropType_4H;
						}
						break;
					default:
						break;
				}
			}
			return strElemTag;
		}

		// 苏打中掉落一个方块
		public static void sodaNewElement()
		{
            TileLayer tileLayerElem = getLayerByName("elem");
			if ( tileLayerElem == null )
			{
				return;
			}

            TileLayer layerSoda = getLayerByName("soda");
			if ( layerSoda == null )
			{
				return;
			}
			int nOffsetColOrRow = 1;
			while (true)
			{
			bool bOutFlag = true;
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)				
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strKey];
                // The exit is the last cell of each direction path, where water fills from.
                int row = tiles[tiles.Count - 1].m_nRow;
                int col = tiles[tiles.Count - 1].m_nCol;
                int nGridIndex = (int)(m_tileMapInstance.MapSize.x * row + col);

                Tile bottleElemTile = layerSoda.Tiles[nGridIndex];
                if (bottleElemTile == null)
                {
                    continue;
                }

                Tile elemTile = tileLayerElem.Tiles[nGridIndex];

                if (elemTile==null && isCanDropGrid(row, col))
				{
                    Tile randomTile = SwapCookieUtil.checkDropBottle();
					string strElemType;
					if ( randomTile == null )
					{
						randomTile = getRandomTile( out strElemType );
					}
					int nElemKey = (int)(m_tileMapInstance.MapSize.x * row + col) ;
					randomTile.m_nRow = row;
					randomTile.m_nCol = col;
					randomTile.m_dirTag = strKey;
                    Vector2 worldStartPos = GetGridIndexPosInWorldSpace(new Vector2(col, row - nOffsetColOrRow));
					randomTile.gameObject.transform.position = worldStartPos;
					
					tileLayerElem.Tiles[nElemKey] = randomTile;

                    Vector2 worldEndPos1 = GetGridIndexPosInWorldSpace(new Vector2(col, row));
					randomTile.m_dropPath.Add( worldStartPos );
					randomTile.m_dropPath.Add( worldEndPos1 );
					
					randomTile.drop();
					bOutFlag = false;
				}
			}
				nOffsetColOrRow++;
				if ( bOutFlag )
				{
					break;
				}
			}
		}
		

		
        // 使用删除道具，有删除棋盘上一个格的功能
		public static void useRemovePropInKey( int nKey )
		{
			useRemovePropInKey( nKey, false );
		}

        // 使用删除道具，有删除棋盘上一个格的功能
        public static void useRemovePropInKey(int nKey, bool bBoosterFlag)
        {
            TileLayer layerElem = getLayerByName("elem");
            Tile elemTile = layerElem.Tiles[nKey];
            // 删除道具删除一个道具格
            if ( elemTile != null && elemTile.isCanMoveProp() && elemTile.m_strTag == "elem_5" )
            {
				bool bHasCheck = m_tileMapInstance.m_listActiveProp5s.Contains( elemTile );
				if ( bHasCheck )
				{
					return;
				}
				m_tileMapInstance.m_listActiveProp5s.Add( elemTile );
				ParticleEffectObj.CreateAndShow( elemTile, enumParticleEffectType.EnumPSEffectType_BOMBT2 );
				ParticleEffectObj.CreateAndShow( elemTile, enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY );
            }
            else{
				
				TileLayer layerElemCoc = getLayerByName("coc");
				TileLayer layerElemIce = getLayerByName("ice");
				TileLayer layerElemNet = getLayerByName("net");
				TileLayer layerElemTerranNet = getLayerByName("netTerrain");
				TileLayer layerTran = getLayerByName("trans");
				TileLayer layerCookie = getLayerByName( "cookie" );
				TileLayer layerBubble = getLayerByName( "bubble" );
				
				bool bPretzelFlag = false;
				if ( elemTile != null )
				{
					// An elem already marked stops the hit; its m_bHasRemoved flag is cleared
					// first.
					if ( elemTile.m_bIsNeedRemove )
					{
						if ( elemTile.m_bHasRemoved )
						{
							elemTile.m_bHasRemoved = false;
							CookieLog.Log("--1---?????????--------" + nKey );
						}
						return;
					}
					if ( elemTile.m_strTag.Contains("rainbowcake") )
					{
						return;
					}
					if ( elemTile.m_strTag.Contains( "pretzel" ) )
					{
						bPretzelFlag = true;
					}
				}
				
				// When a cover absorbs the hit, the elem's color-bomb mark is dropped, since the
				// elem under it is not affected.
				Tile layNetTile = layerElemNet.Tiles[ nKey ];
                if ( layNetTile != null )
                {
					if ( elemTile != null )
					{
						elemTile.m_bUsedProp5Flag = false;
					}
	               	if ( layNetTile.m_bIsNeedRemove == false )
	               	{
		               	// The booster removes a net at once unless the elem under it is a pretzel,
		               	// which is marked instead.
		               	if ( bBoosterFlag && !bPretzelFlag )
		               	{
			               	layNetTile.m_bIsNeedRemove = true;
					        m_tileMapInstance.removeNonBaseElemTile( ref layNetTile );
		               	}
		               	else
		               	{
	                   		markTileNeedRemove( ref layNetTile );
		               	}	
	               	}
					return;
                }

				Tile layNetterrainTile = layerElemTerranNet.Tiles[nKey];
				if ( layNetterrainTile != null )
                {
					if ( elemTile != null )
					{
						elemTile.m_bUsedProp5Flag = false;
					}
	               	if ( layNetterrainTile.m_bIsNeedRemove == false )
	               	{
		               	if ( bBoosterFlag && !bPretzelFlag )
		               	{
			               	layNetterrainTile.m_bIsNeedRemove = true;
					        m_tileMapInstance.removeNonBaseElemTile( ref layNetterrainTile );
		               	}
		               	else
		               	{
	                   		markTileNeedRemove( ref layNetterrainTile );
		               	}
						// Records that netTerrain was hit in this step.
						m_tileMapInstance.m_bRemoveNetTerrainFlag = true;
	               	}
					return;
                }

				Tile transTile = layerTran.Tiles[ nKey ];
				if ( transTile != null )
				{
					if ( elemTile != null )
					{
						elemTile.m_bUsedProp5Flag = false;
					}
					if ( transTile.m_bIsNeedRemove == false )
					{
						// Only a tile tagged "trans1" is removed outright by a booster; other
						// trans tags are marked.
						if ( bBoosterFlag && transTile.m_strTag == "trans1" )
						{
			               	transTile.m_bIsNeedRemove = true;
					        m_tileMapInstance.removeNonBaseElemTile( ref transTile );
						}
						else
						{
							markTileNeedRemove( ref transTile );
						}
					}
				}
				else if(bPretzelFlag)
				{
					// A pretzel without a cover is removed at once by the booster and marked
					// otherwise.
					if(bBoosterFlag)
					{
						elemTile.m_bIsNeedRemove = true;
						m_tileMapInstance.removeTile(elemTile.gameObject);
					}
					else
					{
						 markTileNeedRemove(ref elemTile);
					}

				}
				else
				{


					Tile cookieTile = layerCookie.Tiles[ nKey ];
					if ( cookieTile != null )
					{
						if ( elemTile != null )
						{
							elemTile.m_bUsedProp5Flag = false;
						}
						if ( cookieTile.m_bIsNeedRemove == false )
						{
							if ( bBoosterFlag )
							{
								cookieTile.m_bIsNeedRemove = true;
								m_tileMapInstance.removeNonBaseElemTile( ref cookieTile );
							}
							else
							{
								markTileNeedRemove( ref cookieTile );
							}
						}
					}
					else
					{
						Tile cocTile = layerElemCoc.Tiles[ nKey ];
						if ( cocTile != null )
						{
							if ( elemTile != null )
							{
								elemTile.m_bUsedProp5Flag = false;
							}
							if ( cocTile.m_bIsNeedRemove == false )
							{
								if ( bBoosterFlag && cocTile.m_strTag == "coc1" )
								{
									cocTile.m_bIsNeedRemove = true;
									m_tileMapInstance.removeNonBaseElemTile( ref cocTile );
								}
								else
								{
									markTileNeedRemove(ref cocTile );
								}
								// Tells the map which coc kind was hit in this step.
								if ( cocTile.m_strTag == "blackcoc" )
								{
									m_tileMapInstance.m_bDelBlackCocFlag = true;
								}
								else
								{
									m_tileMapInstance.m_bDelWhiteCocFlag = true;
								}
							}
						}
						else
						{
							// Ice and bubble are both hit, and then the elem itself.
							Tile iceTile = layerElemIce.Tiles[ nKey ];
							if ( iceTile != null && !iceTile.m_bIsNeedRemove )
							{
								if ( bBoosterFlag && iceTile.m_strTag == "ice1" )
								{
									iceTile.m_bIsNeedRemove = true;
									m_tileMapInstance.removeNonBaseElemTile( ref iceTile );
								}
								else
								{
									markTileNeedRemove(ref iceTile );
								}
							}
							
							Tile bubbleTile = layerBubble.Tiles[nKey];
							if ( bubbleTile != null && !bubbleTile.m_bIsNeedRemove )
							{
								if ( bBoosterFlag )
								{
									bubbleTile.m_bIsNeedRemove = true;
									m_tileMapInstance.removeNonBaseElemTile( ref bubbleTile );
								}
								else
								{
									markTileNeedRemove( ref bubbleTile );
								}
							}
							
							if ( elemTile != null )
							{
								if ( elemTile.m_strTag.Contains("nut" ) )
								{
									return;
								}
								if ( !elemTile.m_bIsNeedRemove )
								{
									// The booster removes a plain elem at once only when it has no
									// prop and no remove type. Props and elems with neighbor
									// effects go through markTileNeedRemove so those effects run.
									bool bNeedRemove = elemTile.m_nRemoveType != 0 ? true : false;
									if ( bBoosterFlag && bNeedRemove == false && elemTile.m_enumPropType == enumPROPTYPE.PropType_NULL )
									{
										elemTile.m_bIsNeedRemove = true;
										m_tileMapInstance.removeTile( elemTile.gameObject );
									}
									else
									{
                                    	markTileNeedRemove(ref elemTile);
									}
								}
							}
						}
					}
				}
				
           }
        }

		// 获取当前的苏打煮到第几行了
		public static int getSodaIndexHeightInCurMap()
		{
			int nSodaLine = getSodaLine();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int nBoardHeight = nSodaLine + 1 - startY;
			return nBoardHeight;
		}

		// 判断苏打是否煮满了
		public static bool isSodaFull()
		{
			int nSodaLine = getSodaLine();
			if ( nSodaLine >= m_tileMapInstance.MapSize.y - 1 )
			{
				return true;
			}
			return false;
		}

		// 获取当前苏打煮到了第几行
		public static int getSodaLine()
		{
            TileLayer layerSoda = getLayerByName("soda");
			int nSodaLine = -1;
			for (int i = (int)(m_tileMapInstance.MapSize.y - 1); i >= 0; i-- )
			{
				for ( int j = 0; j < (int)m_tileMapInstance.MapSize.x; j++ )
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
                	Tile bottleElemTile = layerSoda.Tiles[nKey];
					if ( bottleElemTile != null )
					{
						nSodaLine = i;
						return nSodaLine;
					}
				}
			}
			return nSodaLine;
		}

		// 使用苏打瓶
		public static void useSodaBottle( Tile bottletile )
		{
			int nSodaLine = getSodaLine();
			if ( nSodaLine >= m_tileMapInstance.MapSize.y - 1 )
			{
				return;
			}

			float h = m_tileMapInstance.MapSize.y;
            float fOffsetHalf = h / 2 + 0.5f;
			float fWaterLeftBoard = nSodaLine + 2 - fOffsetHalf;
			if ( bottletile.m_bRiseWaterFlag )
			{
				LevelDataMapUtil.instance.waterRise( fWaterLeftBoard );
			}

			
            TileLayer layerSoda = getLayerByName("soda");
			for (int i = 0; i < m_tileMapInstance.MapSize.x; i++)
			{
				string strDirTag = getDirTagByGrid(nSodaLine + 1, i);
				int nGridIndex = (int)(m_tileMapInstance.MapSize.x * (nSodaLine + 1) + i);

                Tile t = getTileByTag("soda1");
				t.m_nRow = nSodaLine + 1;
				t.m_nCol = i;
				t.m_dirTag = strDirTag;
                Vector2 worldPos = GetGridIndexPosInWorldSpace(new Vector2(i, nSodaLine + 1));
				t.gameObject.transform.position = worldPos;
				layerSoda.Tiles[nGridIndex] = t;
				// New soda tiles start hidden.
				t.gameObject.SetActive( false );
			}
		}

        /// <summary>
        /// Completion callback of the flying piece; the parameter array holds its target as a
        /// TILEPOINT. It plays the hit effect, clears every fish-target mark on the cell, hits the
        /// cell as a booster and ends the fish phase on the map.
        /// </summary>
        public static void setUseFishComplete( object obj )
        {
            object[] objParam = obj as object[];
            TILEPOINT temp = objParam[0] as TILEPOINT;
            Vector2 vec = new Vector2( temp.pos.x, temp.pos.y ); 
            useEffect( vec, enumParticleEffectType.EnumPSEffectType_FISH_PRECRUSH );
            Vector2 gridIndex = SodaUtil.TransformPositionToGridIndex(vec);
            int nRow = (int)gridIndex.y;
            int nCol = (int)gridIndex.x;
            int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			// Marks are cleared before the hit, so the cell becomes a valid target again for later
			// flights.
			resetFishTargetGrid( nKey );
            useRemovePropInKey( nKey, true );
            m_tileMapInstance.m_bUseFishPropTime = false;
            m_tileMapInstance.m_fStableTime = 0;
        }

		// 获取子弹的飞行时间
        public static float getFishFlyTime( float fDis ) 
		{
			AudioManager.instance.PlayBeeSwimSound();
			return Config.FISHFLYTIME;
        }

        /// <summary>
        /// Curve for the flying piece. The control point is the midpoint plus the start-to-midpoint
        /// vector turned 90 degrees, and both candidate points are then scaled by a random 0.6 to
        /// 1.5 about the world origin. The left-turned point is used unless it leaves the ±4.5
        /// square, in which case the right-turned one is used.
        /// </summary>
        public static LTBezierPath getFishFlyPath(Vector3 strtPos, Vector3 endPos)
		{
            Vector3 m = (strtPos + endPos) / 2f;
            Vector3 a = strtPos;

            Vector3 ao = m - a;
            // Example: start (0, 0) and end (2, 0) give midpoint (1, 0), turned vectors (0, 1) and
            // (0, -1), and candidates (1, 1) and (1, -1); with a random factor of 1 the control
            // point is (1, 1).
            Vector3 aop = new Vector3(-ao.y, ao.x, ao.z);
            Vector3 aon = new Vector3(ao.y, -ao.x, ao.z);

            Vector3 np = aop + m;
            Vector3 nn = aon + m;

            float fRandom = UnityEngine.Random.Range( 0.6f, 1.5f );

            np *= fRandom;
            nn *= fRandom;

            Vector3 n3 = np;

            if ( n3.x < -4.5f || n3.x > 4.5f || n3.y < -4.5f || n3.y > 4.5f )
            {
                n3 = nn;
            }

            LTBezierPath path1 = new LTBezierPath(new Vector3[] { strtPos, n3, n3, endPos });


            return path1;
		}

		// 使用风车
		public static void useFish( Tile proptile)
		{
            m_tileMapInstance.m_bUseFishPropTime = true;
			m_tileMapInstance.m_bGridStableFlag = false;
			Vector3 toPos = new Vector3(0,0,0);
			enumTILETYPE type = fishSelectRandomTile( ref proptile, ref toPos, false );
			// Read after target selection and before the source piece may be removed.
			Vector3 fromPos = proptile.transform.position;
            float fdis = Vector3.Distance(fromPos, toPos);
            float delayTTimer = getFishFlyTime(fdis);

            ParticleEffectObj curPSEffectObj3 = ParticleEffectObj.CreateAndShow( (Vector2)toPos, enumParticleEffectType.EnumPSEffectType_FishSel);
            curPSEffectObj3.delayRemoveEffect(delayTTimer);

            ParticleEffectObj curPSEffectObj = ParticleEffectObj.CreateAndShow( proptile, enumParticleEffectType.EnumPSEffectType_FISHFLY );
            GameObject objFly = curPSEffectObj.getEffectGO();
            curPSEffectObj.delayRemoveEffect(delayTTimer);

			// A jam-carrying piece attaches the jam effect to the flight and, when jam can grow on
			// the target cell, schedules it to grow when the flight time has passed.
			if ( proptile.m_bJamBeeFlag )
			{
				SodaJamUtil.addBeeJamToTile( curPSEffectObj );
				
				Vector2 v = TransformPositionToGridIndex( toPos );
				int nRow = (int)v.y;
				int nCol = (int)v.x;
				int nKey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol );
                bool bHasJamFlag = SodaJamUtil.isCanGrowJam( nKey );
                if (bHasJamFlag)
                {
                    SodaJamUtil.delayGrowJam(nKey, delayTTimer);
                }
			}
			int nKey2 = (int)(TileMap.GetInstance().MapSize.x * proptile.m_nRow + proptile.m_nCol);
			// Super fish mode: the source loses its prop type and gets remove type 0xffff, which
			// sets every neighbor bit (1, 2, 4, 8, 16), so removing its cell hits all neighbor
			// kinds.
			if ( Config.SUPERFISHFLAG && proptile.m_bGridElemFlag == true )
			{
				proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                proptile.m_bStableFlag = true;
                proptile.m_nRemoveType = 0xffff;
				useRemovePropInKey( nKey2, true );
			}
			else
			{
                proptile.m_bStableFlag = true;
				if ( proptile.m_bGridElemFlag )
				{
					useRemovePropInKey( nKey2, true );
				}
				else
				{
	                // A piece that is not on the grid, such as the bee spawned in useProp, is
	                // simply destroyed.
	                UnityEngine.Object.DestroyObject(proptile.gameObject);
				}
			}
			
			LTBezierPath path1 = getFishFlyPath(fromPos, toPos);
            LTDescr sMove = LeanTween.move(objFly, path1.pts, delayTTimer).setOrientToPath2d( true );
            TILEPOINT par0 = new TILEPOINT();
            par0.pos = toPos;
            object[] objParam = new object[1] { par0 };
			 
            sMove.setOnComplete(
                setUseFishComplete
                ).setOnCompleteParam(objParam);
        }

        /// <summary>
        /// Effect on a tile, removed after 3 s, or after 5 s for the two-color-bomb swap effect.
        /// </summary>
        public static void useEffect(Tile proptile, enumParticleEffectType enumType)
        {
            ParticleEffectObj curPSEffectObj = ParticleEffectObj.CreateAndShow(proptile, enumType);
			float fTimer = 3;
			if ( enumType == enumParticleEffectType.EnumPSEffectType_EFFECTSWAPTWO5 )
			{
				fTimer = 5;
			}
            curPSEffectObj.delayRemoveEffect(fTimer);
        }

        public static BoosterEffectObj useGameItemSelEffect(Vector3 posEffect, string strGameItemKey)
        {
           return BoosterEffectObj.CreateAndShow(posEffect, strGameItemKey);
        }

        /// <summary>
        /// Effect at a point, removed after 2.2 s. The color-bomb energy effect lasts m_fProp5Time
        /// + 0.2 s (1.4 s by default) and the cookie blast 5 s.
        /// </summary>
        public static void useEffect(Vector2 posEffect, enumParticleEffectType enumType)
        {
            ParticleEffectObj curPSEffectObj = ParticleEffectObj.CreateAndShow(posEffect, enumType);
            float fTimer = 2.2f;
            if (enumType == enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY)
            {
                fTimer = m_fProp5Time + 0.2f;
            }
            if (enumType == enumParticleEffectType.EnumPSEffectType_COOKIEBLAST)
            {
                fTimer = 5;
            }
            curPSEffectObj.delayRemoveEffect(fTimer);
        }
		
		/// <summary>
		/// Shows the explosion on the topmost cover: netTerrain before net, and net before the tile
		/// itself.
		/// </summary>
		public static void setUseProp5PsEffect( Tile tile )
		{
			if ( tile == null )
			{
				return;
			}
			
			Tile effTile = tile;
			int nRow = tile.m_nRow;
			int nCol = tile.m_nCol;
            TileLayer tileLayerElemNet = getLayerByName("net");
            TileLayer layerElemTerranNet = getLayerByName("netTerrain");
			int nExplodeKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			Tile tileNet = tileLayerElemNet.Tiles[ nExplodeKey ];
			if ( tileNet != null )
			{
				effTile = tileNet;
			}
			Tile tileNetterrain = layerElemTerranNet.Tiles[nExplodeKey];
			if ( tileNetterrain != null )
			{
				effTile = tileNetterrain;
			}
			
			ParticleEffectObj.CreateAndShow( effTile, enumParticleEffectType.EnumPSEffectType_BOMBT2);
		}
		
		// 武光道具使用
		// 使用方块道具
		public static void useProp5( Tile proptile, Tile targettile )
		{
			if ( targettile.m_bIsNeedRemove )
			{
				return;
			}
			targettile.m_bUsedProp5Flag = true;
			targettile.m_bUseProp5Complete = false;
			useProp5Effect( proptile, targettile );
		}

        /// <summary>
        /// Lightning parented under the effect folder and removed after m_fProp5Time + 0.2 s.
        /// </summary>
        public static void useProp5Effect(Tile proptile, Tile targettile)
        {
            LightningBolt bol = LightningBolt.CreateAndShow(proptile, targettile, LevelDataMapUtil.instance.m_objEffectDir.transform);
            bol.delayRemoveEffect(m_fProp5Time + 0.2f);
        }
        
		// 根据逻辑和随机得到 类型和 地格列表, 根据地格的key规则，再搞出地格
        public static string getRandomBaseElemTag()
        {
            TileLayer layerElem = getLayerByName("elem");
            // The loop runs to nCount inclusive, so all MapSize.x * MapSize.y cells are scanned,
            // 81 for a 9 by 9 map.
            int nCount = (int)(m_tileMapInstance.MapSize.x * m_tileMapInstance.MapSize.y - 1);
            string strMaxType = string.Empty;
            int nCurTestCount = 0;
            while ( true )
            { 
                nCurTestCount ++;
                // Integer draw 0 to 5, giving tags elem1 to elem6.
                int nRandom = Random.Range( 0, 6 );
                string strTag = string.Format("elem{0}", nRandom + 1);
                int nRealCount = 0;
                for (int i = 0; i <= nCount; i++)
                {
                    Tile elemTile = layerElem.Tiles[i];
                    if (elemTile == null)
                    {
                        continue;
                    }

                    if (elemTile.tag == strTag && isTileFishTargetEnable( elemTile ) )
					{
						++ nRealCount;
						strMaxType = strTag;
						if ( nRealCount > 3 )
						{
							return strTag;
						}
					}
                }
                if ( nCurTestCount >= 10 )
                {
                    break;
                }
            }
            return strMaxType;
        }

		/// <summary>
		/// Fires the piece without the immediate-removal flag.
		/// </summary>
		public static void useProp(Tile proptile)
		{
			useProp( proptile, false );
		}


		// 递归使用道具
		public static void useProp(Tile proptile, bool bImmediately)
		{
            if ( proptile == null )
            {
				return;
            }
            if ( !proptile.m_bStableFlag )
            {	
				return;
            }
            proptile.m_bStableFlag = false;
			int nRow = proptile.m_nRow;
            int nCol = proptile.m_nCol;           
			int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			
            TileLayer layerElem = getLayerByName("elem");
			TileLayer tileLayerCoc = getLayerByName("coc");
			TileLayer tileLayerIce = getLayerByName("ice");
			TileLayer tileLayerNet = getLayerByName("net");
			TileLayer tileLayerNetterrain = getLayerByName("netTerrain");
			TileLayer tileLayerTran = getLayerByName("trans");
			TileLayer tileLayerCookie = getLayerByName( "cookie" );

            int startX = m_tileMapInstance.getSubBoardStartX();
            int startY = m_tileMapInstance.getSubBoardStartY();
            int endX = m_tileMapInstance.getSubBoardEndX();
            int endY = m_tileMapInstance.getSubBoardEndY();
			List< Tile > propTiles = new List<Tile>();
			switch( proptile.m_enumPropType )
			{
				case enumPROPTYPE.PropType_5:
					// Color bomb: its type is cleared at once, so the guard and later scans treat
					// it as plain.
					m_tileMapInstance.m_bSwapProp5AndBaseElem = true;
					AudioManager.instance.PlayElectricSound();
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
					CookieLog.Log("--- case enumPROPTYPE.PropType_5 ---");
					m_tileMapInstance.m_bGridStableFlag = false;
					m_tileMapInstance.m_bCheckUseProp5 = true;
					// Color choice: a random base color, overridden by the tag's prefix before
					// "_bottle", or by the whole tag when it has no underscore. Example:
					// "elem3_bottle" gives "elem3", "elem4" gives "elem4", and "elem_5" keeps the
					// random color.
					string strElemtag = getRandomBaseElemTag();
					int n = proptile.m_strTag.IndexOf("_bottle");
					if ( n != -1 ) {
						strElemtag = proptile.m_strTag.Substring(0, n);
					}
					else
					{
						n = proptile.m_strTag.IndexOf('_');
						if ( n == -1 )
						{
							strElemtag = proptile.m_strTag;
						}
					}
					for( int j = startY; j < endY ; j++ )
					{
						 for( int i = startX; i < endX ; i++ )
						 {
							int nGridKey = (int)(m_tileMapInstance.MapSize.x * j + i);
							Tile curELemtile = layerElem.Tiles[nGridKey];
							if ( curELemtile == null )
							{
								continue;
							}
							// Substring match, so "elem2" also selects "elem2_4V" and other pieces
							// of that color. Pieces under cookie, coc or trans, pieces already
							// marked and PropType_2T pieces are skipped.
							if ( curELemtile.m_strTag.Contains( strElemtag ) )
							{
								Tile tileCookie = tileLayerCookie.Tiles[ nGridKey ];
								if(tileCookie != null)
								{
									continue;
								}
								Tile tileCoc = tileLayerCoc.Tiles[nGridKey];
								if (tileCoc != null)
								{
									continue;
								}

								Tile tileTran = tileLayerTran.Tiles[nGridKey];
								if (tileTran != null)
								{
									continue;
								}
								
								if ( curELemtile.m_bIsNeedRemove )
								{
									continue;
								}
								if ( curELemtile.m_enumPropType == enumPROPTYPE.PropType_2T )
								{
									continue;
								}
								useProp5( proptile, curELemtile );
								SodaJamUtil.checkProp5TargetJamEnable( proptile, proptile, curELemtile );
							}
						 }
					}
					
					enumParticleEffectType bombType2 = enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY;
					ParticleEffectObj curParticleEffectObj = ParticleEffectObj.CreateAndShow( proptile, bombType2 );		
					// Keeps the bomb unstable until TileMap.delaySetElemStableFlag runs after
					// m_fProp5Time.
					proptile.m_bStableFlag = false;
					m_tileMapInstance.delaySetElemStableFlag( m_fProp5Time, proptile);

					// Remove type 3 makes the bomb's own removal hit coc and trans neighbors.
					proptile.m_nRemoveType = 3;
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
					LTDescr pScaleSmall = LeanTween.scale( proptile.gameObject, new Vector3(1.1f, 1.1f, 1), m_fProp5Time + 0.1f );
					pScaleSmall.setOnComplete(
						m_tileMapInstance.removeProp5
					).setOnCompleteParam( proptile.gameObject );	
                    
					break;
				// 3 by 3 bomb around the piece, clipped to the sub-board. The center is the bomb
				// itself, which is hit like a plain piece because its type is still PropType_T.
				case enumPROPTYPE.PropType_T:
					AudioManager.instance.PlayBombSound();
					proptile.m_bPlayDelElemEffect = false;
					proptile.m_bStableFlag = true;
					SodaJamUtil.checkJamGridPropT( nKey, 3 );
                    useEffect(proptile, enumParticleEffectType.EnumPSEffectType_EFFECT_BOMB);
					for ( int i = -1; i <= 1; i++ )
					{
						int nRow1 = nRow + i;
						if ( nRow1 < startY || nRow1 > endY - 1 )
						{
							continue;
						}
						for ( int j = -1; j <= 1; j++ )
						{
							int nCol1 = nCol + j;
							if ( nCol1 < startX || nCol1 > endX - 1 )
							{
								continue;
							}
							int nKey1 = (int)(m_tileMapInstance.MapSize.x * nRow1 + nCol1);
							Tile elemTile = layerElem.Tiles[ nKey1 ];
							if ( elemTile != null )
							{
								if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
								{
									if ( elemTile.m_enumPropType == enumPROPTYPE.PropType_2T )
									{
										continue;
									}
									if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_T )
									{
										propTiles.Add( elemTile );
										continue;
									}
								}
								elemTile.m_nRemoveType = 3; // 当处理大炸弹四向的时候 炸弹还没有被消除，所以不可以再触发炸弹了
							}
							
							// Empty cells in the blast are hit too, so covers on them take damage.
							useRemovePropInKey( nKey1,  bImmediately);
						}
					}
					
					break;
				// Vertical line: first from the piece's row down to the sub-board's first row,
				// then from the row above it up to the last row. Each direction stops after
				// hitting a no-net pretzel cell.
				case enumPROPTYPE.PropType_4V:
					AudioManager.instance.PlayLineBlastSound();
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    useEffect(proptile, enumParticleEffectType.EnumPSEffectType_EFFECT4V);
					proptile.m_bStableFlag = true;

					SodaJamUtil.checkJamGridProp4V( nKey);
					for ( int j = nRow; j >= startY; j-- )
					{
						int nKey2 = (int)(m_tileMapInstance.MapSize.x * j + nCol);
						bool bNoNetPretzelFlag = SodaPretzelUtil.isNoNetPretzelKey( nKey2 );
						Tile elemTile = layerElem.Tiles[ nKey2 ];
						if ( elemTile != null )
						{
							if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
							{
								if ( elemTile.m_enumPropType == enumPROPTYPE.PropType_2T )
								{
									continue;
								}
								if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_4V )
								{
									propTiles.Add( elemTile );
									continue;
								}
							}
							elemTile.m_nRemoveType = 3; // 当处理大炸弹四向的时候 炸弹还没有被消除，所以不可以再触发炸弹了
						}
						
						useRemovePropInKey( nKey2, bImmediately );
						if ( bNoNetPretzelFlag )
						{
							break;
						}
					}
					
					for ( int i = nRow + 1; i < endY; i++ )
					{
						int nKey2 = (int)(m_tileMapInstance.MapSize.x * i + nCol);
						bool bNoNetPretzelFlag = SodaPretzelUtil.isNoNetPretzelKey( nKey2 );
						Tile elemTile = layerElem.Tiles[ nKey2 ];
						if ( elemTile != null )
						{
							if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
							{
								if ( elemTile.m_enumPropType == enumPROPTYPE.PropType_2T )
								{
									continue;
								}
								if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_4V )
								{
									propTiles.Add( elemTile );
									continue;
								}
							}
							elemTile.m_nRemoveType = 3; // 当处理大炸弹四向的时候 炸弹还没有被消除，所以不可以再触发炸弹了
						}
						
						useRemovePropInKey( nKey2, bImmediately );
						if ( bNoNetPretzelFlag )
						{
							break;
						}
					}
					break;
				// Horizontal line with the same rules as the vertical one: left to the sub-board
				// edge, then right, each direction stopping after a no-net pretzel.
				case enumPROPTYPE.PropType_4H:
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
					AudioManager.instance.PlayLineBlastSound();
                    useEffect(proptile, enumParticleEffectType.EnumPSEffectType_EFFECT4H);
					proptile.m_bStableFlag = true;

					
					SodaJamUtil.checkJamGridProp4H( nKey);
					
					for ( int j = nCol; j >= startX; j-- )
					{
						int nKey2 = (int)(m_tileMapInstance.MapSize.x * nRow + j);
						bool bNoNetPretzelFlag = SodaPretzelUtil.isNoNetPretzelKey( nKey2 );
						Tile elemTile = layerElem.Tiles[ nKey2 ];
						if ( elemTile != null )
						{
							if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
							{
								if ( elemTile.m_enumPropType == enumPROPTYPE.PropType_2T )
								{
									continue;
								}
								if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_4H )
								{
									propTiles.Add( elemTile );
									continue;
								}
							}
							elemTile.m_nRemoveType = 3; // 当处理大炸弹四向的时候 炸弹还没有被消除，所以不可以再触发炸弹了
						}
						
						useRemovePropInKey( nKey2, bImmediately );
						if ( bNoNetPretzelFlag )
						{
							break;
						}
					}
					
					for ( int i = nCol + 1; i < endX; i++ )
					{
						int nKey2 = (int)(m_tileMapInstance.MapSize.x * nRow + i);
						bool bNoNetPretzelFlag = SodaPretzelUtil.isNoNetPretzelKey( nKey2 );
						Tile elemTile = layerElem.Tiles[ nKey2 ];
						if ( elemTile != null )
						{
							if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
							{
								if ( elemTile.m_enumPropType == enumPROPTYPE.PropType_2T )
								{
									continue;
								}
								if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_4H )
								{
									propTiles.Add( elemTile );
									continue;
								}
							}
							elemTile.m_nRemoveType = 3; // 当处理大炸弹四向的时候 炸弹还没有被消除，所以不可以再触发炸弹了
						}
						
						useRemovePropInKey( nKey2, bImmediately );
						if ( bNoNetPretzelFlag )
						{
							break;
						}
					}
					break;
				
				// A fish that can infect jam carries jam on its flight.
				case enumPROPTYPE.PropType_FISH:
					if ( !proptile.m_bJamBeeFlag )
					{
                        bool bCanInfectJamFlag = SodaJamUtil.isCanInfectJamGrid( nKey );
                        if ( bCanInfectJamFlag )
                        {
						    proptile.m_bJamBeeFlag = true;
                        }
					}
					
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    // An "elem7" fish is removed as a plain piece and replaced by a new
                    // "honeycomb_bee" flyer off the grid at its position; the method returns here.
                    if (proptile.m_strTag == "elem7" && proptile.isCanMove())
					{
                        bool bCanInfectJamFlag = SodaJamUtil.isCanInfectJamGrid(nKey);
                        proptile.m_bStableFlag = true;
                        useRemovePropInKey( nKey, bImmediately );
						string strFishTag = "honeycomb_bee";
						Tile fishTile = getTileByTag( strFishTag );
						fishTile.m_bGridElemFlag = false;
						fishTile.gameObject.transform.position = proptile.gameObject.transform.position;
						if ( bCanInfectJamFlag )
						{
							fishTile.m_bJamBeeFlag = true;
						}
                        useFish(fishTile);
                        return;
                    }
					else if (proptile.isCanMove())
					{
						useFish( proptile );
					}
					
                    break;
				// Big bomb with radius 1, or 2 after a two-bomb swap, giving 3 by 3 or 5 by 5
				// clipped to the sub-board. The center is hit first, and other PropType_2T pieces
				// are left alone.
				case enumPROPTYPE.PropType_2T:
                    useEffect(proptile, enumParticleEffectType.EnumPSEffectType_EFFECT_BOMB);
					AudioManager.instance.PlayBombSound();
					proptile.m_bPlayDelElemEffect = false;
					string strElemTag = proptile.tag;
					proptile.m_bStableFlag = true;
					proptile.m_enumPropType = enumPROPTYPE.PropType_NULL; // 位置大牌有经过两种，或者两个TNT相邻,所以要把类型改了，否则会无限循环了

                    int nRemoveArea = 3;
					if ( proptile.m_bSwap2BombFlag )
					{
                        nRemoveArea = 5;
					}
					SodaJamUtil.checkJamGridPropT( nKey, nRemoveArea );
					
					
                    // The piece's own cell is hit before the area loop, which skips the center.
                    useRemovePropInKey( nKey, bImmediately );

                    int nRemoveArea2 = 1;
					if ( proptile.m_bSwap2BombFlag )
					{
						nRemoveArea2 = 2;
					}
                    for (int i = -nRemoveArea2; i <= nRemoveArea2; i++)
                    {
                        int nRow1 = nRow + i;
                        if (nRow1 < startY || nRow1 > endY - 1)
                        {
                            continue;
                        }
                        for (int j = -nRemoveArea2; j <= nRemoveArea2; j++)
                        {
                            int nCol1 = nCol + j;
                            if (nCol1 < startX || nCol1 > endX - 1)
                            {
                                continue;
                            }
                            if (j == 0 && i == 0)
							{
								continue;
							}
                            int nKey1 = (int)(m_tileMapInstance.MapSize.x * nRow1 + nCol1);
                            Tile elemTile = layerElem.Tiles[nKey1];
                            if (elemTile != null)
                            {
                                if (elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL)
                                {
									if ( elemTile.m_enumPropType == enumPROPTYPE.PropType_2T )
									{
										continue;
									}
                                    if (elemTile.m_enumPropType != enumPROPTYPE.PropType_2T)
                                    {
										
                                        propTiles.Add(elemTile);
                                        continue;
                                    }
                                }
                                elemTile.m_nRemoveType = 3; // 当处理大炸弹四向的时候 炸弹还没有被消除，所以不可以再触发炸弹了
                            }
                            useRemovePropInKey(nKey1, bImmediately);
                        }
                    }
                 
					break;

				
				default:
					break;
			}
			
			
			// Fires the collected pieces. Pieces already marked are skipped, and a piece under
			// net, netTerrain, trans or cookie only hits that cover. A color bomb is registered
			// once with its effects; any other piece is fired recursively, a bomb being marked for
			// removal first.
			for ( int i = 0; i < propTiles.Count; i++ )
			{
				Tile curTile = propTiles[i];
                if (curTile.m_bIsNeedRemove)
                {
                    continue;
                }
				int KeyEx = (int)(m_tileMapInstance.MapSize.x * curTile.m_nRow + curTile.m_nCol);
				
                if (tileLayerNet.Tiles[KeyEx] != null || tileLayerNetterrain.Tiles[KeyEx] != null || tileLayerTran.Tiles[KeyEx] != null  || tileLayerCookie.Tiles[KeyEx] != null )
                {
					useRemovePropInKey( KeyEx, bImmediately );
                }
                else
                {
					if ( curTile != null && curTile.isCanMoveProp() && curTile.m_strTag.Contains( "_5" ) )
					{
						bool bHasCheck = m_tileMapInstance.m_listActiveProp5s.Contains( curTile );
						if ( bHasCheck )
						{
							continue;
						}
						m_tileMapInstance.m_listActiveProp5s.Add( curTile );
						ParticleEffectObj.CreateAndShow( curTile, enumParticleEffectType.EnumPSEffectType_BOMBT2 );
						ParticleEffectObj.CreateAndShow( curTile, enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY );
					}
					else
					{
						if ( curTile.m_enumPropType == enumPROPTYPE.PropType_T )
						{
							markTileNeedRemove( ref curTile );
						}
	                    useProp( curTile, bImmediately );
					}
                }
			}
			
		}

        // 获取指定层在子棋盘内所有可用的方块
        public static void getAllTilesByLayerName(string strLayerName, out List<Tile> tiles)
        {
            tiles = new List<Tile>();
            tiles.Clear();

            TileLayer layer = getLayerByName(strLayerName);
            if (layer == null)
            {
                return;
            }

			TileLayer layerElem = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			for (int i = startX; i < endX; i++)
			{
				for (int j = startY; j < endY; j++)
				{
                    int nKey = (int)(TileMap.GetInstance().MapSize.x * j + i);
					Tile elemTile = layerElem.Tiles[nKey];
					if ( elemTile != null && ( elemTile.m_bStableFlag == false ) ) 
					{
						continue;
					}
                    Tile tile = layer.Tiles[nKey];
                    if (tile != null && !tile.m_strTag.Contains( "nut" ) && !tile.m_strTag.Contains( "rainbowcake" ) )
                    {
                        tiles.Add(tile);
                    }
				}
			}
        }
		
		// 按照距离自定的规则 排生鱼的攻击列表
		private static void sortFishTargetList( ref Tile fishProp, ref List<Tile> tiles )
		{
			Vector2 posFishProp = fishProp.transform.position;
			int nMaxCount = tiles.Count;
			for (int i = 0; i < nMaxCount; i++)
			{
				Vector2 posTile = tiles[i].transform.position;
				float fDis = Vector2.Distance( posFishProp, posTile );
				float fRandom = Random.Range(-fDis/2, fDis/2);
				fDis += fRandom;
				tiles[i].m_fSortValue = fDis;
			}
			tiles.Sort( 
				( p1, p2 ) => 
				{
                    int nResult = p2.m_fSortValue.CompareTo(p1.m_fSortValue);
					if ( nResult == 0 )
					{
						nResult = p2.m_nCol.CompareTo( p1.m_nCol );
						if ( nResult == 0 )
						{
							nResult = p2.m_nRow.CompareTo( p1.m_nRow );
						}
					}
					return nResult;
				}
			);
		}
		
		// 寻找当前方向的绳子，points上的范围在空白网格上不一定有相应的值，所以需要遍历搞出来
		public static void getDirStartEndIndex(string strDirTag, out int nStartIndex, out int nEndIndex, out int nRopeIndex )
		{		
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			nStartIndex = -1;
			nEndIndex = -1;
			nRopeIndex = -1;
            TileLayer tileLayerPoints = getLayerByName("nutInfo");
			if ( tileLayerPoints == null )
			{
				return;
			}
			List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[strDirTag];
			int nCount = tiles.Count;
			for (int i = 0; i < nCount; i++)
			{
                int row = tiles[i].m_nRow;
                int col = tiles[i].m_nCol;
				bool bStart1 = row >= startY && row < endY;
				bool bStart2 = col >= startX && col < endX;

				// 排除那些不在网格里面的值,因为都是在棋盘半圆内取值的时候
				if ( bStart1 && bStart2 )
				{
					if ( nStartIndex == -1 )
					{
						nStartIndex = i;
					}
					nEndIndex = i;
				}
                int nKey = (int)(m_tileMapInstance.MapSize.x * row + col);
                Tile ropeTile = tileLayerPoints.Tiles[nKey];
				if ( ropeTile != null )
				{
					nRopeIndex = i;
				}
			}
		}
		
		// 按照规则取 coc,ice,net,trans,cookie,elem等方块,优先给nut磁石取方块
		public static bool selectRandomTile_nutRow( out Tile tile )
		{
            TileLayer tileLayerElem = getLayerByName("elem");
            TileLayer tileLayerCookie = getLayerByName("cookie");
            TileLayer tileLayerCoc = getLayerByName("coc");
            TileLayer tileLayerTran = getLayerByName("trans");
            TileLayer tileLayerNet = getLayerByName("net");
            List<Tile> tiles;
            getAllTilesByLayerName("elem", out tiles);
            int maxCount = tiles.Count;
			for (int i = 0; i < maxCount; i++)
			{
				tile = tiles[i];
				if ( isTileFishTargetEnable( tile ) )
				{
					bool bSodaFlag = isSodaFull();
					if ( tile.m_strTag.Contains("_bottle") && !bSodaFlag )
					{
						return true;
					}
				}
			}
			bool bTargetFlag = false;
			bTargetFlag = LevelDataMapUtil.instance.isTargetType( "nut1" );
			if ( bTargetFlag )
				{ // 先处理磁石和水
					int startX = m_tileMapInstance.getSubBoardStartX();
					int startY = m_tileMapInstance.getSubBoardStartY();
					int endX = m_tileMapInstance.getSubBoardEndX();
					int endY = m_tileMapInstance.getSubBoardEndY();

					List<Grid> listGrids = new List<Grid>();
					// Rows from the top down; only the leftmost movable nut in each row is taken.
					for (int y = endY - 1; y >= startY; y--)
					{
						for (int x = startX; x < endX; x++)
						{

							int nKey = (int)(m_tileMapInstance.MapSize.x * y + x);
							Tile tileElem = tileLayerElem.Tiles[nKey];
							if (tileElem == null )
							{
								continue;
							}
							if (!tileElem.m_strTag.Contains( "nut" ) || !tileElem.isCanMove() )
							{
								continue;
							}

							Grid gridIndex = new Grid(y, x);
							listGrids.Add( gridIndex );
							break;
						}
					}
					List<Tile> playCrystalTiles = new List<Tile>();

					maxCount = listGrids.Count;
					for (int i = 0; i < maxCount; i++)
					{
						int nRow = listGrids[i].nRow;
						int nCol = listGrids[i].nCol;
						int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
						bool bWaterFlag = SwapCookieUtil.isWaterKey( nKey );
						// Water paths run in reverse, so the walk steps one index down instead of
						// up.
						int nAddValue = 1;
						if ( bWaterFlag )
						{
							nAddValue = -1;
						}
						string strDirTag = getDirTagByGrid(nRow, nCol);
						List<Tile> tiles2 = m_tileMapInstance.m_dictTilesDir[strDirTag];
						int nDirIndex = getDirIndex( nRow, nCol );
						int nStartIndex = 0;
						int nEndIndex = 0;
						int nRopeIndex = -1;
						// 确定磁石所在的路径，确保该路径至少有一个绳子元素，否则连绳子都不会有 ，何谈磁石吸收呢？
						getDirStartEndIndex( strDirTag, out nStartIndex, out nEndIndex, out nRopeIndex );
						// The walk may not pass the rope. Example: path indices 2 to 9 inside the
						// board with the rope at 6 mean a land nut walks up to index 6 and a water
						// nut down to index 6.
						int nNutStartLimit = nStartIndex;
						if ( nRopeIndex > nStartIndex )
						{
							nNutStartLimit = nRopeIndex;
						}
                        int nNutEndLimit = nEndIndex;
						if ( nRopeIndex > 0 && nRopeIndex < nEndIndex )
						{
							nNutEndLimit = nRopeIndex;
						}
						int nRandomIndex2 = nDirIndex + nAddValue;
						while ( true )
						{
							int nIndex2 = 0;
                            bool bWaterInLimit = bWaterFlag && nRandomIndex2 >= nNutStartLimit;
                            bool bNormalInLimit = (!bWaterFlag) && nRandomIndex2 <= nNutEndLimit;
							if ( bWaterInLimit || bNormalInLimit )
							{
								int nRow2 = tiles2[nRandomIndex2].m_nRow;
								int nCol2 = tiles2[nRandomIndex2].m_nCol;
								nIndex2 = (int)(m_tileMapInstance.MapSize.x * nRow2 + nCol2);
							}
							else
							{
								break;
							}
							Tile tileNet = tileLayerNet.Tiles[nIndex2];
							if (tileNet != null && isTileFishTargetEnable( tileNet ) )
							{
								tile = tileNet;
								return true;
							}

							Tile tileCookie = tileLayerCookie.Tiles[nIndex2];
							if (tileCookie != null && isTileFishTargetEnable( tileCookie ) )
							{
								tile = tileCookie;
								return true;
							}
							
							Tile tileCoc = tileLayerCoc.Tiles[nIndex2];
							if (tileCoc != null && isTileFishTargetEnable( tileCoc ) )
							{
								tile = tileCoc;
								return true;
							}

							Tile tileTran = tileLayerTran.Tiles[nIndex2];
							if (tileTran != null && isTileFishTargetEnable( tileTran ) )
							{
								tile = tileTran;
								return true;
							}
							
							Tile elemTile = tileLayerElem.Tiles[nIndex2];
							if (elemTile != null && isTileFishTargetEnable( elemTile ) )
							{
								playCrystalTiles.Add( elemTile );
							}

							nRandomIndex2 = nRandomIndex2 + nAddValue;
						}
					}
					int nEndIndex2 = playCrystalTiles.Count;
					if ( nEndIndex2 > 0 )
					{
						int nRandom = Random.Range(0, nEndIndex2);
						tile = playCrystalTiles[nRandom];
						return true;
					}
				}
			tile = null;
			return false;
		}
		
		// 风车道具使用中，获取风车子弹的目标
		public static enumTILETYPE fishSelectRandomTile( ref Tile fishProp, ref Vector3 posTarget, bool bSelJamGrid )
		{
			Tile tile = null;
			enumTILETYPE type = enumTILETYPE.TileType_NULL;
			type = selectRandomTile_TargetFirst( ref fishProp, ref tile, ref posTarget, bSelJamGrid );
			// The goal-driven choice may leave the tile null and set posTarget to a cell center,
			// as its jam branch does.
			if ( tile != null )
			{
				posTarget = tile.transform.position;
			}
			if ( type == enumTILETYPE.TileType_NULL )
			{
				type = selectRandomTile( ref tile, ref posTarget );
				if ( tile != null )
				{
					posTarget = tile.transform.position;
				}
			}
			if ( tile != null )
			{
				tile.m_bFishTarget = true;
				tile.m_nRemoveType = 3;
			}
            if (type != enumTILETYPE.TileType_NULL)
            {
                Vector2 gridIndex = SodaUtil.TransformPositionToGridIndex(posTarget);
                int nRow = (int)gridIndex.y;
                int nCol = (int)gridIndex.x;
                int nKey = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol);
                TileLayer layerDir = getLayerByName("dir");
                Tile tileDir = layerDir.Tiles[nKey];
                tileDir.m_bFishTarget = true;
            }
            else
            {
                CookieLog.Log("---- fishSelectRandomTile == null ----error!!!---error!!---" );
                posTarget = fishProp.transform.position;
            }

			return type;
		}
		
		/// <summary>
		/// True when the dir tile, or any tile in the elem, coc, ice, net, netTerrain, trans or
		/// cookie layer at the key, is flagged as a target. Bubble and jam count only when both of
		/// those layers exist. A dir tile must exist at the key.
		/// </summary>
		public static bool isFishTargetGrid( int nkey )
		{
            TileLayer layerElem = getLayerByName("elem");
			TileLayer tileLayer1 = getLayerByName("coc");
			TileLayer tileLayer2 = getLayerByName("ice");
			TileLayer tileLayer3 = getLayerByName("net");
			TileLayer tileLayer4 = getLayerByName("netTerrain");
			TileLayer tileLayer5 = getLayerByName("trans");
			TileLayer tileLayer6 = getLayerByName("cookie");
			TileLayer tileLayer7 = getLayerByName("bubble");
			TileLayer tileLayer8 = getLayerByName("jam");
            TileLayer tileLayer9 = getLayerByName("dir");
			
			Tile d2 = tileLayer9.Tiles[nkey];
			if ( d2.m_bFishTarget )
			{
				return true;
			}

			Tile t = layerElem.Tiles[nkey];
			if (t != null)
			{
				if (t.m_bFishTarget)
				{
					return true;
				}
			}

			Tile t1 = tileLayer1.Tiles[nkey];
			if (t1 != null)
			{
				if (t1.m_bFishTarget)
				{
					return true;
				}
			}
			
			Tile t2 = tileLayer2.Tiles[nkey];
			if (t2 != null)
			{
				if (t2.m_bFishTarget)
				{
					return true;
				}
			}
			
			Tile t3 = tileLayer3.Tiles[nkey];
			if (t3 != null)
			{
				if (t3.m_bFishTarget)
				{
					return true;
				}
			}
			
			Tile t4 = tileLayer4.Tiles[nkey];
			if (t4 != null)
			{
				if (t4.m_bFishTarget)
				{
					return true;
				}
			}
			
			Tile t5 = tileLayer5.Tiles[nkey];
			if (t5 != null)
			{
				if (t5.m_bFishTarget)
				{
					return true;
				}
			}
			Tile t6 = tileLayer6.Tiles[nkey];
			if (t6 != null)
			{
				if (t6.m_bFishTarget)
				{
					return true;
				}
			}

            if ( tileLayer7 != null && tileLayer8 != null )
			{
				Tile t7 = tileLayer7.Tiles[nkey];
				if (t7 != null)
				{
					if (t7.m_bFishTarget)
					{
						return true;
					}
				}
				
				Tile t8 = tileLayer8.Tiles[nkey];
				if (t8 != null)
				{
					if (t8.m_bFishTarget)
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// True when the dir tile at the key is not yet reserved.
		/// </summary>
		private static bool isFishTargetEnableKey( int nkey )
		{
            TileLayer layerElem = getLayerByName("dir");
			Tile t = layerElem.Tiles[nkey];
			bool bFlag = t.m_bFishTarget;
			return !bFlag;
		}

		/// <summary>
		/// A tile is a valid target only when it is not marked, not waiting for bottle removal,
		/// stable, done with a prop move and not hit by a color bomb. Its cell must not be
		/// reserved, and it must not be a nut, a rainbowcake or a PropType_2T piece with "_T" in
		/// its tag. The key uses the width of LevelDataMapUtil's current map.
		/// </summary>
		public static bool isTileFishTargetEnable( Tile tile )
		{
			if ( tile.m_bIsNeedRemove )
			{
				return false;
			}
			if ( tile.m_bWaitingRemoveBottle )
			{
				return false;
			}
			if ( tile.m_bStableFlag == false )
			{
				return false;
			}
			if ( tile.m_bMovePropElemComplete == false )
			{
				return false;
			}
			if ( tile.m_bUsedProp5Flag )
			{
				return false;
			}
			int nKey = (int)(LevelDataMapUtil.instance.m_curTileMap.MapSize.x * tile.m_nRow + tile.m_nCol);
			if ( isFishTargetGrid( nKey ) )
			{
				return false;
			}
			if ( tile.m_strTag.Contains("nut") )
			{
				return false;
			}
			if ( tile.m_strTag.Contains("rainbowcake") )
			{
				return false;
			}
			if ( tile.m_strTag.Contains("_T") && tile.m_enumPropType == enumPROPTYPE.PropType_2T )
			{
				return false;
			}
			return true;
		}
		
		// 带锁的，地格，锁叶，通一选取一个方式即可,加载选取道具到该方式，这里相当于优先判定道具，什么废话这不是默认的规则么
		public static enumTILETYPE selectRandomTile_TargetFirst( ref Tile fishProp, ref Tile tile, ref Vector3 posTarget, bool bSelJamGrid)
		{
            tile = null;
			int nLevelID = LevelDataMapUtil.instance.m_nLevelID;
			List<Tile> tiles;
			bool bTargetFlag = false;

			bTargetFlag = LevelDataMapUtil.instance.isTargetType( "nut1" );
			if ( bTargetFlag == true )
			{
				bool bNutFlag = selectRandomTile_nutRow( out tile );
				if ( bNutFlag )
				{
			        return enumTILETYPE.TileType_ELEM;
				}
			}

			bTargetFlag = LevelDataMapUtil.instance.isTargetType( "net" );
			int nMaxCount = 0;
			if ( bTargetFlag == true )
			{
				getAllTilesByLayerName("net", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
				nMaxCount = tiles.Count;
				for (int i = 0; i < nMaxCount; i++)
				{
					tile = tiles[i];
					if ( isTileFishTargetEnable( tile ) )
					{
						return enumTILETYPE.TileType_NET;
					}
				}
			}

            bTargetFlag = LevelDataMapUtil.instance.isTargetType("netTerrain");
            if (bTargetFlag == true)
            {
                getAllTilesByLayerName("netTerrain", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
                nMaxCount = tiles.Count;
                for (int i = 0; i < nMaxCount; i++)
                {
                    tile = tiles[i];
                    if (isTileFishTargetEnable(tile))
                    {
                        return enumTILETYPE.TileType_NETTERRAIN;
                    }
                }
            }

            bTargetFlag = LevelDataMapUtil.instance.isTargetType("coc1");
            bool bTagetFlag2 = LevelDataMapUtil.instance.isTargetType("blackcoc");
            if (bTargetFlag == true || bTagetFlag2 == true)
            {
                getAllTilesByLayerName("coc", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
                nMaxCount = tiles.Count;
                for (int i = 0; i < nMaxCount; i++)
                {
                    tile = tiles[i];
                    if (isTileFishTargetEnable(tile))
                    {
                        return enumTILETYPE.TileType_COC;
                    }
                }
            }

            bTargetFlag = LevelDataMapUtil.instance.isTargetType("cookie1");
            if (bTargetFlag == true)
            {
                getAllTilesByLayerName("cookie", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
                nMaxCount = tiles.Count;
                for (int i = 0; i < nMaxCount; i++)
                {
                    tile = tiles[i];
                    if (isTileFishTargetEnable(tile))
                    {
                        return enumTILETYPE.TileType_COOKIE;
                    }
                }
            }

            bTargetFlag = LevelDataMapUtil.instance.isTargetType("ice1");
            if (bTargetFlag == true)
            {
                getAllTilesByLayerName("ice", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
                nMaxCount = tiles.Count;
                for (int i = 0; i < nMaxCount; i++)
                {
                    tile = tiles[i];
                    if (isTileFishTargetEnable(tile))
                    {
                        return enumTILETYPE.TileType_ICE;
                    }
                }
            }

			bTargetFlag = LevelTargetInfoLoader.getInstance().hasElemLayerTarget( nLevelID );
			bool bTargetFlag2Pre = LevelDataMapUtil.instance.isTargetType("balloon");
			if ( bTargetFlag == true || bTargetFlag2Pre )
			{
				getAllTilesByLayerName("elem", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
				nMaxCount = tiles.Count;
				for (int i = 0; i < nMaxCount; i++)
				{
					tile = tiles[i];
					if ( isTileFishTargetEnable( tile ) )
					{
						// Only elems whose own tag is a level goal are taken here.
						bool bTargetFlag2 = LevelDataMapUtil.instance.isTargetType( tile.m_strTag );
						if ( bTargetFlag2 == true )
						{
							return enumTILETYPE.TileType_ELEM;
						}
					}
				}
			}

            bTargetFlag = LevelDataMapUtil.instance.isTargetType("trans1");
            if (bTargetFlag == true)
            {
                getAllTilesByLayerName("trans", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
                nMaxCount = tiles.Count;
                for (int i = 0; i < nMaxCount; i++)
                {
                    tile = tiles[i];
                    if (isTileFishTargetEnable(tile))
                    {
                        return enumTILETYPE.TileType_TRANCE;
                    }
                }
            }

            bTargetFlag = LevelDataMapUtil.instance.isTargetType("bubble");
            if (bTargetFlag == true)
            {
                getAllTilesByLayerName("bubble", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
                nMaxCount = tiles.Count;
                for (int i = 0; i < nMaxCount; i++)
                {
                    tile = tiles[i];
                    if (isTileFishTargetEnable(tile))
                    {
                        return enumTILETYPE.TileType_BUBBLE;
                    }
                }
            }
			
			// Jam levels: with bSelJamGrid a jam cell is wanted; otherwise a jam-carrying flyer
			// wants a cell where jam can grow. Valid elems are tried first. Then any unreserved
			// sub-board cell may be chosen, returned as a position with a null tile and its dir
			// tile reserved here.
			bool bJamLevel = LevelTargetInfoLoader.getInstance().isJamLevel( nLevelID );
			if ( bJamLevel )
			{
				getAllTilesByLayerName("elem", out tiles);
				sortFishTargetList( ref fishProp, ref tiles );
				nMaxCount = tiles.Count;
				for (int i = 0; i < nMaxCount; i++)
				{
					tile = tiles[i];
					if ( isTileFishTargetEnable( tile ) )
					{
						int nKey = (int)(TileMap.GetInstance().MapSize.x * tile.m_nRow + tile.m_nCol);
						bool bIsJamFlag = false;
                        if (bSelJamGrid)
                        {
						    bIsJamFlag = SodaJamUtil.isJamGrid(nKey);
                            if (bIsJamFlag)
                            {
						    	return enumTILETYPE.TileType_ELEM;
                            }
                        }
                        else if (fishProp.m_bJamBeeFlag)
                        {
                            bIsJamFlag = SodaJamUtil.isCanGrowJam(nKey);
                            if (bIsJamFlag)
                            {
						    	return enumTILETYPE.TileType_ELEM;
                            }
                        }
					}
				}
				
				int startX = m_tileMapInstance.getSubBoardStartX();
				int startY = m_tileMapInstance.getSubBoardStartY();
				int endX = m_tileMapInstance.getSubBoardEndX();
				int endY = m_tileMapInstance.getSubBoardEndY();
				TileLayer tileLayerDir = getLayerByName("dir");
				for (int i = startY; i < endY; i++)
				{
					for (int j = startX; j < endX; j++)
					{
						int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
						bool bIsJamFlag = false;
                        bool bIsJamFlag2 = isFishTargetEnableKey( nKey );
                        if (bSelJamGrid && bIsJamFlag2 == true )
                        {
						    bIsJamFlag = SodaJamUtil.isJamGrid(nKey);
                            if (bIsJamFlag)
                            {
						    	tile = null;
						    	posTarget = GetGridIndexPosInWorldSpace( new Vector2( j, i ) );
                                Tile tileDirEx = tileLayerDir.Tiles[nKey];
                                tileDirEx.m_bFishTarget = true;
						    	return enumTILETYPE.TileType_ELEM;
                            }
                        }
                        else if (fishProp.m_bJamBeeFlag)
                        {
                            bIsJamFlag = SodaJamUtil.isCanGrowJam(nKey);
                            if (bIsJamFlag && bIsJamFlag2 == true )
                            {
								tile = null;
						    	posTarget = GetGridIndexPosInWorldSpace( new Vector2( j, i ) );
                                Tile tileDirEx = tileLayerDir.Tiles[nKey];
                                tileDirEx.m_bFishTarget = true;
						    	return enumTILETYPE.TileType_ELEM;
                            }
                        }
					}
				}
			}
            
            getAllTilesByLayerName("elem", out tiles);
            sortFishTargetList( ref fishProp, ref tiles );
            nMaxCount = tiles.Count;
            for (int i = 0; i < nMaxCount; i++)
            {
                tile = tiles[i];
                if (isTileFishTargetEnable(tile) && tile.m_strTag.Contains( "_bottle") )
                {
                    return enumTILETYPE.TileType_ELEM;
                }
            }

            return enumTILETYPE.TileType_NULL;
		}

		// 按照基础规则选出第一个查找出来的可用的方块(既不是不可用，正在使用的等) TileType_MAX
		public static enumTILETYPE selectRandomTile( ref Tile tile, ref Vector3 posTarget )
		{
			List<Tile> tiles;
			getAllTilesByLayerName("netTerrain", out tiles);
			int maxCount = tiles.Count;
			bool bFindFlag = true;
			int nTestCount = 0;
			if (maxCount > 0)
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					// Example with 3 candidates: draws continue while the count is at most 30, so
					// the layer is given up after 31 failed checks.
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_NETTERRAIN;
				}
			}

			bFindFlag = true;
			getAllTilesByLayerName("coc", out tiles);
			maxCount = tiles.Count;
			if (maxCount > 0)
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_COC;
				}
			}

			getAllTilesByLayerName("ice", out tiles);
			bFindFlag = true;
			maxCount = tiles.Count;
			if (maxCount > 0)
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_ICE;
				}
			}

			bFindFlag = true;
			getAllTilesByLayerName("net", out tiles);
			maxCount = tiles.Count;
			if (maxCount > 0)
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_NET;
				}
			}
			
			bFindFlag = true;
			getAllTilesByLayerName("trans", out tiles);
			maxCount = tiles.Count;
			if (maxCount > 0)
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_TRANCE;
				}
			}

			bFindFlag = true;
			getAllTilesByLayerName("cookie", out tiles);
			maxCount = tiles.Count;
			if (maxCount > 0)
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_COOKIE;
				}
			}

		    bFindFlag = true;
		    getAllTilesByLayerName("elem", out tiles);
			maxCount = tiles.Count;
			for (int i = 0; i < maxCount; i++)
			{
				tile = tiles[i];
				if ( isTileFishTargetEnable( tile ) && tile.m_strTag == "pretzel" )
				{
					return enumTILETYPE.TileType_ELEM;
				}
			}
			if ( maxCount > 0 )
			{
				nTestCount = 0;
				do 
				{
					int nRandom = Random.Range(0, maxCount);
					tile = tiles[nRandom];
					if ( nTestCount > 10 * maxCount )
					{
						bFindFlag = false;
						break;
					}
					nTestCount ++;
				} 
				while ( !isTileFishTargetEnable( tile ) );
				if ( bFindFlag )
				{
					return enumTILETYPE.TileType_ELEM;
				}
			}

			tile = null;
			return enumTILETYPE.TileType_NULL;
        }

		/// <summary>
		/// Registers an elem as an active color bomb, with its two effects, when its tag contains
		/// "_5" and isCanMoveProp holds. Returns true only on the first registration, and false
		/// when it is already listed or is not such a piece.
		/// </summary>
		public static bool checkNeedRemoveUFOprop( Tile elem )
		{
			if ( elem != null  && elem.isCanMoveProp() && elem.m_strTag.Contains( "_5" ) )
			{
				bool bHasCheck = m_tileMapInstance.m_listActiveProp5s.Contains( elem );
				if ( bHasCheck )
				{
					return false;
				}
				m_tileMapInstance.m_listActiveProp5s.Add( elem );
				ParticleEffectObj.CreateAndShow( elem, enumParticleEffectType.EnumPSEffectType_BOMBT2 );
				ParticleEffectObj.CreateAndShow( elem, enumParticleEffectType.EnumPSEffectType_PROP5_ENERGY );
				return true;
			}
			return false;
		}

		// 处理一个有东西需要消除的元素
		// 返回一个使用道具的类型，0 正常 ，1，方块 ，2 soda
		public static int dealNeedRemoveElem( int nKey )
		{
			TileLayer layerElem = getLayerByName("elem");
			TileLayer tileLayerTran = getLayerByName("trans");
			bool bSodaFlag = SodaPretzelUtil.isNoNetPretzelKey( nKey );
			Tile elemTile = layerElem.Tiles[ nKey ];
			bool bProp5Flag = checkNeedRemoveUFOprop( elemTile );
			if ( bProp5Flag )
			{
				return 1;
			}
			Tile tileTran = tileLayerTran.Tiles[ nKey ];
			if ( elemTile != null && tileTran == null )
			{
				elemTile.m_nRemoveType = 3;
			}
			
			useRemovePropInKey( nKey, true );
			if ( bSodaFlag )
			{
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// Color-bomb hit that brings in another tile: the replacement is flagged, and the target
		/// gets the lightning and a reference to the replacement.
		/// </summary>
		public static void useProp5ReplaceProp( Tile proptile, Tile targettile, Tile replacetile )
		{
			if ( targettile.m_bIsNeedRemove )
			{
				return;
			}
			replacetile.m_bUsedProp5Flag = true; 
			replacetile.m_bUseProp5Complete = false;
			targettile.m_bUseProp5Complete = false;
			useProp5Effect( proptile, targettile );
			targettile.m_useProp5ReplaceProp = replacetile;
		}

		// 用新的Tile 直接替换老的Tile
		public static void replaceTileSrcToDes( Tile srcTile, ref Tile desTile )
		{
			TileLayer layerElem = getLayerByName("elem");
			string strDirTag = srcTile.m_dirTag; 
			string strTileTag = srcTile.gameObject.tag;
			int nRow = srcTile.m_nRow;
			int nCol = srcTile.m_nCol;
            GameObject srcTileGO = srcTile.gameObject;
			int nGridIndex = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
			UnityEngine.Object.DestroyObject( srcTileGO );
			layerElem.Tiles[nGridIndex] = null;

			desTile.m_nRow = nRow;
			desTile.m_nCol = nCol;
			desTile.m_dirTag = strDirTag;
			Vector2 worldPos = GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
			desTile.gameObject.transform.position = worldPos;
			 
			layerElem.Tiles[nGridIndex] = desTile;
		}

		// 找到点关节 点关节 状态
		public static void getJointInfos( string strLayerName, ref List<JOINTINFO> listJointInfos, bool bBlackCocFlag )
		{
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			// One entry per cell of the whole map, so an entry's index is its key.
			for (int i = 0; i < (int)m_tileMapInstance.MapSize.y; i++)
			{
				for (int j = 0; j < (int)m_tileMapInstance.MapSize.x; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					JOINTINFO tmp = new JOINTINFO();
					tmp.nKey = nKey;
					tmp.nJointValue = 0;
					listJointInfos.Add( tmp );
				}
			}
			TileLayer layerElem = getLayerByName("elem");
			TileLayer tileLayer_ = getLayerByName(strLayerName);
			TileLayer tileLayerTran1 = getLayerByName("trans");
			TileLayer tileLayerNet = getLayerByName("net");
			TileLayer tileLayerTerraNet = getLayerByName("netTerrain");
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile centerTile = tileLayer_.Tiles[nKey];
					if ( centerTile == null )
					{
						continue;
					}
					
					Tile tileTran = tileLayerTran1.Tiles[nKey];
                    if ( tileTran != null )
					{
						continue;
					}
					
					Tile terraTile = tileLayerTerraNet.Tiles[nKey];
					
					if ( strLayerName == "coc" )
					{
						if ( terraTile != null )
						{
							continue;
						}
						if ( bBlackCocFlag )
						{
							if ( centerTile.gameObject.tag != "blackcoc" )
							{
								continue;
							}
						}
						else
						{
							if ( centerTile.gameObject.tag != "coc1" && centerTile.gameObject.tag != "coc2" )
							{
								continue;
							}
						}
					}
					
					int[] nKeyList = new int[4] { -1, -1, -1, -1 };
					if ( j > startX )
					{
						nKeyList[ 0 ] = (int)( m_tileMapInstance.MapSize.x * i + j - 1 );
					}
					if ( j < endX - 1 )
					{
						nKeyList[ 1 ] = ( int )(m_tileMapInstance.MapSize.x * i + j + 1 );
					}
					if ( i > startY )
					{
						nKeyList[ 2 ] = ( int )(m_tileMapInstance.MapSize.x * ( i - 1) + j);
					}
					if ( i < endY - 1 )
					{
						nKeyList[ 3 ] = ( int )(m_tileMapInstance.MapSize.x * ( i + 1) + j);
					}
					
					for (int nIndex2 = 0; nIndex2 < 4; nIndex2++)
					{
						if ( nKeyList[nIndex2] == -1 )
						{
							continue;
						}
						Tile elemTile = layerElem.Tiles[ nKeyList[ nIndex2 ] ];
						if ( elemTile == null )
						{
							continue;
						}
						if( elemTile.m_strTag == "pretzel" )
						{
							continue;
						}
						
						tileTran = tileLayerTran1.Tiles[ nKeyList[ nIndex2 ] ];
                        if ( tileTran != null )
						{
							continue;
						}
						Tile tileNet = tileLayerNet.Tiles[ nKeyList[ nIndex2 ] ];
						if ( tileNet != null )
						{
							continue;
						}
						if ( strLayerName == "coc" )
						{
							terraTile = tileLayerTerraNet.Tiles[ nKeyList[ nIndex2 ] ];
							if ( terraTile != null )
							{
								continue;
							}
						}
						string strTag = elemTile.m_strTag;
						if ( strTag.Contains("man") || strTag.Contains("nut") || strTag.Contains("bird") || strTag.Contains( "rainbowcake" ) )
						{
							continue;
						}
						Tile elemTile2 = tileLayer_.Tiles[ nKeyList[nIndex2] ];
						if ( elemTile2 != null )
						{
							continue;
						}
						
						if ( elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL )
						{
							// Example: a plain elem touching two coc tiles scores 20, while a prop
							// touching one scores 1, so plain elems are preferred.
							listJointInfos[ nKeyList[nIndex2] ].nJointValue ++;
						}
						else
						{
							listJointInfos[ nKeyList[nIndex2] ].nJointValue += 10;
						}
						listJointInfos[ nKeyList[nIndex2] ].nKey = nKeyList[nIndex2];
					}
				}
			}
			
			// List.Sort is not stable, so entries with equal scores come out in no fixed order.
			listJointInfos.Sort( 
			( p1, p2 ) => 
				{
					int nRetInt = p2.nJointValue.CompareTo( p1.nJointValue );
					return nRetInt;
				}
			);
		} 
		
		
		/// <summary>
		/// Direction of the grow effect: the first of left, right, below and above that holds a
		/// netTerrain tile, or left when none does. The elem layer must hold a tile at the key.
		/// </summary>
		private static enumParticleEffectType getGrowEffectType(int nKey)
		{
			TileLayer tileLayerTerrain = getLayerByName("netTerrain");
			TileLayer tileLayerElem = getLayerByName("elem");
			Tile elemTile = tileLayerElem.Tiles[ nKey ];
			int nRow = elemTile.m_nRow;
			int nCol = elemTile.m_nCol;
			int[] nKeys=new int[4]{ -1, -1, -1, -1 };
            int startX = m_tileMapInstance.getSubBoardStartX();
            int startY = m_tileMapInstance.getSubBoardStartY();
            int endX = m_tileMapInstance.getSubBoardEndX();
            int endY = m_tileMapInstance.getSubBoardEndY();
			
			if ( nCol > startX )
			{
				nKeys[ 0 ] = (int)(m_tileMapInstance.MapSize.x * nRow + nCol - 1);
				
				Tile netTerranTile = tileLayerTerrain.Tiles[ nKeys[ 0 ] ];
				if ( netTerranTile != null )
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_L;
				}
			}
			if ( nCol < endX - 1 )
			{
				nKeys[ 1 ] = ( int )(m_tileMapInstance.MapSize.x * nRow + nCol + 1);
				
				Tile netTerranTile = tileLayerTerrain.Tiles[ nKeys[ 1 ] ];
				if ( netTerranTile != null )
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_R;
				}
			}
			if ( nRow > startY )
			{
				nKeys[ 2 ] = ( int )(m_tileMapInstance.MapSize.x * ( nRow - 1) + nCol);
				
				Tile netTerranTile = tileLayerTerrain.Tiles[ nKeys[ 2 ] ];
				if ( netTerranTile != null )
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_B;
				}
			}
			if ( nRow < endY - 1 )
			{
				nKeys[ 3 ] = ( int )(m_tileMapInstance.MapSize.x * ( nRow + 1) + nCol);
				
				Tile netTerranTile = tileLayerTerrain.Tiles[ nKeys[ 3 ] ];
				if ( netTerranTile != null )
				{
					return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_T;
				}
			}
			return enumParticleEffectType.EnumPSEffectType_GROWNETTERRAIN_L;
		}

        // 生长铁丝网
		public static void growNetTerrain()
		{
            TileLayer tileLayerElem = getLayerByName("elem");
			List<JOINTINFO> listJointInfos = new List<JOINTINFO>();
			getJointInfos( "netTerrain", ref listJointInfos, false );
			int nKey = listJointInfos[0].nKey;
			int nJointValue = listJointInfos[0].nJointValue;
			if ( nJointValue <= 0 )
			{
				return;
			}
			LevelDataMapUtil.instance.addCollectTargetNum( "netTerrain", 0, 1 );
			
			Tile elemTile = tileLayerElem.Tiles[ nKey ];
			enumParticleEffectType growType = getGrowEffectType( nKey );
            ParticleEffectObj curParticleEffectObj = ParticleEffectObj.CreateAndShow(elemTile, growType);
            curParticleEffectObj.delayRemoveEffect( 0.25f );
			m_tileMapInstance.handleGrowNetTerrain( nKey );
		}

		// 培养白小鸟
		public static void growWhiteCoc()
		{
			TileLayer tileLayerCoc = getLayerByName("coc");
			int nGrowNum = 0;
            int startX = m_tileMapInstance.getSubBoardStartX();
            int startY = m_tileMapInstance.getSubBoardStartY();
            int endX = m_tileMapInstance.getSubBoardEndX();
            int endY = m_tileMapInstance.getSubBoardEndY();
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile cocTile = tileLayerCoc.Tiles[ nKey ];
					if (cocTile == null)
					{
						continue;
					}
					if (cocTile.gameObject.tag == "coc1")
					{
						// 开始生长小鸟
                        ParticleEffectObj curParticleEffectObj = ParticleEffectObj.CreateAndShow(cocTile, enumParticleEffectType.EnumPSEffectType_GROWWHITECOC2);
                        curParticleEffectObj.delayRemoveEffect(1.5f);
						m_tileMapInstance.handleGrowCOC( nKey, "coc2" );
						nGrowNum ++;
						// Two upgrades use up this turn's growth.
						if ( nGrowNum == 2 )
						{
							return;
						}
					}
				}
			}
			List<JOINTINFO> listJointInfos = new List<JOINTINFO>();
			getJointInfos( "coc", ref listJointInfos, false );
			int nKey2 = listJointInfos[0].nKey;
			int nJointValue = listJointInfos[0].nJointValue;
			if ( nJointValue <= 0 )
			{
				return;
			}
			growCoc1( nKey2 );
			if ( nGrowNum == 0 )
			{
				nKey2 = listJointInfos[1].nKey;
				nJointValue = listJointInfos[1].nJointValue;
				if ( nJointValue <= 0 )
				{
					return;
				}
				growCoc1( nKey2 );
			}
		}

		/// <summary>
		/// Grows one white bird on the given cell and counts it for the goal; the elem layer must
		/// hold a tile there.
		/// </summary>
		private static void growCoc1( int nMaxJointKey )
		{
			LevelDataMapUtil.instance.addCollectTargetNum( "coc1", 0, 1 );
			TileLayer tileLayerElem = getLayerByName("elem");
			Tile elemTile = tileLayerElem.Tiles[ nMaxJointKey ];
            ParticleEffectObj curParticleEffectObj = ParticleEffectObj.CreateAndShow(elemTile, enumParticleEffectType.EnumPSEffectType_GROWWHITECOC1);
            curParticleEffectObj.delayRemoveEffect(1.5f);
			m_tileMapInstance.handleGrowCOC( nMaxJointKey, "coc1" );
		}
		
		// 培养黑小鸟
		public static void growBlackCoc()
		{
			List<JOINTINFO> listJointInfos = new List<JOINTINFO>();
			getJointInfos( "coc", ref listJointInfos, true );
			int nKey = listJointInfos[0].nKey;
			int nJointValue = listJointInfos[0].nJointValue;
			if ( nJointValue <= 0 )
			{
				return;
			}
			LevelDataMapUtil.instance.addCollectTargetNum( "blackcoc", 0, 1 );
			TileLayer tileLayerElem = getLayerByName("elem");
			Tile elemTile = tileLayerElem.Tiles[ nKey ];
            ParticleEffectObj curParticleEffectObj = ParticleEffectObj.CreateAndShow(elemTile, enumParticleEffectType.EnumPSEffectType_GROWBLACKCOC);
            curParticleEffectObj.delayRemoveEffect(1.5f);
			m_tileMapInstance.handleGrowCOC( nKey, "blackcoc" );
		}
        #region 关于姜饼人的工具
        // 获取当前地图上有多少个姜饼人
		public static int getCurLevelGingerMans()
		{
			int nGingermans = 0;
			TileLayer layerElem = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
	                Tile elemTile = layerElem.Tiles[nKey];
	                if (elemTile == null)
	                {
	                   continue;
	                }
	                if (elemTile.isGingerman()) 
					{
						nGingermans ++;
					}
				}
			}
			return nGingermans;
		}
		
		// 随机一个基础元素
		public static string getRandomGingermanTag()
		{
			string strElemTag = getRandomBaseElemTag();
			return strElemTag + "man";
		}

		// 把姜饼人的标记全部重置成false,相当于没开始更新过姜饼人的功能
		public static void resetGingermanFlag()
		{
			TileLayer layerElem = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
                    int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile elemTile = layerElem.Tiles[nKey];
					if (elemTile == null)
					{
						continue;
					}
					if (!elemTile.isGingerman()) 
					{
						continue;
					}
                    elemTile.m_bUpdateGingermanFlag = false;

				}
			}
		}

		// 每步之后把姜饼人放回它所在网格的位置,它的动画也跟着网格走
		public static void updateGingerPos()
		{
			TileLayer layerElem = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
                    int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile elemTile = layerElem.Tiles[nKey];
					if (elemTile == null || !elemTile.isGingerman())
					{
						continue;
					}
					Vector2 pos = GetGridIndexPosInWorldSpace(new Vector2(elemTile.m_nCol, elemTile.m_nRow));
					Vector3 curPos = elemTile.gameObject.transform.position;
					elemTile.gameObject.transform.position = new Vector3(pos.x, pos.y, curPos.z);
				}
			}
		}
        #endregion
		
		// 气泡兔子会眨动眼睛，现采用随机
		public static void BubbleElemBearRandomAni()
		{
			float fRandom = Random.Range(0, 1f);
			if ( fRandom > 0.008f )
			{
				return;
			}
			TileLayer tileLayer = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();

			List< Tile > bearTiles = new List<Tile>();
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile elemTile = tileLayer.Tiles[nKey];
					if (elemTile == null)
					{
						continue;
					}
					if (elemTile.m_strTag == "nut1")
					{
						bearTiles.Add( elemTile );
					}
				}
			}
			int nCount = bearTiles.Count;
			if ( nCount == 0 )
			{
				return;
			}
			int nRandom = Random.Range( 0, nCount );
			bearTiles[ nRandom ].playBubbleBearBreath();
		}
		
		// 随机播放非idle动画
		public static void randomElemNormalIdleAni( string strTag)
		{
			int nRandom = Random.Range( 0, 10000 );
			if ( nRandom > 100 )
			{
				return;
			}
			TileLayer tileLayer = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			
			List< Tile > elemTiles = new List<Tile>();
			for (int i = startY; i < endY; i++)
			{
				for (int j = startX; j < endX; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * i + j);
					Tile elemTile = tileLayer.Tiles[nKey];
					if (elemTile == null)
					{
						continue;
					}
					if (elemTile.m_strTag.Contains( strTag ) )
					{
						elemTiles.Add( elemTile );
					}
				}
			}
			
			int nCount = elemTiles.Count;
			if ( nCount == 0 )
			{
				return;
			}
			int nRandom2 = Random.Range( 0, nCount );
			elemTiles[ nRandom2 ].playNormalIdleAni();
		}

		/// <summary>
		/// Same 101 in 10000 chance; picks one random gingerman to blink.
		/// </summary>
		public static void gingerManRandomBlink()
		{ // 随机让一个姜饼人眨下眼睛
			int nRandom = Random.Range( 0, 10000 );
			if ( nRandom > 100 )
			{
				return;
			}
			List< Tile > gingerTiles = new List<Tile>();
			TileLayer layerElem = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			for (int i = startX; i < endX; i++)
			{
				for (int j = startY; j < endY; j++)
				{
					int nKey = (int)(m_tileMapInstance.MapSize.x * j + i);
					Tile elemTile = layerElem.Tiles[nKey];
					if (elemTile == null)
					{
						continue;
					}
					if (elemTile.isGingerman()) 
					{	
						gingerTiles.Add( elemTile );
					}
				}
			}
			int nCount = gingerTiles.Count;
			if ( nCount == 0 )
			{
				return;
			}
			int nRandom2 = Random.Range( 0, nCount );
			Tile tile = gingerTiles[ nRandom2 ];
			tile.playGingermanBlink();
		}
#region 关于姜饼人游戏相关的功能
		/// <summary>
		/// One gingerman step. A gingerman on the map's top row that has not moved this turn
		/// escapes: it is destroyed and the game ends with STATUS_OVER_MICERUNAWAY. Otherwise the
		/// scan runs over columns left to right and rows from the second-to-last downward. The
		/// first gingerman not under a net and not yet moved jumps up: straight up first, then
		/// up-left, then up-right. At most one gingerman jumps per call.
		/// </summary>
		public static void updateGingerman()
		{
			TileLayer layerElem = getLayerByName("elem");
			TileLayer layerNet = getLayerByName("net");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			bool bJumpFlag = false;
			for (int i = startX; i < endX; i++)
			{
				int nKey = (int)(m_tileMapInstance.MapSize.x * ( m_tileMapInstance.MapSize.y - 1 ) + i);
				Tile elemTile = layerElem.Tiles[ nKey ];
				if (elemTile == null || !elemTile.isGingerman() )
				{
					continue;
				}
				if ( elemTile.m_bUpdateGingermanFlag  )
				{
					continue;
				}
				if ( !bJumpFlag )
			    {
					bJumpFlag = true;
				}
    			GameObject elemTriggerObject = elemTile.gameObject;
    			UnityEngine.Object.DestroyObject(elemTriggerObject);
    			layerElem.Tiles[nKey] = null;
    			
    			m_tileMapInstance.m_enumGameStatus = enumGameStatus.STATUS_OVER_MICERUNAWAY;
    			return;
			}

			bool bFlag = false;
			for (int i = startX; i < endX; i++)
			{
				for ( int j = endY - 2; j >= startY; j--)
				{
					int nKey1 = (int)(m_tileMapInstance.MapSize.x * j + i);
                    Tile curElemTile = layerElem.Tiles[nKey1];
					if (curElemTile == null)
					{
						continue;
					}
					if (!curElemTile.isGingerman() )
					{
						continue;
					}
					
					Tile netTile = layerNet.Tiles[nKey1];
					if (netTile != null)
					{
						continue;
					}
					if (curElemTile.m_bUpdateGingermanFlag)
					{
						continue;
					}
					// 先正上方，再左边，最后右边
					bool bGingermanLeft = false;
					bool bGingermanRight = false;
					
					Tile leftElemTile = null;
					Tile rightElemTile = null;
					
					int nLeftGridIndex = (int)(m_tileMapInstance.MapSize.x * j + i - 1);
					if ( i > startX )
					{
						leftElemTile = layerElem.Tiles[ nLeftGridIndex ];
					}

                    int nRightGridIndex = (int)(m_tileMapInstance.MapSize.x * j + i + 1);
					if ( i < endX - 1)
					{
					    rightElemTile = layerElem.Tiles[ nRightGridIndex ];
					}
				
					// A gingerman beside it on the left blocks the up-left jump, and one on the
					// right blocks the up-right jump.
					if (leftElemTile != null && leftElemTile.isGingerman() )
					{
						bGingermanLeft = true;
					}
					
					if (rightElemTile != null && rightElemTile.isGingerman() )
					{
						bGingermanRight = true;
					}
					
					int nTargetInfo = (int)(m_tileMapInstance.MapSize.x * (j + 1) + i);
					Tile targetTile = layerElem.Tiles[ nTargetInfo ];
					
					Tile m_pTargetLeftTile = null;
					Tile m_pTargetRightTile = null;
                    int nLeftTileGridIndex = (int)(m_tileMapInstance.MapSize.x * (j + 1) + i - 1);
					if ( i > startX )
					{
						m_pTargetLeftTile = layerElem.Tiles[ nLeftTileGridIndex ];
					}

                    int nRightTileGridIndex = (int)(m_tileMapInstance.MapSize.x * (j + 1) + i + 1);
					if ( i < endX - 1 )
					{
						m_pTargetRightTile = layerElem.Tiles[ nRightTileGridIndex ];
					}
					// The target must be droppable, not a gingerman, and stable.
					if ( targetTile != null && targetTile.canDrop() && !targetTile.isGingerman() && targetTile.m_bStableFlag )
					{
						curElemTile.m_bUpdateGingermanFlag = true;
						gingerManJump( ref curElemTile, ref targetTile );
						bFlag = true;
						break;
					}
					
					if ( m_pTargetLeftTile != null && m_pTargetLeftTile.canDrop() && !m_pTargetLeftTile.isGingerman() 
					&& !bGingermanLeft && m_pTargetLeftTile.m_bStableFlag)
					{
						curElemTile.m_bUpdateGingermanFlag = true;
						gingerManJump( ref curElemTile, ref m_pTargetLeftTile );
						bFlag = true;
						break;
					}
					
					if (m_pTargetRightTile != null && m_pTargetRightTile.canDrop() && !m_pTargetRightTile.isGingerman()
					&& !bGingermanRight && m_pTargetRightTile.m_bStableFlag)
					{
						curElemTile.m_bUpdateGingermanFlag = true;
						gingerManJump( ref curElemTile, ref m_pTargetRightTile );
						bFlag = true;
						break;
					}
				}
				if ( bFlag )
				{
					break;
				}
			}
		}

		// 姜饼人向上跳的动画处理
		public static void gingerManJump( ref Tile gingerManTile, ref Tile targetTile)
		{
            float fTime = 0.33f;
			if (gingerManTile == null || targetTile == null)
			{
				return;
			}
			gingerManTile.m_bStableFlag = false;
			targetTile.m_bStableFlag = false;

			Vector3 posGinger = gingerManTile.gameObject.transform.position;
			Vector3 posElem = targetTile.gameObject.transform.position;
			
            LTDescr pMove = LeanTween.move(gingerManTile.gameObject, posGinger, fTime);
            LTDescr pMove2 = LeanTween.move(targetTile.gameObject, posElem, fTime);
            pMove.setOnComplete(
                setStableFlag
                ).setOnCompleteParam(gingerManTile.gameObject);
            pMove2.setOnComplete(
                setStableFlag
                ).setOnCompleteParam(targetTile.gameObject);
				targetTile.playGingermanJump( posGinger, posElem, fTime );
		}
#endregion
		/// <summary>
		/// Shuffle move time = 0.15 * distance^0.6, so distance 1 gives 0.15 s and distance 4 about
		/// 0.34 s.
		/// </summary>
		public static float getShuffleTime1( float fDis )
		{
			float fArea1 = (float)System.Math.Pow(fDis, 0.6);
			float fTime = 0.15f * fArea1 / 1f;
			return fTime;
		}

		/// <summary>
		/// Linear variant: 0.1 s per world unit.
		/// </summary>
		public static float getShuffleTime2( float fDis )
		{
			float fArea1 = fDis;
			float fTime = 0.1f * fArea1;
			return fTime;
		}
		
		// 冰块单块洗牌
		public static void SuffleSingleTile( ref Tile tile)
		{
			if ( tile == null )
			{
				return;
			}
			tile.m_bStableFlag = false;

			SpriteRenderer triggerObjectSprite = tile.GetComponent<SpriteRenderer>();
			triggerObjectSprite.sortingLayerName = "bubble";
			triggerObjectSprite.sortingOrder = 2000;
			triggerObjectSprite.material = LevelDataMapUtil.instance.m_spriteDefaultMaterial;

			Vector3 v = tile.gameObject.transform.position;
			
			float f = 0.3f;
			float nRandom1 = Random.Range( - f, f );
			float nRandom2 = Random.Range( - f, f );
			Vector3 randomP = new Vector3( nRandom1, nRandom2, v.z );
			float fdis = Vector3.Distance( tile.gameObject.transform.position, randomP );
			float fTimer = getShuffleTime1( fdis );
            LTDescr pMove = LeanTween.move(tile.gameObject, randomP, fTimer).setEase(LeanTweenType.easeInQuad);
			TILEPOINT par0 = new TILEPOINT();
			par0.pos = randomP;
			TILEPOINT par1 = new TILEPOINT();
			par1.pos = v;
			object[] objParam = new object[3] { tile, par0, par1 };
			pMove.setOnComplete(
				suffleTileToCenter
			).setOnCompleteParam(objParam);
		}
		
		
		// 重置单个洗牌时候的数据，包括标记，UI等
		public static void resetSuffleTileFlag(object obj)
        {
            GameObject triggerObject = obj as GameObject;
            Tile t = triggerObject.GetComponent(typeof(Tile)) as Tile;
            if ( t != null )
            {
                t.m_bStableFlag = true;
				SpriteRenderer triggerObjectSprite = t.GetComponent<SpriteRenderer>();
				triggerObjectSprite.sortingLayerName = "elem";
				triggerObjectSprite.sortingOrder = 0;
				triggerObjectSprite.material = LevelDataMapUtil.instance.m_customSpriteMaterial;
            }
		}
		
		/// <summary>
		/// Waits 0.4 s through TileMap.delayShuffle before the next shuffle step, passing on the
		/// same parameter array.
		/// </summary>
		public static void suffleTileToCenter( object obj ) 
		{
			m_tileMapInstance.delayShuffle( obj, 0.4f );
		}


		// 两个方格洗牌
		public static void SuffleSwapTwoTile( ref Tile tile1, ref Tile tile2 )
		{
			if ( tile1 == null || tile2 == null )
			{
				return;
			}
			tile1.m_bStableFlag = false;
			tile2.m_bStableFlag = false;
			swapTileInMemory( ref tile1, ref tile2 );
			SpriteRenderer triggerObjectSprite = tile1.GetComponent<SpriteRenderer>();
			triggerObjectSprite.sortingLayerName = "bubble";
			triggerObjectSprite.sortingOrder = 2000;
			
			SpriteRenderer triggerObjectSprite2 = tile2.GetComponent<SpriteRenderer>();
			triggerObjectSprite2.sortingLayerName = "bubble";
			triggerObjectSprite2.sortingOrder = 2000;

			triggerObjectSprite.material = LevelDataMapUtil.instance.m_spriteDefaultMaterial;
			triggerObjectSprite2.material = LevelDataMapUtil.instance.m_spriteDefaultMaterial;
			Vector3 v11 = tile1.gameObject.transform.position;
			Vector3 v12 = tile2.gameObject.transform.position;
			
			float f = 0.3f;
			float nRandom11 = Random.Range( - f, f );
			float nRandom12 = Random.Range( - f, f );
			float nRandom21 = Random.Range( - f, f );
			float nRandom22 = Random.Range( - f, f );
			Vector3 randomP1 = new Vector3( nRandom11, nRandom12, v11.z );
			// Both random points keep tile1's z.
			Vector3 randomP2 = new Vector3( nRandom21, nRandom22, v11.z );
			
			float fdis = Vector3.Distance( tile1.gameObject.transform.position, randomP1 );
			float fTimer = getShuffleTime1( fdis );
            LTDescr pMove1 = LeanTween.move(tile1.gameObject, randomP1, fTimer).setEase(LeanTweenType.easeInQuad);
			
			fdis = Vector3.Distance( tile2.gameObject.transform.position, randomP2 );
			fTimer = getShuffleTime1( fdis );
            LTDescr pMove2 = LeanTween.move(tile2.gameObject, randomP2, fTimer).setEase(LeanTweenType.easeInQuad);
			
			TILEPOINT par11 = new TILEPOINT();
			par11.pos = randomP1;
			TILEPOINT par12 = new TILEPOINT();
			par12.pos = v12;
			object[] objParam1 = new object[3] { tile1, par11, par12 };
			pMove1.setOnComplete(
				suffleTileToCenter
			).setOnCompleteParam(objParam1);

			TILEPOINT par21 = new TILEPOINT();
			par21.pos = randomP2;
			TILEPOINT par22 = new TILEPOINT();
			par22.pos = v11;
			object[] objParam2 = new object[3] { tile2, par21, par22 };
			pMove2.setOnComplete(
				suffleTileToCenter
			).setOnCompleteParam(objParam2);
		}

		// 把两个tile或者更多tile互换掉
		public static void swapTileInMemory( ref Tile srcTile, ref Tile desTile )
		{
			TileLayer layerElem = getLayerByName("elem");
			int srcRow = srcTile.m_nRow;
			int srcCol = srcTile.m_nCol;
			int desRow = desTile.m_nRow;
			int desCol = desTile.m_nCol;
			int nSrcGridIndex = (int)(m_tileMapInstance.MapSize.x * srcRow + srcCol);
            int nDesGridIndex = (int)(m_tileMapInstance.MapSize.x * desRow + desCol);
			
			string strDirTag1 = srcTile.m_dirTag;
			string strDirTag2 = desTile.m_dirTag;
			
			
			// 交换 Tile
			Tile temp = srcTile;
			srcTile = desTile;
			desTile = temp;
			
			// 交换数据
			srcTile.m_nRow = srcRow;
			srcTile.m_nCol = srcCol;
			srcTile.gameObject.name = "Tile_" + srcCol + "_" + srcRow;
			srcTile.m_dirTag = strDirTag1;
			
			desTile.m_nRow = desRow;
			desTile.m_nCol = desCol;
			desTile.gameObject.name = "Tile_" + desCol + "_" + desRow;
			desTile.m_dirTag = strDirTag2;
			
			layerElem.Tiles[nSrcGridIndex] = srcTile;
			layerElem.Tiles[nDesGridIndex] = desTile;
		}

		/// <summary>
		/// Thin wrapper over CreateTile.
		/// </summary>
		public static GameObject getNewTile(Vector3 position, TileData tileData, float alpha, string sortingLayerName)
        {
            return CreateTile(position, tileData, alpha, sortingLayerName);
        }
        // 获取一个Tile的GO对象
        public static GameObject CreateTile(Vector3 position, TileData tileData, float alpha, string sortingLayerName)
        {
            if (tileData == null || tileData.Sprite == null)
            {
                return null;
            }

            GameObject gameObject = new GameObject();

            gameObject.transform.position = position;

            Vector3 localScale = gameObject.transform.localScale;
            if (tileData.FlipHorizontally)
            {
                localScale.x = -1.0f;
            }
            else
            {
                localScale.x = 1.0f;
            }
            if (tileData.FlipVertically)
            {
                localScale.y = -1.0f;
            }
            else
            {
                localScale.y = 1.0f;
            }
            gameObject.transform.localScale = localScale;
            if ( Util.isNeedScaleElem( tileData.Tag ) )
            {
				gameObject.transform.localScale *= Config.ELEMSCALE;
            }

            SpriteRenderer spriteRenderer = gameObject.AddComponent(typeof(SpriteRenderer)) as SpriteRenderer;
            spriteRenderer.sprite = tileData.Sprite;
            spriteRenderer.sortingLayerName = sortingLayerName;
            spriteRenderer.sortingOrder = tileData.OrderInLayer;

            Color col = spriteRenderer.color;
            spriteRenderer.color = new Color(col.r, col.g, col.b, alpha);

            return gameObject;
        }

        /// <summary>
        /// Creates an empty layer sized to the map, parented to it and placed at its position;
        /// every slot starts null.
        /// </summary>
        public static TileLayer CreateLayer(TileMap tileMap)
        {
            GameObject gameObject = new GameObject("Tile Layer");

            // Set up the TileLayer
            TileLayer tileLayer = gameObject.AddComponent(typeof(TileLayer)) as TileLayer;
            int width = (int)tileMap.MapSize.x;
            int height = (int)tileMap.MapSize.y;
            tileLayer.Tiles = new Tile[width * height];

            tileLayer.transform.parent = tileMap.transform;
            // Match the position of the sheet
            gameObject.transform.position = tileMap.transform.position;

            return tileLayer;
        }
		
		/// <summary>
		/// Clears the target flags on the key's dir tile and on its elem, coc, ice, net,
		/// netTerrain, trans and cookie tiles; bubble and jam are not touched. A dir tile must
		/// exist at the key.
		/// </summary>
		public static void resetFishTargetGrid( int nkey )
		{
            TileLayer layerElem = getLayerByName("elem");
			TileLayer tileLayer1 = getLayerByName("coc");
			TileLayer tileLayer2 = getLayerByName("ice");
			TileLayer tileLayer3 = getLayerByName("net");
			TileLayer tileLayer4 = getLayerByName("netTerrain");
			TileLayer tileLayer5 = getLayerByName("trans");
			TileLayer tileLayer6 = getLayerByName("cookie");
			TileLayer tileLayer7 = getLayerByName("dir");
			
			Tile tData = tileLayer7.Tiles[nkey];
			tData.m_bFishTarget = false;

			Tile t = layerElem.Tiles[nkey];
			if (t != null)
			{
				t.m_bFishTarget = false;
			}

			Tile t1 = tileLayer1.Tiles[nkey];
			if (t1 != null)
			{
				t1.m_bFishTarget = false;
			}
			
			Tile t2 = tileLayer2.Tiles[nkey];
			if (t2 != null)
			{
				t2.m_bFishTarget = false;
			}
			
			Tile t3 = tileLayer3.Tiles[nkey];
			if (t3 != null)
			{
				t3.m_bFishTarget = false;
			}
			
			Tile t4 = tileLayer4.Tiles[nkey];
			if (t4 != null)
			{
				t4.m_bFishTarget = false;
			}
			
			Tile t5 = tileLayer5.Tiles[nkey];
			if (t5 != null)
			{
				t5.m_bFishTarget = false;
			}
			Tile t6 = tileLayer6.Tiles[nkey];
			if (t6 != null)
			{
				t6.m_bFishTarget = false;
			}
		}

		
		/// <summary>
		/// Flies an effect from the move counter to the elem in 0.5 s; setRestMoveToPropComplete
		/// converts the elem on arrival.
		/// </summary>
		public static void playRestMoveToPropEffect( Tile elem )
		{
			if ( elem == null )
			{
				CookieLog.Log("----playRestMoveToPropEffect(Tile elem) -- elem == null" );
				return;
			}
			Vector3 startV3 = LevelDataMapUtil.instance.m_GameSceneUI.getMoveCountPosition();
			Vector3 endV3 = elem.gameObject.transform.position;

			Vector2 posEffect1 = new Vector2 (startV3.x, startV3.y ); 
            ParticleEffectObj curPSEffectObj = ParticleEffectObj.CreateAndShow(posEffect1, enumParticleEffectType.EnumPSEffectType_MOVESTOPROP);
			GameObject effectEffect = curPSEffectObj.getEffectGO();
			float fTime = 0.5f;
            curPSEffectObj.delayRemoveEffect(fTime + 0.1f);
			LTDescr tMove = LeanTween.move(effectEffect, endV3, fTime);
            tMove.setOnComplete(
                setRestMoveToPropComplete
            ).setOnCompleteParam( elem.gameObject );
		}
		
		/// <summary>
		/// Turns the elem into a line piece of its color. The first five tag characters give the
		/// color, and "elem7" becomes "elem6". Draws above 40 (59 in 100) give a horizontal piece
		/// and the rest a vertical one. Example: "elem3_bottle" gives "elem3_4H" or "elem3_4V".
		/// </summary>
		public static void setRestMoveToPropComplete(object obj)
        {
            GameObject elemObject = obj as GameObject;
			if ( elemObject == null )
			{
				return;
			}
            Tile t = elemObject.GetComponent(typeof(Tile)) as Tile;
            if ( t != null )
            {
				t.m_bStableFlag = true;
				string strTileTag = string.Empty;
				strTileTag = t.m_strTag;
				if ( strTileTag.Length > 5 )
				{
					strTileTag = strTileTag.Substring( 0, 5 );
				}
				if ( strTileTag == "elem7" )
				{
					strTileTag = "elem6";
				}
				int n = Random.Range(0, 100);
				string strDropProp = string.Empty;
				bool b4hFlag = true;
				if( n > 40 )
				{
					strDropProp = strTileTag + "_4H";
				}
				else
				{
					strDropProp = strTileTag + "_4V";
					b4hFlag = false;
				}
				Tile tileData;
				tileData = getTileByTag( strDropProp );
				tileData.m_bStableFlag = true;
				tileData.m_enumPropType = enumPROPTYPE.PropType_4H;
				if ( !b4hFlag )
				{
					tileData.m_enumPropType = enumPROPTYPE.PropType_4V;
				}
				// 替换 2个对象
				replaceTileSrcToDes( t, ref tileData);

				AudioManager.instance.PlayRestMoveToPropSound();
				ParticleEffectObj curPSEffectObj = ParticleEffectObj.CreateAndShow( tileData, enumParticleEffectType.EnumPSEffectType_CreateProp );
	            curPSEffectObj.delayRemoveEffect(0.5f);
            }
		}
		
		/// <summary>
		/// Returns false when no moves are left. Otherwise it chooses tiles and starts
		/// TileMap.handleMovesToPropTimer at index 0 after 0.2 s. Example: 20 tiles and 5 moves
		/// draw from indices 0 to 18 until 5 untargeted ones are found.
		/// </summary>
		public static bool restMoveToProp()
		{
			if ( LevelDataMapUtil.instance.m_nCurMoves <= 0 )
			{
				return false;
			}
			
			List<Tile> allBasicTiles = new List<Tile>();
			m_tileMapInstance.getAllBasicTiles( ref allBasicTiles );
			List<int> nIndexs = new List<int>();
			List<int> nTriedIndexs = new List<int>();
			int nMaxCount = allBasicTiles.Count - 1;
			// Leftover moves turn into one random base tile each, skipping fish target grids. The
			// last tile in the list is never picked, because the upper bound is exclusive. The
			// draw stops once every index has been tried.
			UnityEngine.Random.seed = Util.GetSecondNow();
			while( true )
			{
				int nRandomIndex = Random.Range( 0, nMaxCount );
				bool bContainKey = nTriedIndexs.Contains( nRandomIndex );
				if ( bContainKey == false )
				{
					nTriedIndexs.Add( nRandomIndex );
                    int nKey = (int)(LevelDataMapUtil.instance.m_curTileMap.MapSize.x * allBasicTiles[nRandomIndex].m_nRow + allBasicTiles[nRandomIndex].m_nCol);
					if ( !isFishTargetGrid( nKey ) )
					{
						nIndexs.Add( nRandomIndex );
					}
				}
				// Stops when tiles have been chosen for every remaining move, or when every index
				// has been tried.
				if ( nIndexs.Count == LevelDataMapUtil.instance.m_nCurMoves )
				{
					break;
				}
				if ( nTriedIndexs.Count >= nMaxCount )
				{
					break;
				}
			}
			
			m_tileMapInstance.handleMovesToPropTimer( 0.2f, allBasicTiles, nIndexs, 0 );
			return true;
		}

		/// <summary>
		/// Converts one chosen tile per call and reschedules itself through TileMap every 0.2 s. A
		/// tile still unmarked becomes unstable and gets the effect, and every call adds 80 points
		/// and spends one move. It stops when the moves run out or the list is done.
		/// </summary>
		public static void handleMovesToProp( List<Tile> allBasicTiles
		, List<int> randomIndexs, int nIndex )
		{
			if ( LevelDataMapUtil.instance.m_nCurMoves <= 0 )
			{
				return;
			}
			if ( nIndex >= randomIndexs.Count )
			{
				return;
			}
			Tile tile = allBasicTiles[randomIndexs[ nIndex ]];
			if ( tile.m_bIsNeedRemove == false )
			{
				tile.m_bStableFlag = false;
				playRestMoveToPropEffect( tile );
			}
			else
			{
				UnityEngine.Debug.Log("11111111-----1111111-----1111111---handleMovesToProp" );
			}
			m_tileMapInstance.addScore( 80 );
			nIndex ++;
			LevelDataMapUtil.instance.m_nCurMoves --;
			LevelDataMapUtil.instance.m_GameSceneUI.moveCount = LevelDataMapUtil.instance.m_nCurMoves;
			m_tileMapInstance.handleMovesToPropTimer( 0.2f, allBasicTiles
						, randomIndexs, nIndex );
		}

		// 使用列道具
		public static bool useAutoProp()
		{
			TileLayer layerElem = getLayerByName("elem");
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			int nRemoveRowNum = 0;
			for (int i = endY - 1; i >= startY; i--)
			{
				for (int j = startX; j < endX; j++)
				{
					int nKey = (int)(TileMap.GetInstance().MapSize.x * i + j);
					Tile elemTile = layerElem.Tiles[ nKey ];
					
					if (elemTile == null)
					{
						continue;
					}
					bool bCanMoveProp = elemTile.isCanMoveProp();
					if ( !bCanMoveProp )
					{
						continue;
					}
					if ( elemTile.m_bIsNeedRemove )
					{
						continue;
					}
					useProp( elemTile );
					m_tileMapInstance.m_bGridStableFlag = false;
					m_tileMapInstance.m_fStableTime = 0;
					if ( m_tileMapInstance.m_bAutoRowProp )
					{
						nRemoveRowNum ++;
					}
					if ( nRemoveRowNum > 2)
					{
						return true;
					}
				}
			}
			if ( m_tileMapInstance.m_bAutoRowProp && m_tileMapInstance.m_fStableTime > 0.5f )
			{
				m_tileMapInstance.m_bAutoRowProp = false;
				m_tileMapInstance.m_bUseAutoPropFinished = true;
			}
			return false;
		}

		// 分数通用函数
		public static int getScore(string strTag)
		{

            int nBaseScore = 8;
            if (strTag == "elem1" || strTag == "elem2" || strTag == "elem3"
				|| strTag == "elem4" || strTag == "elem5" || strTag == "elem6" )
			{
                nBaseScore = 6;
			}
			bool bTargetFlag = LevelDataMapUtil.instance.isTargetType( strTag );
			if ( bTargetFlag )
			{
				nBaseScore = 200;
				if ( strTag.Contains( "bear" ) )
				{
					nBaseScore = 120;
				}
			}
			return nBaseScore;
		}

		/// <summary>
		/// Hides the probability tile and its effect at each path entry; a probability layer must
		/// exist.
		/// </summary>
		public static void hideProbTileImage()
		{
			TileLayer probLayer = getLayerByName( "probability" );
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[ strKey ];
				int nRow = tiles[0].m_nRow;
				int nCol = tiles[0].m_nCol;
				int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
				Tile probTile = probLayer.Tiles[ nKey ];
				if ( probTile == null )
				{
					continue;
				}
				probTile.gameObject.SetActive( false );
				probTile.m_multiClipEffect.getEffectGO().SetActive( false );
			}
		}

		/// <summary>
		/// Shows them again, but only for entries inside the sub-board.
		/// </summary>
		public static void showProbTileImage()
		{
			int startX = m_tileMapInstance.getSubBoardStartX();
			int startY = m_tileMapInstance.getSubBoardStartY();
			int endX = m_tileMapInstance.getSubBoardEndX();
			int endY = m_tileMapInstance.getSubBoardEndY();
			TileLayer probLayer = getLayerByName( "probability" );
			foreach (string strKey in m_tileMapInstance.m_dictTilesDir.Keys)
			{
				List<Tile> tiles = m_tileMapInstance.m_dictTilesDir[ strKey ];
				int nRow = tiles[0].m_nRow;
				int nCol = tiles[0].m_nCol;
				int nKey = (int)(m_tileMapInstance.MapSize.x * nRow + nCol);
				Tile probTile = probLayer.Tiles[ nKey ];
				if ( probTile == null )
				{
					continue;
				}
				bool bOutCol = ( nCol < startX || nCol > endX - 1 );
				bool bOutRow = ( nRow < startY || nRow > endY - 1 );
				if ( bOutCol || bOutRow )
				{
					continue;
				}
				probTile.gameObject.SetActive( true );
				probTile.m_multiClipEffect.getEffectGO().SetActive( true );
			}
		}
    }
}
