/*
 * Groups conveyor-layer tiles into belts by tag, orders each belt by m_nFallIndex, and gives each
 * belt tile a straight or corner sprite with a rotation. updateConveyors moves each element on a
 * belt one cell forward in that order, with the last one wrapping to the first. It then rewrites
 * the elem layer and tweens the objects. initConveyors has to run first because it fills the
 * static m_listConveyors that updateConveyors walks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SODA {
    /// <summary>
    /// Holds the tiles of one belt. Once initConveyors has sorted them, list order is the direction
    /// elements travel.
    /// </summary>
    public class CONVEYOR {
        public List<Tile> m_ConveyorTiles = new List<Tile>();
    }

    public class SodaConveyorUtil {
        /// <summary>
        /// Keyed by the conveyor tile's m_strTag, so tiles that share a tag form one belt. It is
        /// cleared at the start of each initConveyors.
        /// </summary>
        public static Dictionary<string, CONVEYOR> m_listConveyors = new Dictionary<string, CONVEYOR>();
        public static void initConveyors(TileMap tileMap) {
            m_listConveyors.Clear();
            TileLayer conLayer = SodaUtil.getLayerByName("conveyor");
            
            if (conLayer == null) {
                return;
            }

            // r runs over columns and c over rows, so the key is row-major despite the names.
            for (int r = 0; r < tileMap.MapSize.x; r ++) {
                for (int c = 0; c < tileMap.MapSize.y; c ++) {
                    int nkey = (int)(tileMap.MapSize.x * c + r);
                    
                    Tile conTile = conLayer.Tiles[nkey];
                    if (conTile != null) {
                        if (m_listConveyors.ContainsKey(conTile.m_strTag)) {
                            m_listConveyors[conTile.m_strTag].m_ConveyorTiles.Add(conTile);
                        }
                        else {
                            CONVEYOR conveyor = new CONVEYOR();
                            conveyor.m_ConveyorTiles.Add(conTile);
                            m_listConveyors.Add(conTile.m_strTag, conveyor);
                        }
                    }
                }
            }

            foreach (string key in m_listConveyors.Keys) {
                CONVEYOR conveyor = m_listConveyors[key];
                // Ascending m_nFallIndex fixes belt order: index 0 is the start, and elements move
                // from each index to the next.
                conveyor.m_ConveyorTiles.Sort(delegate(Tile p1, Tile p2) {
                    int nResult = p1.m_nFallIndex.CompareTo(p2.m_nFallIndex);
                    return nResult;
                });
            }

            initConveyorSprite();
        }

        static void initConveyorSprite() {
            foreach (string key in m_listConveyors.Keys) {
                CONVEYOR conveyor = m_listConveyors[key];
                var tileNumber = conveyor.m_ConveyorTiles.Count;
                for (int i = 0, n = tileNumber; i < n; i++) {
                    float fAngle;
                    string cName = getConveyorName(conveyor, i, out fAngle);
                    Tile tile = conveyor.m_ConveyorTiles[i];
                    string sChildPath = "animation_resource/" + cName;
                    // Straight pieces share one sprite turned by fAngle. Corner pieces have their
                    // own sprites and keep angle 0.
                    Sprite sp = Resources.Load<Sprite>(sChildPath);
                    SpriteRenderer sptRen = tile.GetComponent<SpriteRenderer>();
                    sptRen.sprite = sp;
                    sptRen.sortingLayerName = "wheel";
                    sptRen.sortingOrder = 0;
                    tile.gameObject.transform.localRotation = Quaternion.Euler(0, 0, fAngle);
                }
            }
        }

        /// <summary>
        /// Chooses the piece for belt index i from its list neighbours. A belt of fewer than two
        /// tiles gets an unrotated straight piece. End tiles use their one neighbour, unless the
        /// belt has more than two tiles and its ends are one step apart. That makes a closed loop,
        /// and the end is then treated as a middle tile whose other neighbour is the far end.
        /// </summary>
        static string getConveyorName(CONVEYOR conveyor, int i, out float fAngle) {
            fAngle = 0;
            string ResultrName = "conveyor_middle";
            int tileNumber = conveyor.m_ConveyorTiles.Count;
            
            if (tileNumber < 2) {
                return ResultrName;
            }

            if (i == 0) {
                Tile tile1 = conveyor.m_ConveyorTiles[i];
                Tile tile2 = conveyor.m_ConveyorTiles[i + 1];
                int row1 = tile1.m_nRow;
                int col1 = tile1.m_nCol;
                int row2 = tile2.m_nRow;
                int col2 = tile2.m_nCol;
                
                if (tileNumber > 2) {
                    Tile tile3 = conveyor.m_ConveyorTiles[tileNumber -1];
                    int row3 = tile3.m_nRow;
                    int col3 = tile3.m_nCol;

                    int nDis = Mathf.Abs(row1 - row3) + Mathf.Abs(col1 - col3);
                    if (nDis == 1) {
                        ResultrName = getMiddleConveyorName(tile1, tile3, tile2, out fAngle);
                        return ResultrName;
                    } 
                }

                // Angles encode travel from this tile to the next: 0 toward a larger column, 180
                // toward a smaller one, 90 toward a larger row, 270 toward a smaller row. Example:
                // first at (row 3, col 2) and next at (row 3, col 3) gives 0.
                if (row1 == row2) {
                    if (col1 < col2) {
                        fAngle = 0;
                        return ResultrName;
                    }
                    
                    fAngle = 180;
                    return ResultrName;
                }
                if (col1 == col2) {
                    if (row1 < row2) {
                        fAngle = 90;
                        return ResultrName;
                    }
                    
                    fAngle = 270;
                    return ResultrName;
                }
            }
            
            if (i == tileNumber - 1) {
                Tile tile1 = conveyor.m_ConveyorTiles[i];
                // For the last tile the neighbour is the previous one, so the tests are mirrored.
                // A previous tile at a larger column means travel toward smaller columns, which is
                // angle 180.
                Tile tile2 = conveyor.m_ConveyorTiles[i - 1];
                int row1 = tile1.m_nRow;
                int col1 = tile1.m_nCol;
                int row2 = tile2.m_nRow;
                int col2 = tile2.m_nCol;

                if (tileNumber > 2) {
                    Tile tile3 = conveyor.m_ConveyorTiles[0];
                    int row3 = tile3.m_nRow;
                    int col3 = tile3.m_nCol;
                
                    int nDis = Mathf.Abs(row1 - row3) + Mathf.Abs(col1 - col3);
                    if (nDis == 1) {
                        Tile tileEnd = conveyor.m_ConveyorTiles[0];
                        ResultrName = getMiddleConveyorName(tile1, tile2, tileEnd, out fAngle);
                        return ResultrName;
                    } 
                }

                if (row1 == row2) {
                    if (col1 < col2) {
                        fAngle = 180;
                        return ResultrName;
                    }
                    
                    fAngle = 0;
                    return ResultrName;
                }
                if (col1 == col2) {
                    if (row1 < row2) {
                        fAngle = 270;
                        return ResultrName;
                    }
                    
                    fAngle = 90;
                    return ResultrName;
                }
            }
            
            
            if (i > 0 && i < (tileNumber - 1)) {
                Tile tile1 = conveyor.m_ConveyorTiles[i];
                Tile tile2 = conveyor.m_ConveyorTiles[i - 1];
                Tile tile3 = conveyor.m_ConveyorTiles[i + 1];
                
                ResultrName = getMiddleConveyorName(tile1, tile2, tile3, out fAngle);

                return ResultrName;
            }
            // Reached when an end tile's neighbour shares neither row nor column with it, which
            // gives the straight piece at angle 0.
            return ResultrName;
        }

        /// <summary>
        /// Compares the tile with the midpoint of its previous and next neighbours. On the
        /// midpoint, the three tiles lie in a line and the straight piece is turned toward next.
        /// Off it, the midpoint sits half a cell away on both axes, and which side it lies on plus
        /// the travel direction pick one of eight corner names.
        /// </summary>
        static string getMiddleConveyorName(Tile conTile, Tile preConTile, Tile nextConTile, out float fAngle) {
            string ResultrName = "conveyor_middle";
            fAngle = 0;
            int row1 = conTile.m_nRow;
            int col1 = conTile.m_nCol;
            int row2 = preConTile.m_nRow;
            int col2 = preConTile.m_nCol;
            int row3 = nextConTile.m_nRow;
            int col3 = nextConTile.m_nCol;
            float fMiddleRow = (row2 + row3) / 2.0f;
            float fMiddleCol = (col2 + col3) / 2.0f;
            
            if (Mathf.Abs(row1 - fMiddleRow) < 0.1f && Mathf.Abs(col1 - fMiddleCol) < 0.1f) {
                if (row1 == row3) {
                    if (col1 < col3) {
                        fAngle = 0;
                        return ResultrName;
                    }
                    
                    fAngle = 180;
                    return ResultrName;
                }
                if (col1 == col3) {
                    if (row1 < row3) {
                        fAngle = 90;
                        return ResultrName;
                    }
                    
                    fAngle = 270;
                    return ResultrName;
                }
            }

            // Example: current (row 2, col 1), previous (row 1, col 1), next (row 2, col 2). The
            // midpoint is row 1.5, col 1.5, so the tile is at a smaller column and a larger row.
            // Previous row 1 below next row 2 gives conveyor_top_left, and reversed travel gives
            // conveyor_top_left_cw.
            if (col1 < fMiddleCol) {
                if (row1 > fMiddleRow) {
                    if (row2 < row3) {
                        ResultrName = "conveyor_top_left";
                    }
                    else {
                        ResultrName = "conveyor_top_left_cw";
                    }
                    return ResultrName;
                }
                else {
                    if (row2 < row3) {
                        ResultrName = "conveyor_bottom_left";
                    }
                    else {
                        ResultrName = "conveyor_bottom_left_cw";
                    }
                    return ResultrName;
                }
            }
            else {
                // On this side the row test flips: a previous row greater than the next row gives
                // the plain name, otherwise the _cw name.
                if (row1 > fMiddleRow) {
                    if (row2 > row3) {
                        ResultrName = "conveyor_top_right";
                    }
                    else {
                        ResultrName = "conveyor_top_right_cw";
                    }
                    return ResultrName;
                }
                else {
                    if (row2 > row3) {
                        ResultrName = "conveyor_bottom_right";
                    }
                    else {
                        ResultrName = "conveyor_bottom_right_cw";
                    }
                    return ResultrName;
                }
            }
        }

        /// <summary>
        /// 更新传送带上的瓦片位置
        /// </summary>
        /// <param name="tileMap"></param>
        public static void updateConveyors(TileMap tileMap) {
            TileLayer eleLayer = SodaUtil.getLayerByName("elem");
            // These four lists are indexed by belt position and reused for each belt. listDirTag
            // keeps what each cell carried before the shift.
            List<string> listDirTag = new List<string>();
            List<Grid> listNewGrid = new List<Grid>();
            List<Tile> listLastEles = new List<Tile>();
            List<Tile> listNewEles = new List<Tile>();
            
            foreach (string key in m_listConveyors.Keys) {
                CONVEYOR conveyor = m_listConveyors[key];
                var tileNumber = conveyor.m_ConveyorTiles.Count;
                
                listDirTag.Clear();
                listNewGrid.Clear();
                listLastEles.Clear();
                listNewEles.Clear();
                for (int i = 0; i < tileNumber; i++) {
                    Tile tile = conveyor.m_ConveyorTiles[i];
                    // Belt cells map to elem by row-major key. An empty cell still adds an empty
                    // tag and two nulls, so the indices stay aligned.
                    int nTileKey = (int)(tileMap.MapSize.x * tile.m_nRow + tile.m_nCol);
                    Tile eleTile = eleLayer.Tiles[nTileKey];
                    if (eleTile == null) {
                        listDirTag.Add(string.Empty);
                        listLastEles.Add(null);
                        listNewEles.Add(null);
                    } else {
                        listDirTag.Add(eleTile.m_dirTag);
                        listLastEles.Add(eleTile);
                        listNewEles.Add(eleTile);
                        // Only the tween completion callbacks below set this back to true.
                        eleTile.m_bStableFlag = false;
                    }
                    
                    Grid grid = new Grid(tile.m_nRow, tile.m_nCol);
                    listNewGrid.Add(grid);
                }
                
                // Shifts by one: the element at i goes to i + 1, and the last one wraps to 0.
                // Example with A, null, B in three cells: the result is B, A, null.
                for (int i = 0; i < tileNumber; i++) {
                    int nNext = i + 1;
                    if (i == tileNumber - 1) {
                        nNext = 0;
                    }

                    listNewEles[nNext] = listLastEles[i];
                }

                // Row, column and name follow the new cell, but dirTag comes from listDirTag[i],
                // which is the previous occupant's tag. So tags stay with cells, and an element
                // that enters an empty cell gets an empty tag.
                for (int i = 0; i < tileNumber; i++) {
                    if (listNewEles[i] == null) {
                        continue;
                    }
                    listNewEles[i].m_nRow = listNewGrid[i].nRow;
                    listNewEles[i].m_nCol = listNewGrid[i].nCol;
                    listNewEles[i].name = "Tile_" + listNewGrid[i].nCol + "_" + listNewGrid[i].nRow;
                    listNewEles[i].m_dirTag = listDirTag[i];
                }
                
                for (int i = 0; i < tileNumber; i++) {
                    int nTileKey = (int)(tileMap.MapSize.x * listNewGrid[i].nRow + listNewGrid[i].nCol);
                    eleLayer.Tiles[nTileKey] = listNewEles[i];
                }

                Tile tile0 = conveyor.m_ConveyorTiles[0];
                Tile tileN = conveyor.m_ConveyorTiles[tileNumber - 1];
                // A distance above 1 means the belt's ends do not touch, so the element wrapped to
                // the first cell jumps across instead of sliding one cell.
                int nDis = Mathf.Abs(tile0.m_nRow - tileN.m_nRow) + Mathf.Abs(tile0.m_nCol - tileN.m_nCol);
                
                for (int i = 0; i < tileNumber; i++) {
                    //首尾特殊处理
                    if (i == 0 && nDis > 1) {
                        if (listNewEles[0] == null) {
                            continue;
                        }
                        
                        Grid grid1 = listNewGrid[tileNumber -1];
                        Grid grid2 = listNewGrid[tileNumber -2];
                        // Extrapolates one cell past the last tile: last at (row 4, col 6) after
                        // (row 4, col 5) gives (row 4, col 7). The lines below do the same one
                        // cell before the first tile.
                        int nCol1 = 2 * grid1.nCol - grid2.nCol;
                        int nRow1 = 2 * grid1.nRow - grid2.nRow;
                        Vector2 newPos1 = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol1, nRow1));

                        grid1 = listNewGrid[0];
                        grid2 = listNewGrid[1];
                        nCol1 = 2 * grid1.nCol - grid2.nCol;
                        nRow1 = 2 * grid1.nRow - grid2.nRow;
                        Vector2 newPos2 = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol1, nRow1));
                        
                        // Relies on m_nRow and m_nCol already holding the first cell, which the
                        // loop above set.
                        moveLastConveyorTileToStart(listNewEles[0], newPos1, newPos2);
                        continue;
                    }
                    
                    Tile elem = listNewEles[i];
                    if (elem == null) continue;
                    Grid grid = listNewGrid[i];
                    Vector2 newPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(grid.nCol, grid.nRow));
                    // elem is declared inside the loop, so each callback marks its own tile stable
                    // after the 0.75 second tween.
                    LTDescr d = LeanTween.move(elem.gameObject, newPos, 0.75f);
                    d.setOnComplete(()=>{
                        elem.m_bStableFlag = true;
                    });
                }
            }
        }

        /// <summary>
        /// Moves the wrapped element in three steps: tween off the end to newPos1, snap to newPos2
        /// before the start, then tween onto the cell given by its m_nRow and m_nCol. It stays
        /// unstable through both tweens, about 1.5 seconds, against 0.75 for a normal step.
        /// </summary>
        public static void moveLastConveyorTileToStart(Tile elem0, Vector2 newPos1, Vector2 newPos2) {
            LTDescr d = LeanTween.move(elem0.gameObject, newPos1, 0.75f);
            d.setOnComplete(()=>{
                elem0.gameObject.transform.position = new Vector3(newPos2.x, newPos2.y, 0);
                Vector2 newPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(elem0.m_nCol, elem0.m_nRow));
                LTDescr d1 = LeanTween.move(elem0.gameObject, newPos, 0.75f);
                d1.setOnComplete(()=>{
                    elem0.m_bStableFlag = true;
                });
            });
        }
    }
}
