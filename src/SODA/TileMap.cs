/*
 * Runs one match-3 board: it holds the tile layers, turns mouse presses and drags into swaps or
 * booster use, and runs the per-frame loop that clears marked tiles, drops new ones, grows
 * obstacles and ends the level. Every layer is a flat array indexed by key = MapSize.x * row +
 * col. Most scans are limited to the live window given by the getSubBoard* bounds. Update
 * recomputes m_bGridStableFlag each frame and counts m_fStableTime while nothing moves; input,
 * removal, drops, shuffles and hints all wait on these. Delayed work runs through coroutines and
 * LeanTween callbacks that write back into the same flags and layers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SODA
{
    public class TileMap : MonoBehaviour
    {
        #region For big board
        /// <summary>
        /// When true, only a window of up to 9 by 9 cells of the board is live; the getSubBoard*
        /// bounds and the scroll logic in Update read this flag.
        /// </summary>
        public bool m_bBigBoardFlag = false;
        /// <summary>
        /// Whole-board size in cells; m_nTotalMapHeight bounds the window start row chosen when
        /// following a nut and feeds the vertical scroll offset.
        /// </summary>
        public int m_nTotalMapWidth;
        public int m_nTotalMapHeight;
        /// <summary>
        /// The nut the view follows when there is no sub-board list; it is fetched again from
        /// LevelDataMapUtil before each scroll check.
        /// </summary>
        public Tile m_followNutTile = null;
        /// <summary>
        /// Index into m_listSubBoardInfos of the live sub-board; checkBigBoardMove only ever
        /// increases it.
        /// </summary>
        public int m_nCurSubBoardIndex = 0;
        /// <summary>
        /// True while the board tween runs; Update returns early and input is refused until the
        /// tween's completion callback clears it.
        /// </summary>
        public bool m_bBigBoardMovingFlag;
        /// <summary>
        /// Set when a scroll is due; Update performs it after 0.95 s of stability and skips shuffle
        /// checks while it is set.
        /// </summary>
        public bool m_bBigBoardWaitingMoveFlag;
        /// <summary>
        /// Ordered sub-boards; when the list is empty, big-board mode follows a nut using
        /// m_gridSubBoardStart instead.
        /// </summary>
        public List<subBoardInfo> m_listSubBoardInfos = new List<subBoardInfo>();
        /// <summary>
        /// Parent object for jam corner sprites, created on first use by InitVertexJamCell.
        /// </summary>
        public GameObject m_jamCellDirObj = null;
        #endregion
        /// <summary>
        /// Layer size in cells, x columns by y rows; every key in this class uses MapSize.x as the
        /// row stride.
        /// </summary>
        public Vector2  MapSize;
        public Vector2  TileSize;
        public List<TileLayer> TileLayers;
        public int m_nVersion = -1;
        public int m_nEditorLevelID = 0;
        /// <summary>
        /// Window start cell in nut-follow mode; checkBigBoardMove_nut changes only its row.
        /// </summary>
        public Grid m_gridSubBoardStart = new Grid(0, 0);

        public Vector2 NewMapSize;
        public float PreviewSize;
        public int SelectedLayerIndex;
        public bool ShowEdit;
        /// <summary>
        /// Outline pieces built for the current sub-board; destroyed by HideCellMapInfo and rebuilt
        /// after every scroll.
        /// </summary>
        public List<GameObject> m_listCellGridItems = new List<GameObject>();
        /// <summary>
        /// Outline pieces for the whole board from InitMetaCellMap; hidden while a sub-board
        /// outline is shown.
        /// </summary>
        public List<GameObject> m_listBigMapAllCellGridItems = new List<GameObject>();
        /// <summary>
        /// Jam corner sprites keyed by getVertexKey, so each corner holds at most one sprite,
        /// re-skinned when its neighbors change.
        /// </summary>
        public Dictionary<int, VertexJamCell> m_dicVertexJamCells = new Dictionary<int, VertexJamCell>();

        public Dictionary<string, TileLayer> m_dictTileLayers = new Dictionary<string, TileLayer>();
        public Dictionary<string, int> MapCustomProb = new Dictionary<string, int>();
        /// <summary>
        /// Recomputed every Update: true only when every elem tile is stable; input, removal and
        /// drops all wait on it.
        /// </summary>
        public bool m_bGridStableFlag = false;
        /// <summary>
        /// World position of the press that picked m_srcTile; drag distance and direction are
        /// measured from it.
        /// </summary>
        private Vector3 m_posStart = Vector3.zero;
        public Dictionary<string, List<Tile>> m_dictTilesDir = new Dictionary<string, List<Tile>> ();
        public List<Across> m_acrossVector = new List<Across>();
        public List<BEAR> m_bears = new List<BEAR>();
        public List<WHEEL> m_wheels = new List<WHEEL>();
        /// <summary>
        /// Tile picked on press and the neighbor picked by dragging; swapOperate uses and then
        /// clears both.
        /// </summary>
        private Tile m_srcTile = null;
        private Tile m_desTile = null;
        /// <summary>
        /// Grid cell of the press; the drag direction is added to it to find the destination cell.
        /// </summary>
        private int m_nSrcRow = 0;
        private int m_nSrcCol = 0;
        private float m_fTimeShowGridDir = 3.0f;
        public enumGameStatus m_enumGameStatus = enumGameStatus.STATUS_RUNNING;

        #region game item
        private int m_nCurGameItemSelRow;
        private int m_nCurGameItemSelCol;
        private BoosterEffectObj m_GameItemSelEffect;
        private bool m_bShowGameItemSelEffect = false;
        #endregion

        #region game misic
        public int m_nSubLevelIndex = 0;
        public bool m_bRemoveNetTerrainFlag = false;
        #endregion
        /// <summary>
        /// Set after a successful swap or booster; Update clears it once the board settles 0.2 s
        /// and then runs the once-per-move steps such as obstacle growth.
        /// </summary>
        private bool m_bOperateFlag = false;
        /// <summary>
        /// Reset to 0 on each move; Update reads it after the board settles to choose a praise
        /// effect.
        /// </summary>
        public int m_nAutoMatchNum = 0;
        /// <summary>
        /// Set when white or black chocolate was removed this move; Update then skips that kind's
        /// growth once and clears the flag.
        /// </summary>
        public bool m_bDelWhiteCocFlag = false;
        public bool m_bDelBlackCocFlag = false;
        public bool m_bCheckUseProp5 = false;
        public bool m_bTwoProp5Time = false;
        public bool m_bSwapJamProp5 = false;
        public bool m_bUseFishPropTime = false;
        public bool m_bAutoRowProp = false;
        public bool m_bWin = false;
        public bool m_bShowGameOverUI = false;

        #region tip
        /// <summary>
        /// Seconds the grid has been stable in a row; any movement resets it, and many actions
        /// reset it to hold timed steps back.
        /// </summary>
        public float m_fStableTime;
        public List<Tile> m_listTipInfoTiles = new List<Tile>();
        public int m_nTipInfoNeighborNo = -1;
        public float m_fCheckPosErrorTime = 0.0f;
        public bool m_bEnableCheckPosError = false;
        public int m_nShuffleNum = 0;
        /// <summary>
        /// Seconds since the last no-move check; a check needs it above 1 s.
        /// </summary>
        public float m_fCheckShuffleTime;
        /// <summary>
        /// Stable seconds counted toward a hint; a hint shows after 6 s.
        /// </summary>
        public float m_fShowMatch3TipTime = 0.0f;
        /// <summary>
        /// Hint pair stored by the last match check; ShowTipInfo blinks them.
        /// </summary>
        public Tile m_tileMatch3Src = null;
        public Tile m_tileMatch3Des = null;
        public bool m_bTipEnable = false;
        public bool m_bShowTipInfoFlag = false;
        public bool m_bShuffleFlag = false;
        #endregion

        #region other
        /// <summary>
        /// PropType_5 tiles waiting to fire; Update fires and clears them once the grid is stable
        /// and no prop5-and-fish swap is pending.
        /// </summary>
        public List<Tile> m_listActiveProp5s = new List<Tile>();
        /// <summary>
        /// Live counts of nut1 and nut2 tiles, changed through addCurLevelNuts and
        /// reduceCurLevelNuts.
        /// </summary>
        public int m_nCurLevelNut1 = 0;
        public int m_nCurLevelNut2 = 0;
        public bool m_bPlayLandedSound = false;
        /// <summary>
        /// Limits the target-hit sound and effect to one per frame; Update clears it at the start
        /// of each frame.
        /// </summary>
        public bool m_bPlayTargetHitUISoundEffect = false;
        /// <summary>
        /// Set by the win blast; the first auto prop then waits 2.8 s instead of 0.3 s.
        /// </summary>
        private bool m_bCookieBlastFlag = false;
        public bool m_bUseAutoPropFinished = false; 
        public bool m_bGuidTime = false;
        public bool m_bGuid2Time = false;
        public int m_nCurGuid2Index = 0;
        /// <summary>
        /// When false, a won auto-run ends at once or after 3 s instead of firing auto props, and
        /// no shuffle is scheduled.
        /// </summary>
        public bool m_bLevelCanDropNewElem = true;
        public List<Tile> m_listNeedRemoveBottles = new List<Tile>();
        public bool m_bSodaLevel = false;
    

        public bool m_bSwapProp5AndBaseElem = false;
        public bool m_bSwapProp5AndPropFish = false;
        /// <summary>
        /// Elements travelling through portals; updatePortalElems shows an inactive one once it
        /// passes below its fValuey.
        /// </summary>
        public List<PortalElem> m_listPortalElems = new List<PortalElem>();
        public bool m_bUseBooster3Flag = false;


        #endregion

        /// <summary>
        /// Returns the map held by LevelDataMapUtil rather than this component, so static helpers
        /// reach whichever map is current.
        /// </summary>
        public static TileMap GetInstance()
        {
            return LevelDataMapUtil.instance.m_curTileMap;
        }

        /// <summary>
        /// Left column of the live window: 0 on a normal board, else the current sub-board's
        /// m_nStartx, or m_gridSubBoardStart.nCol when there is no sub-board list.
        /// </summary>
        public int getSubBoardStartX()
        {
            int nCol = 0;
            int nCount = m_listSubBoardInfos.Count;
            if (m_bBigBoardFlag)
            {
                if (nCount > 0)
                {
                    subBoardInfo tempInfo = m_listSubBoardInfos[m_nCurSubBoardIndex];
                    nCol = tempInfo.m_nStartx;
                }
                else
                {
                    nCol = m_gridSubBoardStart.nCol;
                }
            }
            return nCol;
        }

        /// <summary>
        /// First row of the live window, by the same rules as getSubBoardStartX applied to rows.
        /// </summary>
        public int getSubBoardStartY()
        {
            int nRow = 0;
            int nCount = m_listSubBoardInfos.Count;
            if (m_bBigBoardFlag)
            {
                if (nCount > 0)
                {
                    subBoardInfo tempInfo = m_listSubBoardInfos[m_nCurSubBoardIndex];
                    nRow = tempInfo.m_nStarty;
                }
                else
                {
                    nRow = m_gridSubBoardStart.nRow;
                }
            }
            return nRow;
        }

        /// <summary>
        /// Exclusive end column: MapSize.x on a normal board, else start + 9 capped at MapSize.x. A
        /// start of 5 on a 12-wide map gives 14, capped to 12. Tile loops use i &lt; end, while
        /// outline loops use i &lt;= end because they walk cell corners.
        /// </summary>
        public int getSubBoardEndX()
        {
            int nCol = (int)MapSize.x;
            int nCount = m_listSubBoardInfos.Count;
            if (m_bBigBoardFlag)
            {
                if (nCount > 0)
                {
                    subBoardInfo tempInfo = m_listSubBoardInfos[m_nCurSubBoardIndex];
                    nCol = tempInfo.m_nStartx + 9;
                }
                else
                {
                    nCol = m_gridSubBoardStart.nCol + 9;
                }
                nCol = nCol > (int)MapSize.x ? (int)MapSize.x : nCol;
            }
            return nCol;
        }

        /// <summary>
        /// Exclusive end row, the rule of getSubBoardEndX applied to MapSize.y.
        /// </summary>
        public int getSubBoardEndY()
        {
            int nRow = (int)MapSize.y;
            int nCount = m_listSubBoardInfos.Count;
            if (m_bBigBoardFlag)
            {
                if (nCount > 0)
                {
                    subBoardInfo tempInfo = m_listSubBoardInfos[m_nCurSubBoardIndex];
                    nRow = tempInfo.m_nStarty + 9;
                }
                else
                {
                    nRow = m_gridSubBoardStart.nRow + 9;
                }
                nRow = nRow > (int)MapSize.y ? (int)MapSize.y : nRow;
            }
            return nRow;
        }

        /// <summary>
        /// Adds to the level total held in LevelDataMapUtil, then converts the new total to a
        /// percent through LevelDropParamLoader and pushes it to the progress bar.
        /// </summary>
        public void addScore(int nScore)
        {
            LevelDataMapUtil.instance.m_nTotalScore += nScore;
            float fScorePercent = LevelDropParamLoader.getInstance().getCurLevelScorePercent(LevelDataMapUtil.instance.m_nLevelID, LevelDataMapUtil.instance.m_nTotalScore);
            LevelDataMapUtil.instance.m_GameSceneUI.SetProgress(fScorePercent);
        }

        /// <summary>
        /// Scores a tile by its Unity tag through SodaUtil.getScore.
        /// </summary>
        public void addTileScore(Tile tile)
        {
            string strCmpName = tile.tag;
            int nScore = SodaUtil.getScore(strCmpName);
            addScore(nScore);
        }

        public float getLevelScore()
        {
            return LevelDataMapUtil.instance.m_nTotalScore;
        }

        /// <summary>
        /// Continues a lost level: moves are raised to at least 5, not increased by 5, so 2 becomes
        /// 5 and 7 stays 7. Status, game-over, operate and stable-time state are reset so Update
        /// resumes normal play.
        /// </summary>
        public void add5MovesPlayOn()
        {
            if (LevelDataMapUtil.instance.m_nCurMoves < 5)
            {
                LevelDataMapUtil.instance.m_nCurMoves = 5;
            }
            if (LevelDataMapUtil.instance.m_GameSceneUI != null)
            {
                LevelDataMapUtil.instance.m_GameSceneUI.moveCount = LevelDataMapUtil.instance.m_nCurMoves;
            }
            m_enumGameStatus = enumGameStatus.STATUS_RUNNING;
            m_bShowGameOverUI = false;
            m_bOperateFlag = false;
            m_fStableTime = 0.0f;
        }

        /// <summary>
        /// Counts tiles of a goal kind in one layer over the whole map, not only the live window.
        /// Jam is delegated to SodaJamUtil; coc, bear, ice, cookie and bottle match families of
        /// tags; any other type must equal the tag exactly.
        /// </summary>
        public int getTargetNums(TileLayer layer, string strType)
        {
            if (strType == "jam")
            {
                int nJamNum = SodaJamUtil.getLevelCanJamGrids();
                return nJamNum;
            }
            int nums = 0;
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    // Keys are row-major: on a 9-wide map, column 3 of row 2 is 2*9+3 = 21.
                    int nKey = (int)(j * MapSize.x + i);
                    Tile tile = layer.Tiles[nKey];
                    if (tile == null)
                    {
                        continue;
                    }
                    string strTag = tile.tag;
                    if (strType == "coc")
                    {
                        if (strTag == "coc1" ||
                            strTag == "coc2")
                        {
                            nums += 1;
                        }
                    }
                    else if (strType == "bear")
                    {
                        if (strTag == "bear1_2" ||
                            strTag == "bear2_1" ||
                            strTag == "bear2_4" ||
                            strTag == "bear4_2" ||
                            strTag == "bear3_6" ||
                            strTag == "bear6_3")
                        {
                            nums += 1;
                        }
                    }
                    else if (strType == "ice")
                    {
                        if (strTag == "ice1" ||
                            strTag == "ice2")
                        {
                            nums += 1;
                        }
                    }
                    else if (strType == "cookie")
                    {
                        // Substring match, so every cookie stage tag counts; bottle below works
                        // the same way.
                        if (strTag.Contains("cookie"))
                        {
                            nums += 1;
                        }
                    }
                    else if (strType == "bottle")
                    {
                        if (strTag.Contains("bottle"))
                        {
                            nums += 1;
                        }
                    }
                    else
                    {
                        if (strTag == strType)
                        {
                            nums += 1;
                        }
                    }
                }                
            }
            return nums;
        }

        /// <summary>
        /// Marks the running scene as not the level editor before any Start runs.
        /// </summary>
        void Awake()
        {
            Config.EDITOR_FLAG = false;
        }

        void OnDestroy()
        {
        }

        void Start()
        {
        }

        /// <summary>
        /// Prepares the board after layers are loaded: records which sub-level this map belongs to
        /// (Update idles while another is current), registers this map with SodaUtil, then builds
        /// wheels, rainbow cakes, honeycombs and bubbles in that order.
        /// </summary>
        public void initTileMap()
        {
            m_nSubLevelIndex = LevelDataMapUtil.instance.m_nCurMapIndex;
            SodaUtil.InitTileMapInstance(this);
            initWheels();
            SodaRainbowCakeUtil.initRainbowCakes(this);
            SodaHoneycombUtil.initHoneycombs();
            SodaBubbleUtil.initBubbles();
        }

#region cache go

        /// <summary>
        /// Shared pool of effect GameObjects; static, so it outlives any one map.
        /// </summary>
        public static List<CACHEGAMEOBJECT> m_listGOsCache = new List<CACHEGAMEOBJECT>();

        /// <summary>
        /// Destroys every pooled object and refills the pool with 10 fresh inactive ones.
        /// </summary>
        public static void initEffectGoCache()
        {
            int nSize = m_listGOsCache.Count;
            for (int i = 0; i < nSize; i++)
            {
                UnityEngine.GameObject.DestroyObject(m_listGOsCache[i].go);
            }
            m_listGOsCache.Clear();

            for (int i = 0; i < 10; i++)
            {
                CACHEGAMEOBJECT go = new CACHEGAMEOBJECT();
                go.bUsed = false;
                go.go = new UnityEngine.GameObject();
                go.go.SetActive(false);
                m_listGOsCache.Add(go);
            }
        }

        /// <summary>
        /// Hands out the first pooled object that is not in use and not destroyed, marking it used
        /// and active. When all are taken a new object is made outside the pool. Nothing in this
        /// class sets bUsed back to false.
        /// </summary>
        public static GameObject getCacheEffectGO()
        {
            int nSize = m_listGOsCache.Count;
            for (int i = 0; i < nSize; i++)
            {
                CACHEGAMEOBJECT go = m_listGOsCache[i];
                if (go.bUsed)
                {
                    continue;
                }
                if (go.go == null)
                {
                    continue;
                }

                go.bUsed = true;
                go.go.SetActive(true);
                return go.go;
            }

            GameObject goNew = new UnityEngine.GameObject();
            return goNew;
        }

#endregion

        /// <summary>
        /// Returns the live count for nut1 or nut2, and -1 for any other tag.
        /// </summary>
        public int getCurLevelNuts(string strTag)
        {
            if (strTag == "nut1")
            {
                return m_nCurLevelNut1;
            }
            if (strTag == "nut2")
            {
                return m_nCurLevelNut2;
            }
            return (-1);
        }


        /// <summary>
        /// Other tags leave both counts unchanged.
        /// </summary>
        public void addCurLevelNuts(string strTag)
        {
            if (strTag == "nut1")
            {
                m_nCurLevelNut1++;
                return;
            }
            if (strTag == "nut2")
            {
                m_nCurLevelNut2++;
                return;
            }
        }


        public void reduceCurLevelNuts(string strTag)
        {
            if (strTag == "nut1")
            {
                m_nCurLevelNut1--;
                return;
            }
            if (strTag == "nut2")
            {
                m_nCurLevelNut2--;
                return;
            }
        }

        /// <summary>
        /// Runs at level start to hide editor-only layers (meta, dir, soda, noInit, boardNum,
        /// gingerPos, portal) and to place marker tiles. The meta, dir, soda and probability layers
        /// are read without null checks, so they must exist; the others are optional.
        /// </summary>
        public void hideMetaAndDirLayer()
        {
            TileLayer metaLayer = SodaUtil.getLayerByName("meta");
            TileLayer dirLayer = SodaUtil.getLayerByName("dir");
            TileLayer noInitLayer = SodaUtil.getLayerByName("noInit");
            TileLayer nutInfoLayer = SodaUtil.getLayerByName("nutInfo");
            TileLayer gingerPosLayer = SodaUtil.getLayerByName("gingerPos");
            TileLayer boardNumLayer = SodaUtil.getLayerByName("boardNum");
            TileLayer portalLayer = SodaUtil.getLayerByName("portal");
            TileLayer sodaLayer = SodaUtil.getLayerByName("soda");
            TileLayer probTileLayer = SodaUtil.getLayerByName("probability");
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    int nKey = (int)(MapSize.x * j + i);

                    Tile metaTile = metaLayer.Tiles[nKey];
                    if(metaTile != null)
                    {
                        // Plain meta cells are hidden; other meta tiles stay visible and turn 90
                        // degrees when the cell drops sideways.
                        if (metaTile.tag == "meta")
                        {
                            metaTile.gameObject.SetActive(false);
                        }
                        else
                        {
                            enumDropDir dropDir = SodaUtil.getGridDropDir(j, i);
                            switch (dropDir)
                            {
                                case enumDropDir.DropDir_LR:
                                case enumDropDir.DropDir_RL:
                                    {
                                        metaTile.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
                                    }
                                    break;
                                default:
                                    break;
                            }                            
                        }
                    }                    

                    Tile dirTile = dirLayer.Tiles[nKey];
                    if (dirTile != null)
                    {
                        dirTile.gameObject.SetActive(false);
                    }
                    Tile sodaTile = sodaLayer.Tiles[nKey];
                    if (sodaTile != null)
                    {
                        sodaTile.gameObject.SetActive(false);
                    }
                    if (noInitLayer != null)
                    {
                        Tile noInitTile = noInitLayer.Tiles[nKey];
                        if (noInitTile != null)
                        {
                            noInitTile.gameObject.SetActive(false);
                        }
                    }
                    if (boardNumLayer != null)
                    {
                        Tile boardNumTile = boardNumLayer.Tiles[nKey];
                        if (boardNumTile != null)
                        {
                            boardNumTile.gameObject.SetActive(false);
                        }
                    }
                    if (gingerPosLayer != null)
                    {
                        Tile supperGingerNumTile = gingerPosLayer.Tiles[nKey];
                        if (supperGingerNumTile != null)
                        {
                            supperGingerNumTile.gameObject.SetActive(false);
                        }
                    }
                    if (nutInfoLayer != null)
                    {
                        Tile nutOutTile = nutInfoLayer.Tiles[nKey];
                        if (nutOutTile != null)
                        {
                            string strTag = nutOutTile.tag;
                            if(strTag == "nutOut")
                            {
                                // nutOut markers move off their cell position: 0.25 down on soda
                                // levels, 0.75 up otherwise.
                                float fScaleY = -0.25f;
                                if (!m_bSodaLevel)
                                {
                                    fScaleY = 0.75f;
                                }
                                Vector2 v1 = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(j, i));
                                nutOutTile.transform.position = new Vector3(v1.x, v1.y + fScaleY, 0);
                            }                            
                        }
                    }
                    if (portalLayer != null)
                    {
                        Tile portalTile = portalLayer.Tiles[nKey];
                        if (portalTile != null)
                        {
                            // Portal tiles are hidden and replaced by an in or out particle effect
                            // chosen from m_strTag.
                            portalTile.gameObject.SetActive(false);
                            enumParticleEffectType enumType = enumParticleEffectType.EnumPSEffectType_PORTALIN;
                            if (portalTile.m_strTag == "portalOut")
                            {
                                enumType = enumParticleEffectType.EnumPSEffectType_PORTALOUT;
                            }
                            ParticleEffectObj.CreateAndShow(portalTile, enumType);
                        }
                    }

                    // Probability tiles sit one unit above their cell and start their idle effect.
                    Tile probTTile = probTileLayer.Tiles[nKey];
                    if (probTTile != null)
                    {
                        float fScaleY = 1.0f;
                        Vector2 v1 = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(j, i));
                        probTTile.transform.position = new Vector3(v1.x, v1.y + fScaleY, 0);
                        probTTile.playProbTileEffectIdle();
                    }
                }
            }
        }

        /// <summary>
        /// Default overload: only tiles tagged meta count as holes.
        /// </summary>
        bool isMetaGrid(int nCol, int nRow)
        {
            return isMetaGrid(nCol, nRow, false);
        }

        /// <summary>
        /// Tells whether a cell is a hole. With bCellMap true any tile in the meta layer counts,
        /// which outline building relies on; otherwise only the meta tag does.
        /// </summary>
        bool isMetaGrid(int nCol, int nRow, bool bCellMap)
        {
            int nKey = (int)(MapSize.x * nRow + nCol);
            TileLayer tileLayer = SodaUtil.getLayerByName("meta");
            if(tileLayer != null)
            {
                Tile tile = tileLayer.Tiles[nKey];
                if (tile != null)
                {
                    if (bCellMap)
                    {
                        return true;
                    }
                    if (tile.tag == "meta")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the outline sprite for the corner at (column,row), shared by cells
        /// (column-1,row-1), (column,row-1), (column-1,row) and (column,row). A corner flag is 1
        /// when that cell lies inside the bounds and is not a hole. Corners with no playable cell
        /// or four playable cells get an empty name and no sprite. For corner (0,0) with cell (0,0)
        /// playable only the right-top flag is 1, giving back1_4.
        /// </summary>
        string getCellName(int column, int row, bool bFullMap)
        {
            int nLeftTop = 0;
            int nRightTop = 0;
            int nLeftBottom = 0;
            int nRightBottom = 0;
            int nStartX = 0;
            int nStartY = 0;
            int nEndX = (int)MapSize.x;
            int nEndY = (int)MapSize.y;
            // With bFullMap false the bounds come from the live window, so the outline closes
            // around the sub-board edge.
            if (!bFullMap)
            {
                nStartX = getSubBoardStartX();
                nStartY = getSubBoardStartY();
                nEndX = getSubBoardEndX();
                nEndY = getSubBoardEndY();
            }
            if (column > nStartX && row > nStartY)
            {
                nLeftBottom = isMetaGrid(column - 1, row - 1, true) ? 0 : 1;
            }
            if (column < nEndX && row > nStartY)
            {
                nRightBottom = isMetaGrid(column, row - 1, true) ? 0 : 1;
            }
            if (column > nStartX && row < nEndY)
            {
                nLeftTop = isMetaGrid(column - 1, row, true) ? 0 : 1;
            }
            if (column < nEndX && row < nEndY)
            {
                nRightTop = isMetaGrid(column, row, true) ? 0 : 1;
            }
            // Names follow the count of playable neighbors: back1_* one, back2_* two side by side,
            // back2x_* two diagonal, back3_* three.
            if (nLeftTop == 0 && nRightTop == 0 && nLeftBottom == 0 && nRightBottom == 1)
            {
                return "back1_1";
            }
            else if (nLeftTop == 0 && nRightTop == 0 && nLeftBottom == 1 && nRightBottom == 0)
            {
                return "back1_2";
            }
            else if (nLeftTop == 1 && nRightTop == 0 && nLeftBottom == 0 && nRightBottom == 0)
            {
                return "back1_3";
            }
            else if (nLeftTop == 0 && nRightTop == 1 && nLeftBottom == 0 && nRightBottom == 0)
            {
                return "back1_4";
            }
            else if (nLeftTop == 1 && nRightTop == 1 && nLeftBottom == 0 && nRightBottom == 0)
            {
                return "back2_1";
            }
            else if (nLeftTop == 0 && nRightTop == 0 && nLeftBottom == 1 && nRightBottom == 1)
            {
                return "back2_3";
            }
            else if (nLeftTop == 0 && nRightTop == 1 && nLeftBottom == 0 && nRightBottom == 1)
            {
                return "back2_2";
            }
            else if (nLeftTop == 1 && nRightTop == 0 && nLeftBottom == 1 && nRightBottom == 0)
            {
                return "back2_4";
            }
            else if (nLeftTop == 1 && nRightTop == 0 && nLeftBottom == 0 && nRightBottom == 1)
            {
                return "back2x_2";
            }
            else if (nLeftTop == 0 && nRightTop == 1 && nLeftBottom == 1 && nRightBottom == 0)
            {
                return "back2x_1";
            }
            else if (nLeftTop == 0 && nRightTop == 1 && nLeftBottom == 1 && nRightBottom == 1)
            {
                return "back3_1";
            }
            else if (nLeftTop == 1 && nRightTop == 0 && nLeftBottom == 1 && nRightBottom == 1)
            {
                return "back3_2";
            }
            else if (nLeftTop == 1 && nRightTop == 1 && nLeftBottom == 1 && nRightBottom == 0)
            {
                return "back3_3";
            }
            else if (nLeftTop == 1 && nRightTop == 1 && nLeftBottom == 0 && nRightBottom == 1)
            {
                return "back3_4";
            }
            return string.Empty;
        }

        /// <summary>
        /// Same four-corner scheme as getCellName, but a corner counts when its cell has jam,
        /// bounds are always the full map, and four jam cells give 15 so inner corners also get a
        /// sprite.
        /// </summary>
        private string getJamCellName(int column, int row)
        {
            bool leftTopHasJam = false, rightTopHasJam = false, leftBottomHasJam = false, rightBottomHasJam = false;

            int nStartX = 0;
            int nStartY = 0;
            int nEndX = (int)MapSize.x;
            int nEndY = (int)MapSize.y;

            if (column > nStartX && row > nStartY)
            {
                int nKey1 = (int)(MapSize.x * (row - 1) + column - 1);
                leftBottomHasJam = SodaJamUtil.isGridHasJam(nKey1);
            }
            if (column < nEndX && row > nStartY)
            {
                int nKey2 = (int)(MapSize.x * (row - 1) + column);
                rightBottomHasJam = SodaJamUtil.isGridHasJam(nKey2);
            }
            if (column > nStartX && row < nEndY)
            {
                int nKey3 = (int)(MapSize.x * (row) + column - 1);
                leftTopHasJam = SodaJamUtil.isGridHasJam(nKey3);
            }
            if (column < nEndX && row < nEndY)
            {
                int nKey4 = (int)(MapSize.x * (row) + column);
                rightTopHasJam = SodaJamUtil.isGridHasJam(nKey4);
            }
            
            if (leftTopHasJam == false && rightTopHasJam == false && leftBottomHasJam == false && rightBottomHasJam == true )
            {
                return "01";
            }
            else if (leftTopHasJam == false && rightTopHasJam == false && leftBottomHasJam == true && rightBottomHasJam == false)
            {
                return "02";
            }
            else if (leftTopHasJam == true && rightTopHasJam == false && leftBottomHasJam == false && rightBottomHasJam == false )
            {
                return "03";
            }
            else if (leftTopHasJam == false && rightTopHasJam == true && leftBottomHasJam == false && rightBottomHasJam == false )
            {
                return "04";
            }
            else if (leftTopHasJam == true && rightTopHasJam == true && leftBottomHasJam == false  && rightBottomHasJam == false )
            {
                return "09";
            }
            else if (leftTopHasJam == false && rightTopHasJam == false && leftBottomHasJam == true && rightBottomHasJam == true)
            {
                return "10";
            }
            else if (leftTopHasJam == false && rightTopHasJam == true && leftBottomHasJam == false && rightBottomHasJam == true)
            {
                return "07";
            }
            else if (leftTopHasJam == true && rightTopHasJam == false && leftBottomHasJam == true && rightBottomHasJam == false)
            {
                return "08";
            }
            else if (leftTopHasJam == true && rightTopHasJam == false && leftBottomHasJam == false && rightBottomHasJam == true)
            {
                return "06";
            }
            else if (leftTopHasJam == false && rightTopHasJam == true && leftBottomHasJam == true && rightBottomHasJam == false)
            {
                return "05";
            }
            else if (leftTopHasJam == false && rightTopHasJam == true && leftBottomHasJam == true && rightBottomHasJam == true)
            {
                return "11";
            }
            else if (leftTopHasJam == true && rightTopHasJam == false && leftBottomHasJam == true && rightBottomHasJam == true)
            {
                return "12";
            }
            else if (leftTopHasJam == true && rightTopHasJam == true && leftBottomHasJam == true && rightBottomHasJam == false)
            {
                return "13";
            }
            else if (leftTopHasJam == true && rightTopHasJam == true && leftBottomHasJam == false && rightBottomHasJam == true)
            {
                return "14";
            }
            else if (leftTopHasJam == true && rightTopHasJam == true && leftBottomHasJam == true && rightBottomHasJam == true)
            {
                return "15";
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds or refreshes a jam corner sprite at every corner of the map, (MapSize.x+1) by
        /// (MapSize.y+1) of them.
        /// </summary>
        public void InitJamLayerGridInfo()
        {
            for (int i = 0; i <= MapSize.x; i++)
            {
                for (int j = 0; j <= MapSize.y; j++)
                {
                   bool bHasJamCell = InitVertexJamCell(i, j);
                   if (!bHasJamCell)
                   {
                       continue;
                   }
                }
            }
        }

        /// <summary>
        /// Corners form a grid one wider than cells, so keys use MapSize.x+1 as stride: on a 9-wide
        /// map corner (3,2) is 10*2+3 = 23.
        /// </summary>
        public int getVertexKey(int nCol, int nRow)
        {
            int nKey = (int)((MapSize.x+1) * nRow + nCol);
            return nKey;
        }

        /// <summary>
        /// Makes the jam sprite at one corner match its neighbors. Returns false when no sprite
        /// belongs there; an existing sprite is kept if its name matches and re-skinned otherwise;
        /// else a new sprite is created and recorded under the corner key.
        /// </summary>
        public bool InitVertexJamCell(int nCol, int nRow)
        {
            if (m_jamCellDirObj == null)
            {
                m_jamCellDirObj = new GameObject();
                m_jamCellDirObj.transform.SetParent(this.transform);
                m_jamCellDirObj.name = "jamCellObj";
            }
            string strName = getJamCellName(nCol, nRow);
            if (strName == string.Empty)
            {
                return false;
            }
            int nVertexKey = getVertexKey(nCol, nRow);
            bool bFlag = m_dicVertexJamCells.ContainsKey(nVertexKey);
            if (bFlag)
            {
                string strName2 = m_dicVertexJamCells[nVertexKey].strJamCellName;
                if (strName == strName2)
                {
                    return true;
                }
                else
                {
                    Sprite spriteNew = LevelDataMapUtil.instance.m_dictJamCellSprites[strName];
                    GameObject cellItem = m_dicVertexJamCells[nVertexKey].jamCellItem;
                    SpriteRenderer sr = cellItem.GetComponent<SpriteRenderer>();
                    sr.sprite = spriteNew;
                }
                return true;
            }
            Sprite sprite = LevelDataMapUtil.instance.m_dictJamCellSprites[strName];
            GameObject go = new GameObject();
            go.transform.SetParent(m_jamCellDirObj.transform);
            go.name = "jamCell_" + nCol.ToString() + "_" + nRow.ToString();
            SpriteRenderer sr2 = go.AddComponent<SpriteRenderer>();
            sr2.sprite = sprite;
            sr2.sortingLayerName = "jam";
            sr2.sortingOrder = 0;
            sr2.material = LevelDataMapUtil.instance.m_customSpriteMaterial;

            // Offset by half a cell so the sprite sits on the corner between four cells.
            Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol - 0.5f, nRow - 0.5f));
            go.transform.position = new Vector2(pos.x, pos.y);
            go.transform.localScale = new Vector3(1, 1, 1);

            VertexJamCell vertexJamCell = new VertexJamCell();
            vertexJamCell.strJamCellName = strName;
            vertexJamCell.jamCellItem = go;
            m_dicVertexJamCells.Add(nVertexKey, vertexJamCell);
            return true;
        }

        /// <summary>
        /// Builds the full-board look once: outline pieces on every corner, kept in
        /// m_listBigMapAllCellGridItems, then a checkerboard block under each cell without a meta
        /// tile. Does nothing when the meta layer is missing.
        /// </summary>
        public void InitMetaCellMap()
        {
            TileLayer metaLayer = SodaUtil.getLayerByName("meta");
            if (metaLayer == null)
            {
                return;
            }
            GameObject cellMapDirObj = new GameObject();
            cellMapDirObj.transform.SetParent(this.transform);
            cellMapDirObj.name = "cellMapObj";
            for (int i = 0; i <= MapSize.x; i++)
            {
                for (int j = 0; j <= MapSize.y; j++)
                {
                    string strName = getCellName(i, j, true);
                    if (strName == string.Empty)
                    {
                        continue;
                    }
                    Sprite sprite = LevelDataMapUtil.instance.m_dictCellMapSprites[strName];
                    GameObject go = new GameObject();
                    go.transform.SetParent(cellMapDirObj.transform);
                    go.name = "cell_" + i.ToString() + "_" + j.ToString();
                    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
                    sr.sprite = sprite;
                    sr.sortingLayerName = "bubble";
                    sr.sortingOrder = 0;
                    sr.material = LevelDataMapUtil.instance.m_customCellMapMaskMaterial;

                    Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(i - 0.5f, j - 0.5f));
                    go.transform.position = new Vector2(pos.x, pos.y);
                    go.transform.localScale = new Vector3(1, 1, 1);

                    m_listBigMapAllCellGridItems.Add(go);
                }
            }


            string block1Name = "block1";
            string block2Name = "block2";
            Sprite block1 = LevelDataMapUtil.instance.m_dictCellMapSprites[block1Name];
            Sprite block2 = LevelDataMapUtil.instance.m_dictCellMapSprites[block2Name];
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    int nKey = (int)(MapSize.x * j + i);
                    Tile metaTile = metaLayer.Tiles[nKey];
                    if (metaTile != null)
                    {
                        continue;
                    }
                    GameObject go = new GameObject();
                    go.transform.SetParent(cellMapDirObj.transform);
                    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
                    // Checkerboard: even column+row sums get block2, so (0,0) is block2 and (1,0)
                    // is block1.
                    if ((j + i) % 2 == 0)
                    {
                        sr.sprite = block2;
                        go.name = "block2_" + i.ToString() + "_" + j.ToString();
                    }
                    else
                    {
                        sr.sprite = block1;
                        go.name = "block1_" + i.ToString() + "_" + j.ToString();
                    }
                    sr.sortingLayerName = "Default";
                    sr.sortingOrder = 0;
                    sr.material = LevelDataMapUtil.instance.m_customSpriteMaskMaterial;

                    Vector2 grid = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(i, j));

                    go.transform.position = new Vector2(grid.x, grid.y);
                    go.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Reparents the elem_5 or bottle elem, any portal tile and any elemBear tile at one key
        /// under the given transform, so they follow its motion.
        /// </summary>
        public void SetAniTileTransform(int nTileKey, Transform transform)
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer portalLayer = SodaUtil.getLayerByName("portal");
            TileLayer bearLayer = SodaUtil.getLayerByName("elemBear");

            Tile tile = elemLayer.Tiles[nTileKey];
            if (tile != null)
            {
                string strTag = tile.m_strTag;
                if (strTag == "elem_5")
                {
                    tile.gameObject.transform.SetParent(transform);
                }
                else if (strTag.Contains("_bottle"))
                {
                    tile.gameObject.transform.SetParent(transform);
                }
            }

            Tile tile2 = portalLayer.Tiles[nTileKey];
            if (tile2 != null)
            {
                tile2.gameObject.transform.SetParent(transform);
            }

            Tile tileBear = bearLayer.Tiles[nTileKey];
            if (tileBear != null)
            {
                tileBear.gameObject.transform.SetParent(transform);
            }
        }

        /// <summary>
        /// Undoes InitBigBoardCellMap before a scroll: shows the full-board outline again, destroys
        /// the sub-board pieces and hides probability images.
        /// </summary>
        public void HideCellMapInfo()
        {
            int nSize = this.m_listBigMapAllCellGridItems.Count;
            for (int i = 0; i < nSize; i++)
            {
                this.m_listBigMapAllCellGridItems[i].SetActive(true);
            }
            nSize = this.m_listCellGridItems.Count;
            for (int i = 0; i < nSize; i++)
            {
                GameObject go = this.m_listCellGridItems[i];
                GameObject.Destroy(go);
            }
            m_listCellGridItems.Clear();

            SodaUtil.hideProbTileImage();
        }

        /// <summary>
        /// Hides the full-board outline and builds one around the live window only, using inclusive
        /// corner bounds. Each call makes a new cellMapObj parent.
        /// </summary>
        public void InitBigBoardCellMap()
        {
            int nSize = this.m_listBigMapAllCellGridItems.Count;
            for (int i = 0; i < nSize; i++)
            {
                this.m_listBigMapAllCellGridItems[i].SetActive(false);
            }
            GameObject cellMapDirObj = new GameObject();
            cellMapDirObj.transform.SetParent(this.transform);
            cellMapDirObj.name = "cellMapObj";

            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();

            for (int i = nStartX; i <= nEndX; i++)
            {
                for (int j = nStartY; j <= nEndY; j++)
                {
                    string strName = getCellName(i, j, false);
                    if (strName == string.Empty)
                    {
                        continue;
                    }
                    Sprite sprite = LevelDataMapUtil.instance.m_dictCellMapSprites[strName];
                    GameObject go = new GameObject();
                    go.transform.SetParent(cellMapDirObj.transform);
                    go.name = "cell_" + i.ToString() + "_" + j.ToString();
                    SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
                    sr.sprite = sprite;
                    sr.sortingLayerName = "bubble";
                    sr.sortingOrder = 0;
                    sr.material = LevelDataMapUtil.instance.m_customCellMapMaskMaterial;

                    Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(i - 0.5f, j - 0.5f));
                    go.transform.position = new Vector2(pos.x, pos.y);
                    go.transform.localScale = new Vector3(1, 1, 1);

                    m_listCellGridItems.Add(go);
                }
            }
            SodaUtil.showProbTileImage();
        }

        /// <summary>
        /// True when a booster has nothing to hit in the cell: no cover (net, netTerrain, trans,
        /// cookie, ice, coc) and the elem is missing, a nut or a rainbow cake. Covered cells and
        /// ordinary elems give false.
        /// </summary>
        bool isGridNoElem(int nkey)
        {
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");

            if (netLayer.Tiles[nkey] != null)
            {
                return false;
            }

            if (netTerrainLayer.Tiles[nkey] != null)
            {
                return false;
            }

            if (transLayer.Tiles[nkey] != null)
            {
                return false;
            }

            if (cookieLayer.Tiles[nkey] != null)
            {
                return false;
            }
            if (iceLayer.Tiles[nkey] != null)
            {
                return false;
            }

            if (cocLayer.Tiles[nkey] != null)
            {
                return false;
            }

            Tile tile = elemLayer.Tiles[nkey];
            if (tile != null)
            {
                string strTag = tile.m_strTag;
                if (strTag.Contains("nut"))
                {
                    return true;
                }
                else if (strTag.Contains("rainbowcake"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Logs the pointer's world position.
        /// </summary>
        public void onMiddleMouseDown()
        {
            Vector3 pos = Input.mousePosition;
            Vector3 posTile = Camera.main.ScreenToWorldPoint(pos);
            float fx = posTile.x;
            float fy = posTile.y;

            CookieLog.Log(fx +  "   ,   " + fy);
        }

        void testMiddleMouse()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            Tile elem0 = elemLayer.Tiles[0];
            elem0.m_bStableFlag = false;
            Tile elem1 = elemLayer.Tiles[1];
            Tile elem6 = elemLayer.Tiles[6];
            Vector3 pos = elem6.gameObject.transform.position;
            LTDescr descr = LeanTween.move(elem0.gameObject, pos, 3f);
            descr.setOnComplete(() => {
                elem0.m_bStableFlag = true;
            });
            StartCoroutine(testMiddleMouseFun());
        }

        IEnumerator testMiddleMouseFun()
        {
            float ftime = 1.5f;
            yield return new WaitForSeconds(ftime);
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            Tile elem0 = elemLayer.Tiles[0];
            Tile elem1 = elemLayer.Tiles[1];
            Vector3 pos1 = elem1.gameObject.transform.position;
            UnityEngine.Object.Destroy(elem0.gameObject);
        }

        /// <summary>
        /// Handles a press. With a booster active it selects the target cell or cancels; otherwise
        /// it picks the pressed elem as a swap source. Presses are ignored unless the grid is
        /// stable, no guide runs, play is running and moves remain.
        /// </summary>
        public void onLeftMouseDown()
        {
            if (!m_bGridStableFlag  || m_bGuidTime)
            {
                return;
            }
            if (m_enumGameStatus != enumGameStatus.STATUS_RUNNING)
            {
                return;
            }
            if (LevelDataMapUtil.instance.m_nCurMoves <= 0)
            {
                return;
            }
            // Cleared for every new press so only the coming swap can set them.
            m_bSwapProp5AndBaseElem = false;
            m_bSwapProp5AndPropFish = false;
            Vector3 pos = Input.mousePosition;
            Vector3 posTile = Camera.main.ScreenToWorldPoint(pos);

            // During the second guide only the guided cell accepts a press: the grid distance
            // |dx|+|dy| must be at most 0.5.
            if (m_bGuid2Time)
            {
                Vector2 posTile2 = SodaUtil.TransformPositionToGridIndex(posTile);
                Grid grid = Util.getGuideHandGrid(RamData.level, m_nCurGuid2Index);
                float fdis = System.Math.Abs(posTile2.x - grid.nCol) + System.Math.Abs(posTile2.y - grid.nRow);
                if (fdis > 0.5f)
                {
                    return;
                }
                GuidInfo2PanelScript.CloseGuide2Panel();
                m_fStableTime = 0.0f;
            }

            if (SodaUtil.IsInTileMap(posTile))
            {
                Vector2 index = SodaUtil.TransformPositionToGridIndex(posTile);
                index = SodaUtil.ClampGridIndex(index);
                m_nSrcRow = (int)index.y;
                m_nSrcCol = (int)index.x;
                string strItemKey = LevelDataMapUtil.instance.m_GameSceneUI.getCurGameItemKey();

                TileLayer metaLayer = SodaUtil.getLayerByName("meta");
                TileLayer elemLayer = SodaUtil.getLayerByName("elem");
                int nkey = (int)(MapSize.x * m_nSrcRow + m_nSrcCol);
                // A booster on a non-hole cell either cancels (nothing to hit) or remembers the
                // cell and shows the selection effect; the booster fires later, on release.
                if (metaLayer.Tiles[nkey] == null && strItemKey != string.Empty)
                {
                    if (isGridNoElem(nkey))
                    {
                        if (strItemKey != string.Empty)
                        {
                            LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                        }
                        return;
                    }
                    m_nCurGameItemSelRow = m_nSrcRow;
                    m_nCurGameItemSelCol = m_nSrcCol;
                    Vector3 v2 = SodaUtil.GetGridIndexPosInWorldSpace(new Vector3(m_nSrcCol, m_nSrcRow, -5f));
                    this.m_GameItemSelEffect = SodaUtil.useGameItemSelEffect(v2,strItemKey);
                    this.m_bShowGameItemSelEffect = true;
                    return;
                }
                else if (metaLayer.Tiles[nkey] != null)
                {
                    // Pressing a hole drops any booster selection, then falls through to the swap
                    // checks.
                    if (this.m_bShowGameItemSelEffect)
                    {
                        this.m_bShowGameItemSelEffect = false;
                        this.m_GameItemSelEffect.removeEffect();
                    }
                    if (strItemKey != string.Empty)
                    {
                        LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                    }
                }

                int nKey = (int)(MapSize.x * index.y + index.x);

                if(nKey < 0 || nKey > elemLayer.Tiles.Length)
                {
                    return;
                }

                Tile tileElem = elemLayer.Tiles[nKey];
                if (tileElem == null)
                {
                    return;
                }

                // Rainbow cakes and elems under net, netTerrain or trans cannot be dragged.
                if (tileElem.m_strTag == "rainbowcake")
                {
                    return;
                }

                TileLayer netLayer = SodaUtil.getLayerByName("net");
                Tile netTile = netLayer.Tiles[nKey];
                if (netTile != null)
                {	    
                    return;                    
                }

                TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
                Tile netTerrainTile = netTerrainLayer.Tiles[nKey];
                if (netTerrainTile != null)
                {	    
                    return;                    
                }

                TileLayer transLayer = SodaUtil.getLayerByName("trans");
                Tile transTile = transLayer.Tiles[nKey];
                if (transTile != null)
                {			
                    return;                    
                }
                m_posStart = posTile;
                m_srcTile = elemLayer.Tiles[nKey];
                if (m_srcTile != null)
                {
                    HideTipInfo();
                    // Enlarges the picked tile to 1.15 as press feedback; the swap or the release
                    // scales it back.
                    LeanTween.scale(m_srcTile.gameObject, new Vector3(1.15f,1.15f,1.0f), 0.1f);
                }
            }
        }

        /// <summary>
        /// Runs every frame the button is held. It keeps the booster selection effect on the cell
        /// under the pointer, then turns a drag of 0.2 to 2 world units into a swap with the
        /// neighbor along the larger axis.
        /// </summary>
        public void onLeftMouseDownMove()
        {
            if (!m_bGridStableFlag)
            {
                return;
            }
            if (m_enumGameStatus != enumGameStatus.STATUS_RUNNING)
            {
                return;
            }

            Vector3 pos = Input.mousePosition;
            Vector3 posTile = Camera.main.ScreenToWorldPoint(pos);

            Vector2 index = SodaUtil.TransformPositionToGridIndex(posTile);
            index = SodaUtil.ClampGridIndex(index);
            int row = (int)index.y;
            int col = (int)index.x;
            string strItemKey = LevelDataMapUtil.instance.m_GameSceneUI.getCurGameItemKey();

            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nkey = (int)(MapSize.x * row + col);

            if (SodaUtil.IsInTileMap(posTile))
            {
                Tile elem = elemLayer.Tiles[nkey];
                bool bCanMoveFlag = false;
                if (elem != null)
                {
                    bCanMoveFlag = elem.isCanMove();
                }
                // True only with booster GAMEITEM_KEY[2] over a tile that cannot move, or over no
                // tile, which cancels that booster.
                bCanMoveFlag = !bCanMoveFlag && (strItemKey == Config.GAMEITEM_KEY[2]);
                if (bCanMoveFlag && strItemKey != string.Empty && this.m_bShowGameItemSelEffect)
                {
                    this.m_bShowGameItemSelEffect = false;
                    this.m_GameItemSelEffect.removeEffect();
                    LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                }

                bool bNoElemGridFlag = isGridNoElem(nkey);
                // Over a cell with something to hit the selection effect slides there in 0.05 s
                // and the method stops; over an empty cell the booster is cancelled.
                if (!bNoElemGridFlag && strItemKey != string.Empty && this.m_bShowGameItemSelEffect)
                {
                    if(m_nCurGameItemSelRow != row || m_nCurGameItemSelCol != col)
                    {
                        GameObject goEffectObj = this.m_GameItemSelEffect.getEffectGO();
                        Vector2 v2 = SodaUtil.GetGridIndexPosInWorldSpace(new Vector3(col, row, -5f));

                        m_nCurGameItemSelRow = row;
                        m_nCurGameItemSelCol = col;
                        if (goEffectObj != null)
                        {
                            LeanTween.move(goEffectObj, v2, 0.05f);
                        }
                    }
                    return;
                }
                else if (bNoElemGridFlag && strItemKey != string.Empty && this.m_bShowGameItemSelEffect)
                {
                    this.m_bShowGameItemSelEffect = false;
                    this.m_GameItemSelEffect.removeEffect();
                    LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                }
                
            }
            else
            {
                if (this.m_bShowGameItemSelEffect)
                {
                    this.m_bShowGameItemSelEffect = false;
                    this.m_GameItemSelEffect.removeEffect();
                    LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                }
            }
            float fDis = Vector3.Distance(posTile, m_posStart);
            // Under 0.2 the drag is too short to read; past 2 it is ignored.
            if (m_srcTile == null || fDis < 0.2f || fDis > 2f)
            {
                return;
            }
            int desRow = m_nSrcRow;
            int desCol = m_nSrcCol;
            Vector3 delta = posTile - m_posStart;
            // The larger axis wins: a drag of (0.5,-0.3) picks the next column, one of (0.1,-0.4)
            // the previous row index.
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                if (delta.x > 0)
                {
                    desCol += 1;
                }
                else
                {
                    desCol -= 1;
                }
            }
            else
            {
                if (delta.y > 0)
                {
                    desRow += 1;
                }
                else
                {
                    desRow -= 1;
                }
            }


            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();

            // The destination must lie inside the live window, and the same blockers as for the
            // source apply.
            if (desRow >= nStartY && desRow < nEndY && desCol >= nStartX && desCol < nEndX)
            {
                int desKey = (int)(MapSize.x * desRow + desCol);
                TileLayer elemLayer1 = SodaUtil.getLayerByName("elem");
                if (elemLayer1 == null)
                {
                    return;
                }
                if(desKey < 0 || desKey > elemLayer1.Tiles.Length)
                {
                    return;
                }
                Tile tileDesElem = elemLayer1.Tiles[desKey];
                if (tileDesElem == null)
                {
                    return;
                }
                if (tileDesElem.m_strTag == "rainbowcake")
                {
                    return;
                }

                TileLayer netLayer = SodaUtil.getLayerByName("net");
                Tile netTile = netLayer.Tiles[desKey];
                if (netTile != null)
                {
                    return;
                }

                TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
                Tile netTerrainTile = netTerrainLayer.Tiles[desKey];
                if (netTerrainTile != null)
                {
                    return;
                }

                TileLayer transLayer = SodaUtil.getLayerByName("trans");
                Tile transTile = transLayer.Tiles[desKey];
                if (transTile != null)
                {
                    return;
                }
                m_desTile = elemLayer1.Tiles[desKey];
                LeanTween.scale(m_srcTile.gameObject, new Vector3(1f, 1f, 1f), 0.2f);
                this.swapOperate();
            }
        }

        /// <summary>
        /// Tries the swap chosen by dragging; only orthogonal neighbors, distance 1, pass. Per-move
        /// state is reset and the grid marked unstable before SwapCookieUtil decides. A real swap
        /// costs one move and sets m_bOperateFlag for Update's after-move steps; a refused one only
        /// plays a sound. Both tiles are cleared either way, so another swap needs a new press.
        /// </summary>
        void swapOperate()
        {

   
            if (m_srcTile == null || m_desTile == null)
            {
                return;
            }
            int nRow = m_srcTile.m_nRow;
            int nCol = m_srcTile.m_nCol;
            int nDesRow = m_desTile.m_nRow;
            int nDesCol = m_desTile.m_nCol;
            int dis = Mathf.Abs(nRow - nDesRow) + Mathf.Abs(nCol - nDesCol);
            if (dis != 1)
            {
                return;
            }
            m_nAutoMatchNum = 0;
            m_bGridStableFlag = false;
            m_bDelWhiteCocFlag = false;
            m_bDelBlackCocFlag = false;

            #region init
            // Portal elements are tracked per move.
            m_listPortalElems.Clear();
            #endregion
            bool bSwapped = SwapCookieUtil.swapOperate(ref m_srcTile, ref m_desTile);
            if (bSwapped)
            {
                AudioManager.instance.PlaySwapSound();
                m_bEnableCheckPosError = true;
                m_bOperateFlag = true;
                SodaUtil.resetGingermanFlag();
                LevelDataMapUtil.instance.m_GameSceneUI.m_bNoOperateFlag = false;

                if (RamData.m_bClimbFlag)
                {
                    DBHandler.instance.bClimbIngameFlag = true;
                }


                // The spent move is mirrored into the UI counter right away.
                LevelDataMapUtil.instance.m_nCurMoves -= 1; 
                
                if (LevelDataMapUtil.instance.m_GameSceneUI != null)
                {
                    LevelDataMapUtil.instance.m_GameSceneUI.moveCount = LevelDataMapUtil.instance.m_nCurMoves;
                }
            }
            else
            {
                AudioManager.instance.PlaySwapWrongSound();
            }
            m_srcTile = null;
            m_desTile = null;
        }

        /// <summary>
        /// Handles release: shrinks any picked tile and forgets it. If a booster cell was chosen
        /// and the release lands on a non-hole cell in the map, the booster fires on the cell
        /// chosen while dragging, not the release cell. Play not running, release outside the map
        /// or on a hole cancels the booster.
        /// </summary>
        public void onLeftMouseUp()
        {
            if (m_srcTile != null)
            {
                LeanTween.scale(m_srcTile.gameObject, new Vector3(1f, 1f, 1f), 0.2f);
                m_srcTile = null;
            }
            if(!m_bGridStableFlag)
            {
                return;
            }
            if (m_enumGameStatus != enumGameStatus.STATUS_RUNNING)
            {
                if(this.m_bShowGameItemSelEffect)
                {
                    this.m_bShowGameItemSelEffect = false;
                    this.m_GameItemSelEffect.removeEffect();
                }
                LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                return;
            }
            if (m_srcTile != null)
            {
                LeanTween.scale(m_srcTile.gameObject, new Vector3(1f, 1f, 1f), 0.15f);
            }
            Vector3 pos = Input.mousePosition;
            Vector3 posTile = Camera.main.ScreenToWorldPoint(pos);

            if (!SodaUtil.IsInTileMap(posTile))
            {
                if (this.m_bShowGameItemSelEffect)
                {
                    this.m_bShowGameItemSelEffect = false;
                    this.m_GameItemSelEffect.removeEffect();
                    LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                }
                return;
            }
            TileLayer metaLayer = SodaUtil.getLayerByName("meta");
            Vector2 index = SodaUtil.TransformPositionToGridIndex(posTile);
            index = SodaUtil.ClampGridIndex(index);
            int row = (int)index.y;
            int col = (int)index.x;
            string strItemKey = LevelDataMapUtil.instance.m_GameSceneUI.getCurGameItemKey();
            int nKey = (int)(MapSize.x * row + col);
            bool metaFlag = metaLayer.Tiles[nKey] != null;
            if (metaFlag)
            {
                if (this.m_bShowGameItemSelEffect)
                {
                    this.m_bShowGameItemSelEffect = false;
                    this.m_GameItemSelEffect.removeEffect();
                }
                LevelDataMapUtil.instance.m_GameSceneUI.CancelUseGameItem();
                return;
            }

            if (strItemKey != string.Empty && this.m_bShowGameItemSelEffect)
            {
                useGlobalItem(strItemKey, this.m_nCurGameItemSelRow, this.m_nCurGameItemSelCol);
                LevelDataMapUtil.instance.m_GameSceneUI.useGameItem();
            } 
        }

        /// <summary>
        /// Plays the booster effect and schedules each of the three booster kinds 0.5 s later; any
        /// other key schedules nothing.
        /// </summary>
        void useGlobalItem(string strItemKey, int row, int col)
        {
            AudioManager.instance.PlayUseBoostSound();
            m_nAutoMatchNum = 0;
            m_fStableTime = 0.0f;
            this.m_GameItemSelEffect.useBoosterItemEffect();
            if (strItemKey == Config.GAMEITEM_KEY[0])
            {
                delayDealGameItem(strItemKey, row, col, 0.5f);
            }
            else if (strItemKey == Config.GAMEITEM_KEY[1])
            {
                delayDealGameItem(strItemKey, row, col, 0.5f);
            }
            else if (strItemKey == Config.GAMEITEM_KEY[2])
            {
                delayDealGameItem(strItemKey, row, col, 0.5f);
            }
        }

        void delayDealGameItem(string strItemKey, int row, int col, float ftime)
        {
            StartCoroutine(delayDealGameItemFun(strItemKey, row, col, ftime));            
        }

        /// <summary>
        /// Applies a booster: GAMEITEM_KEY[0] hits one cell, [1] clears the cross through the cell,
        /// [2] runs useBooster3. Afterwards the operate flag and both chocolate flags are set, so
        /// Update's after-move step runs but skips chocolate growth for this turn.
        /// </summary>
        public IEnumerator delayDealGameItemFun(string strItemKey, int row, int col, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nkey = (int)(MapSize.x * row + col);
            if (strItemKey == Config.GAMEITEM_KEY[0])
            {
                Tile fishTile = elemLayer.Tiles[nkey];
                if (fishTile != null)
                {
                    // A fish prop on a jam grid gets m_bJamBeeFlag; every booster path here uses
                    // remove type 3.
                    bool bJamFlag = SodaJamUtil.isJamGrid(nkey);
                    if (fishTile.m_enumPropType == enumPROPTYPE.PropType_FISH && bJamFlag)
                    {
                        fishTile.m_bJamBeeFlag = true;
                    }
                    fishTile.m_nRemoveType = 3;
                }
                useBoosterPropToElem(nkey);
            }
            else if (strItemKey == Config.GAMEITEM_KEY[1])
            {
                SodaJamUtil.checkJamGridProp4Vand4H(nkey);
                AudioManager.instance.PlayCrossLineBlastSound();

                int nStartX = getSubBoardStartX();
                int nStartY = getSubBoardStartY();
                int nEndX = getSubBoardEndX();
                int nEndY = getSubBoardEndY();

                // First pass only asks whether any cell of the cross is a jam grid. Each arm walks
                // out from the cell and stops after a cell where isNoNetPretzelKey is true, the
                // same stop rule the clearing pass uses.
                bool jamBeeFlag = false;
                for (int m = row; m >= nStartY; m--)
                {
                    int nKey = (int)(MapSize.x * m + col);
                    jamBeeFlag |= SodaJamUtil.isJamGrid(nKey);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }
                for (int m = row + 1; m < nEndY; m++)
                {
                    int nKey = (int)(MapSize.x * m + col);
                    jamBeeFlag |= SodaJamUtil.isJamGrid(nKey);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }
                for (int m = col; m >= nStartX; m--)
                {
                    if (m == col)
                    {
                        continue;
                    }
                    int nKey = (int)(MapSize.x * row + m);
                    jamBeeFlag |= SodaJamUtil.isJamGrid(nKey);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }
                for (int m = col + 1; m < nEndX; m++)
                {
                    if (m == col)
                    {
                        continue;
                    }
                    int nKey = (int)(MapSize.x * row + m);
                    jamBeeFlag |= SodaJamUtil.isJamGrid(nKey);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }

                Vector2 posNew = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));
                SodaUtil.useEffect(posNew, enumParticleEffectType.EnumPSEffectType_EFFECT4HV);
                // Clearing pass: the centre is handled by the first arm, so the other arms start
                // one step away. PropType_2T tiles are passed over untouched and the walk goes on
                // past them. When any jam was found, every fish prop in the cross gets
                // m_bJamBeeFlag.
                for (int m = row; m >= nStartY; m--)
                {
                    int nKey = (int)(MapSize.x * m + col);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    Tile propTile = elemLayer.Tiles[nKey];
                    if (propTile != null)
                    {
                        if (propTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                        {
                            continue;
                        }
                        propTile.m_nRemoveType = 3;
                        if (jamBeeFlag && propTile.m_enumPropType == enumPROPTYPE.PropType_FISH)
                        {
                            propTile.m_bJamBeeFlag = true;
                        }
                    }
                    useBoosterPropToElem(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }
                for (int m = row + 1; m < nEndY; m++)
                {
                    int nKey = (int)(MapSize.x * m + col);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    Tile propTile = elemLayer.Tiles[nKey];
                    if (propTile != null)
                    {
                        if (propTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                        {
                            continue;
                        }
                        propTile.m_nRemoveType = 3;
                        if (jamBeeFlag && propTile.m_enumPropType == enumPROPTYPE.PropType_FISH)
                        {
                            propTile.m_bJamBeeFlag = true;
                        }
                    }
                    useBoosterPropToElem(nKey);

                    if (bNWFlag)
                    {
                        break;
                    }
                }
                for (int m = col - 1; m >= nStartX; m--)
                {
                    int nKey = (int)(MapSize.x * row + m);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    Tile propTile = elemLayer.Tiles[nKey];
                    if (propTile != null)
                    {
                        if (propTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                        {
                            continue;
                        }
                        propTile.m_nRemoveType = 3;
                        if (jamBeeFlag && propTile.m_enumPropType == enumPROPTYPE.PropType_FISH)
                        {
                            propTile.m_bJamBeeFlag = true;
                        }
                    }
                    useBoosterPropToElem(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }
                for (int m = col + 1; m < nEndX; m++)
                {
                    int nKey = (int)(MapSize.x * row + m);
                    bool bNWFlag = SodaPretzelUtil.isNoNetPretzelKey(nKey);
                    Tile propTile = elemLayer.Tiles[nKey];
                    if (propTile != null)
                    {
                        if (propTile.m_enumPropType == enumPROPTYPE.PropType_2T)
                        {
                            continue;
                        }
                        propTile.m_nRemoveType = 3;
                        if (jamBeeFlag && propTile.m_enumPropType == enumPROPTYPE.PropType_FISH)
                        {
                            propTile.m_bJamBeeFlag = true;
                        }
                    }
                    useBoosterPropToElem(nKey);
                    if (bNWFlag)
                    {
                        break;
                    }
                }
            }
            else if (strItemKey == Config.GAMEITEM_KEY[2])
            {
                useBooster3(nkey);
            }
            m_bOperateFlag = true;
            m_bDelWhiteCocFlag = true;
            m_bDelBlackCocFlag = true;
            m_fStableTime = 0.0f;
        }

        /// <summary>
        /// Removes whatever the booster hits at one key through SodaUtil.useRemovePropInKey.
        /// </summary>
        void useBoosterPropToElem(int nkey)
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            Tile tile = elemLayer.Tiles[nkey];
            SodaUtil.useRemovePropInKey(nkey,false);
        }


        /// <summary>
        /// Marks the grid unstable and arms the prop5 check. An empty or immovable cell is just
        /// removed; a movable tile goes to SwapCookieUtil.UseBooster3Fun with m_bUseBooster3Flag
        /// set.
        /// </summary>
        void useBooster3(int nkey)
        {
            m_bGridStableFlag = false;
            m_bCheckUseProp5 = true;

            TileLayer elemLayer = SodaUtil.getLayerByName("elem");

            Tile tile = elemLayer.Tiles[nkey];
            if (tile == null)
            {
                SodaUtil.useRemovePropInKey(nkey, false);
                return;
            }
            if (!tile.isCanMove())
            {
                SodaUtil.useRemovePropInKey(nkey, false);
                return;
            }

            m_bUseBooster3Flag = true;
            SwapCookieUtil.UseBooster3Fun(tile);

        }

        /// <summary>
        /// Destroys the tile's object after ftime seconds; its layer slot is not touched.
        /// </summary>
        public void delayDetroyElem(Tile tile, float ftime)
        {
            StartCoroutine(delayDetroyElemFun(tile, ftime));
        }

        IEnumerator delayDetroyElemFun(Tile tile, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            UnityEngine.Object.DestroyObject(tile.gameObject);
        }


        /// <summary>
        /// Marks the tile for removal after ftime seconds, so a later removal pass takes it.
        /// </summary>
        public void delayRemoveElem(Tile tile, float ftime)
        {
            StartCoroutine(delayRemoveElemFun(tile, ftime));
        }

        IEnumerator delayRemoveElemFun(Tile tile, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            SodaUtil.markTileNeedRemove(ref tile);
        }


        public void delayRemoveElem(Tile tile, float ftime,bool bImmediately)
        {
            StartCoroutine(delayRemoveElemFun(tile, ftime,bImmediately));
        }


        /// <summary>
        /// After the delay a destroyed tile is skipped. m_bMovePropElemComplete is set so Update's
        /// completion check can pass; bImmediately removes at once through removeTile, otherwise
        /// the tile is only marked.
        /// </summary>
        IEnumerator delayRemoveElemFun(Tile tile, float ftime, bool bImmediately)
        {
            yield return new WaitForSeconds(ftime);
            if (tile == null)
            {
                yield break;
            }
            tile.m_bMovePropElemComplete = true;
            if (bImmediately)
            {
                tile.m_bIsNeedRemove = true;
                removeTile(tile.gameObject);
            }
            else
            {
                SodaUtil.markTileNeedRemove(ref tile);
            }
        }

        /// <summary>
        /// First half of a squash bounce: stretches to 1.3 by 1.2 in 0.03 s, then
        /// setPropScaleComplete2 returns it to normal size over 0.15 s and marks it stable.
        /// </summary>
        public void setPropScaleComplete1(object obj)
        {
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile != null)
            {
                LTDescr t = LeanTween.scale(tile.gameObject, new Vector3(1.3f, 1.2f, 1f), 0.03f);
                t.setOnComplete(setPropScaleComplete2).setOnCompleteParam(tile.gameObject);
            }
        }

        public void setPropScaleComplete2(object obj)
        {
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile != null)
            {
                LeanTween.scale(tile.gameObject, new Vector3(1f, 1f, 1f), 0.15f);
                tile.m_bStableFlag = true;
            }
        }

        /// <summary>
        /// Takes a tile off the board for good: it is flagged removed and scored. A grid elem also
        /// empties its elem slot, and if it carried a reward prop a new tile of that prop fills the
        /// same cell.
        /// </summary>
        void delTileNow(Tile tile)
        {
            if (tile == null)
            {
                return;
            }
            tile.m_bHasRemoved = true;
            addTileScore(tile);

            // Tiles flagged as outside the grid and bubbles only lose their object; the elem slot
            // is left alone.
            if (!tile.m_bGridElemFlag || !tile.isGridElem() || tile.m_strTag == "bubble")
            {
                UnityEngine.Object.DestroyObject(tile.gameObject);
            }
            else
            {
                TileLayer elemlayer = SodaUtil.getLayerByName("elem");
                int nRow = tile.m_nRow;
                int nCol = tile.m_nCol;
                int nkey = (int)(MapSize.x * tile.m_nRow + tile.m_nCol);


                SodaBubbleUtil.checkRemoveBubble(nkey);

                // Reward data is read before Destroy so the new tile can take the old tile's prop
                // type, direction and 2T swap flag.
                enumPROPTYPE eRewardProp = tile.m_enumRewardPropType;
                string strRewardPropTag = tile.getRewardPropTag();
                string strDirTag = tile.m_dirTag;
                bool bSwap2BombFlag = tile.m_bSwap2BombFlag;

                UnityEngine.Object.DestroyObject(tile.gameObject);
                elemlayer.Tiles[nkey] = null;
                if (strRewardPropTag != string.Empty)
                {
                    Tile rewardTile = SodaUtil.getTileByTag(strRewardPropTag);
                    rewardTile.m_bHasRewardProp = true;
                    // The new tile's m_bHasRewardProp stays true for 0.1 s.
                    delayResetTileRewardFlag(0.1f, rewardTile);

                    tile.m_enumRewardPropType = enumPROPTYPE.PropType_NULL;
                    rewardTile.m_enumPropType = eRewardProp;
                    rewardTile.m_nRow = nRow;
                    rewardTile.m_nCol = nCol;
                    rewardTile.m_dirTag = strDirTag;

                    Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
                    rewardTile.gameObject.transform.position = pos;
                    elemlayer.Tiles[nkey] = rewardTile;

                    rewardTile.m_bStableFlag = true;
                    // The new tile makes the grid unstable, so Update re-checks before any drop.
                    m_bGridStableFlag = false;
                    bool bClickOnFlag = false;
                    if (eRewardProp == enumPROPTYPE.PropType_5)
                    {
                        rewardTile.m_strSamekindSubTag = string.Empty;
                        rewardTile.play5Elementbreath();
                    }
                    // A 2T reward stays unmarked and pulses until it fires; other rewards show a
                    // creation effect for 0.6 s.
                    if (eRewardProp == enumPROPTYPE.PropType_2T)
                    {
                        bClickOnFlag = true;
                        rewardTile.m_bSwap2BombFlag = bSwap2BombFlag;
                        rewardTile.m_bIsNeedRemove = false;
                    }

                    if (bClickOnFlag)
                    {
                        ParticleEffectObj.CreateAndShow(rewardTile, enumParticleEffectType.EnumPSEffectType_BOMBT2);
                        scaleTileAnimation(rewardTile.gameObject);
                    }
                    else
                    {
                        ParticleEffectObj effectobj = ParticleEffectObj.CreateAndShow(rewardTile, enumParticleEffectType.EnumPSEffectType_CreateProp);
                        effectobj.delayRemoveEffect(0.6f);
                    }
                }
            }
        }

        /// <summary>
        /// Endless 1.08 ping-pong pulse on a tile's object.
        /// </summary>
        public void scaleTileAnimation(object obj)
        {
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile != null)
            {
                LeanTween.scale(go, new Vector3(1.08f, 1.08f, 1f), 0.2f).setLoopPingPong();
            }
        }

        public IEnumerator delaySetElemStableFlagFun(float ftime, Tile elem)
        {
            yield return new WaitForSeconds(ftime);
            if (elem != null)
            {
                elem.m_bStableFlag = true;
            }
        }

        public void delaySetElemStableFlag(float ftime, Tile elem)
        {
            StartCoroutine(delaySetElemStableFlagFun(ftime, elem));
        }

        public IEnumerator resetTileRewardFlagFun(float ftime, Tile tile)
        {
            yield return new WaitForSeconds(ftime);
            if (tile != null)
            {
                tile.m_bHasRewardProp = false;
            }
        }

        public void delayResetTileRewardFlag(float ftime, Tile tile)
        {
            StartCoroutine(resetTileRewardFlagFun(ftime, tile));
        }


        /// <summary>
        /// Plays the sound first, then marks the tile behind obj for removal; a null or non-tile
        /// object stops after the sound.
        /// </summary>
        public void removeProp5(object obj)
        {
            AudioManager.instance.PlayColorBombSound();
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile == null)
            {
                return;
            }
            SodaUtil.markTileNeedRemove(ref tile);
        }

        /// <summary>
        /// Removal step used by tween callbacks and direct calls; PropType_2T tiles are refused.
        /// Goal tiles count toward the goal and fly to the goal icon, bottles after a 0.5 s save
        /// effect; others may show a delete effect. Pretzels and bottles add their own sound and
        /// bottle handling before delTileNow runs.
        /// </summary>
        public void removeTile(object obj)
        {
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile == null)
            {
                return;
            }
            if (tile.m_enumPropType == enumPROPTYPE.PropType_2T)
            {
                return;
            }
            bool bTargetType = LevelDataMapUtil.instance.isTargetType(tile.tag);
            if (bTargetType)
            {
                LevelDataMapUtil.instance.addCollectTargetNum(tile.tag, 1, 0);
                bool bBottleFlag = tile.isBottleElem();
                if (bBottleFlag)
                {
                    ParticleEffectObj eftObj = ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_SAVEELEMBOTTLE);
                    float eftTime = 0.5f;
                    Vector2 eftPos = tile.gameObject.transform.position;
                    if (eftObj != null)
                    {
                        eftObj.delayRemoveEffect(eftTime);
                        eftPos = eftObj.gameObject.transform.position;
                    }
                    // The bottle's flight starts from the save effect's position once that effect
                    // ends.
                    StartCoroutine(delayCollectBottleFun(tile.tag, eftPos, eftTime));
                }
                else
                {
                    Vector2 posEffect = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(tile.m_nCol, tile.m_nRow));
                    playCollectTargetEffect(tile.tag, posEffect);
                }
            }
            else
            {
                if (tile.m_bPlayDelElemEffect)
                {
                    ParticleEffectObj eObj = ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_DelElem);
                    float fRemoveTime = 1.5f;
                    eObj.delayRemoveEffect(fRemoveTime);
                }                
            }
            if (tile.m_strTag == "pretzel")
            {
                AudioManager.instance.PlayCookieLoopBreakSound();
            }
            bool bFlag = tile.isBottleElem();
            if (bFlag)
            {
                AudioManager.instance.PlayBubbleSound();
                SodaUtil.useSodaBottle(tile);
            }

            delTileNow(tile);
        }

        public IEnumerator delayDelTile(Tile tile)
        {
            yield return new WaitForSeconds(0.25f);
            delTileNow(tile);
        }


        /// <summary>
        /// Runs when a collected item reaches the goal icon: restores the canvas sort order, clears
        /// the fly flag, bumps the goal counter for the tag and pulses the goal icon. Tests run in
        /// order, so elemBear is caught before the wider bear test. The hit sound and effect play
        /// at most once per frame.
        /// </summary>
        private void setCollectTargetComplete(object obj)
        {
            LevelDataMapUtil.instance.m_CanvasRender.sortingOrder = 0;
            LevelDataMapUtil.instance.m_bFlyTargetTimeFlag = false;
            string strTag = obj as string;
            if (strTag == null)
            {
                CookieLog.Log("---error!---- void setCollectTargetComplete(object obj)");
                return;
            }
            if (strTag == "net")
            {
                LevelDataMapUtil.instance.m_targetParams.addNet();
            }
            else if (strTag == "balloon")
            {
                LevelDataMapUtil.instance.m_targetParams.addBalloon();
            }
            else if (strTag == "rainbowcake")
            {
                LevelDataMapUtil.instance.m_targetParams.addRainbowCake();
            }
            else if (strTag == "bubble")
            {
                LevelDataMapUtil.instance.m_targetParams.addBubble();
            }
            else if (strTag == "jam")
            {
                LevelDataMapUtil.instance.m_targetParams.addJam();
            }
            else if (strTag == "netTerrain")
            {
                LevelDataMapUtil.instance.m_targetParams.addNetTerrain(1);
            }
            else if (strTag == "ice1")
            {
                LevelDataMapUtil.instance.m_targetParams.addIce();
            }
            else if (strTag == "cookie1")
            {
                LevelDataMapUtil.instance.m_targetParams.addCookie();
            }
            else if (strTag == "coc1")
            {
                LevelDataMapUtil.instance.m_targetParams.addCocWhite(1);
            }
            else if (strTag == "blackcoc")
            {
                LevelDataMapUtil.instance.m_targetParams.addCocBlack(1);
            }
            else if (strTag == "elemBear")
            {
                LevelDataMapUtil.instance.m_targetParams.addElemBear();
            }
            else if (strTag.Contains("bear"))
            {
                LevelDataMapUtil.instance.m_targetParams.addBear();
            }
            else if (strTag.Contains("_bottle"))
            {
                LevelDataMapUtil.instance.m_targetParams.addBottle();
            }
            else if (strTag == "nut1")
            {
                LevelDataMapUtil.instance.m_targetParams.addNut1();
            }
            else if (strTag == "nut2")
            {
                LevelDataMapUtil.instance.m_targetParams.addNut2();
            }
            string strKey = LevelTargetInfoLoader.getInstance().getTargetKeyByTag(strTag);
            GameObject targetGo = LevelDataMapUtil.instance.m_GameSceneUI.getTargetGO(strKey);
            if (!LeanTween.isTweening(targetGo))
            {
                LeanTween.scale(targetGo, new Vector3(1.05f, 1.05f, 1f), 0.1f).setRepeat(2).setLoopPingPong();
            }
            if (!m_bPlayTargetHitUISoundEffect)
            {
                m_bPlayTargetHitUISoundEffect = true;
                AudioManager.instance.PlayTargetCollectedSound();               
                
                Vector2 posEffect = LevelDataMapUtil.instance.m_GameSceneUI.GetTargetUIWorldPos(strKey);

                enumParticleEffectType enumeffect = enumParticleEffectType.EnumPSEffectType_TARGETHITUI;
                ParticleEffectObj eObj = ParticleEffectObj.CreateAndShow(posEffect, enumeffect);
                eObj.delayRemoveEffect(1f);
            }
        }

        /// <summary>
        /// Creates the moving visual for a collected goal. Cover tags get a flying particle plus a
        /// delete burst, tags containing man get a jump clip, bottles a save effect. It returns
        /// null when none applies, and the caller then flies a copy of the tile. The black test
        /// comes before coc, so blackcoc gets its own effect.
        /// </summary>
        GameObject getCollectEffectTargetObj(string strTag, Vector2 posEffect, float ftime)
        {
            GameObject goEffect = null;
            if (strTag.Contains("ice") ||
                strTag.Contains("coc") ||
                strTag.Contains("netTerrain") ||
                strTag.Contains("elemBear") ||
                strTag.Contains("bubble") ||
                strTag.Contains("jam"))
            {
                enumParticleEffectType enumType = enumParticleEffectType.EnumPSEffectType_NULL;
                if (strTag.Contains("ice"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_COLLECTICE;
                }
                else if (strTag.Contains("netTerrain"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_COLLECTNETTERRAIN;
                }
                else if (strTag.Contains("black"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_COLLECTBLACKCOC;
                }
                else if (strTag.Contains("coc"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_COLLECTCOC;
                }
                else if (strTag.Contains("elemBear"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_SAVEELEMBEAR;
                }
                else if (strTag.Contains("bubble"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_COLLECTBUBBLE;
                }
                else if (strTag.Contains("jam"))
                {
                    enumType = enumParticleEffectType.EnumPSEffectType_COLLECTJAM;
                }
                ParticleEffectObj eObj = ParticleEffectObj.CreateAndShow(posEffect, enumType);
                goEffect = eObj.getEffectGO();
                // The flying effect outlives the flight by 0.2 s.
                eObj.delayRemoveEffect(ftime + 0.2f);
                ParticleEffectObj eObj2 = ParticleEffectObj.CreateAndShow(posEffect, enumParticleEffectType.EnumPSEffectType_DelElem,strTag);
                eObj2.delayRemoveEffect(1.5f);
            }
            else if (strTag.Contains("man"))
            {
                MultiClipEffectObj eObj = MultiClipEffectObj.CreateAndShow(posEffect, strTag, true);
                eObj.playMultiClipEffect(enumMultiClipEffectType.EnumGingermanEffectType_Jump);
                goEffect = eObj.getEffectGO();
                eObj.delayRemoveEffect(ftime + 0.1f);
            }
            else if (strTag.Contains("bottle"))
            {
                ParticleEffectObj eObj = ParticleEffectObj.CreateAndShow(posEffect, enumParticleEffectType.EnumPSEffectType_SAVEELEMBOTTLE,strTag);
                // Without a save effect for the tag, the caller flies a copy of the tile instead.
                if (eObj != null)
                {
                    goEffect = eObj.getEffectGO();
                    eObj.delayRemoveEffect(ftime + 0.2f);
                }
            }
            return goEffect;
        }

        /// <summary>
        /// Flies an existing particle effect to the goal icon. The path bends at a point level with
        /// the start, 60% of the way across: from (0,0) to (5,4) the bend is (3,0), length 3 + 4.47
        /// = 7.47, time 0.16 * 7.47^0.7, about 0.65 s. Bears shrink to 0.2 during flight.
        /// </summary>
        void playCollectTargetEffect(string strTag, ParticleEffectObj psEffectObj)
        {
            Vector2 posEffect = psEffectObj.gameObject.transform.position;

            // The canvas goes far back while items fly; setCollectTargetComplete sets it back to
            // 0.
            LevelDataMapUtil.instance.m_CanvasRender.sortingOrder = -1000;
            m_fStableTime = 0.0f;
            string strKey = LevelTargetInfoLoader.getInstance().getTargetKeyByTag(strTag);
            if (strKey == string.Empty)
            {
                CookieLog.Log("-----error!!---removeNonBaseElemTile----");
            }
            Vector2 posTarget = LevelDataMapUtil.instance.m_GameSceneUI.GetTargetUIWorldPos(strKey);

            float fMidX = 0.4f * posEffect.x + 0.6f * posTarget.x;
            Vector2 posPathMid = new Vector2(fMidX, posEffect.y);
            float d1 = Vector2.Distance(posEffect, posPathMid);
            float d2 = Vector2.Distance(posPathMid, posTarget);
            float fPathLength = d1 + d2;
            float fTimeScale = (float)Math.Pow(fPathLength, 0.7);
            float ftime = 0.16f * fTimeScale;

            GameObject goMove = psEffectObj.getEffectGO();
            LTBezierPath ltpath = new LTBezierPath(new Vector3[] { posEffect, posPathMid, posPathMid, posTarget });
            LTDescr descr = LeanTween.move(goMove, ltpath.pts, ftime).setEase(LeanTweenType.easeInCubic).setOrientToPath2d(false);
            psEffectObj.delayRemoveEffect(ftime);
            descr.setOnComplete(setCollectTargetComplete).setOnCompleteParam(strTag);
            float fScale2 = 1.0f;
            if (strTag.Contains("bear"))
            {
                fScale2 = 0.2f;
            }
            LeanTween.scale(goMove, new Vector3(fScale2, fScale2, fScale2), ftime).setEase(LeanTweenType.easeInCubic);
        }

        /// <summary>
        /// Same path and timing as the particle overload, starting from a world position. If no
        /// effect object exists, a copy of the tile is made from its tag, drawn on the UI sorting
        /// layer and destroyed 0.1 s after arrival.
        /// </summary>
        void playCollectTargetEffect(string strTag, Vector2 posTargetElem)
        {
            LevelDataMapUtil.instance.m_CanvasRender.sortingOrder = -1000;
            m_fStableTime = 0.0f;
            string strKey = LevelTargetInfoLoader.getInstance().getTargetKeyByTag(strTag);
            if (strKey == string.Empty)
            {
                CookieLog.Log("-----error!!---removeNonBaseElemTile----");
            }
            Vector2 posTarget = LevelDataMapUtil.instance.m_GameSceneUI.GetTargetUIWorldPos(strKey);

            Vector2 posEffect = posTargetElem;

            float fMidX = 0.4f * posEffect.x + 0.6f * posTarget.x;
            Vector2 posPathMid = new Vector2(fMidX, posEffect.y);
            float d1 = Vector2.Distance(posEffect, posPathMid);
            float d2 = Vector2.Distance(posPathMid, posTarget);
            float fPathLength = d1 + d2;
            float fTimeScale = (float)Math.Pow(fPathLength, 0.7);
            float ftime = 0.16f * fTimeScale;

            GameObject goMove = getCollectEffectTargetObj(strTag, posEffect, ftime);
            if (goMove == null)
            {
                string strTag2 = strTag;
                // Bear tags are reduced to one orientation each before making the copy.
                if (strTag == "bear2_1")
                {
                    strTag2 = "bear1_2";
                }else if (strTag == "bear4_2")
                {
                    strTag2 = "bear2_4";
                }else if (strTag == "bear6_3")
                {
                    strTag2 = "bear3_6";
                }
                Tile tile = SodaUtil.getTileByTag(strTag2);
                if (strTag2.Contains("bear"))
                {
                    initBearSprite(tile);
                }
                tile.m_bGridElemFlag = false;
                tile.gameObject.transform.position = new Vector3(posTargetElem.x, posTargetElem.y, -5f);
                SpriteRenderer sr = tile.GetComponent<SpriteRenderer>();
                sr.sortingLayerName = "UI";
                sr.sortingOrder = 10;
                sr.material = LevelDataMapUtil.instance.m_spriteDefaultMaterial;
                goMove = tile.gameObject;
                delayDetroyElem(tile, ftime + 0.1f);
            }

            LTBezierPath ltpath = new LTBezierPath(new Vector3[] { posEffect, posPathMid, posPathMid, posTarget });
            LTDescr descr = LeanTween.move(goMove, ltpath.pts, ftime).setEase(LeanTweenType.easeInCubic).setOrientToPath2d(false);
            descr.setOnComplete(setCollectTargetComplete).setOnCompleteParam(strTag);
            float fScale2 = 1.5f;
            if (strTag.Contains("man") || strTag.Contains("bear"))
            {
                fScale2 = 1.1f;
            }
            else if (strTag.Contains("nut"))
            {
                fScale2 = 1.5f;
            }
            // Pops up to fScale2 in 0.08 s, then shrinks to 0.8 over ftime*0.95-0.08: for a 0.65 s
            // flight that is about 0.54 s.
            LTDescr descr2 = LeanTween.scale(goMove, new Vector3(fScale2, fScale2, 1), 0.08f);
            descr2.setOnComplete(() => LeanTween.scale(goMove, new Vector3(0.8f, 0.8f, 0.8f), ftime * 0.95f - 0.08f).setEase(LeanTweenType.easeInCubic));
        }

        /// <summary>
        /// Breaks one stage of a cover (coc, trans, cookie, ice, netTerrain, net): plays its sound,
        /// scores, counts or shows an effect, empties the cell and places the next weaker stage
        /// unless m_bRemoveAll is set. Because tile is passed by ref, the caller's variable then
        /// holds the new stage.
        /// </summary>
        public void removeNonBaseElemTile(ref Tile tile)
        {
            if (tile.tag == "ice2")
            {
                AudioManager.instance.PlayIceBreakSound(2);
            }
            else if (tile.tag == "ice1")
            {
                AudioManager.instance.PlayIceBreakSound(1);
            }
            else if (tile.tag.Contains("coc"))
            {
                AudioManager.instance.PlayChocolateBreakSound();
            }
            else if (tile.tag.Contains("net"))
            {
                AudioManager.instance.PlayNetBreakSound();
            }
            else if (tile.tag.Contains("cookie"))
            {
                AudioManager.instance.PlayCakeBreakSound();
            }
            else if (tile.tag.Contains("trans"))
            {
                AudioManager.instance.PlayBeeGlueSound();
            }
            m_bGridStableFlag = false;
            tile.m_bStableFlag = false;
            addTileScore(tile);
            bool bTargetType = LevelDataMapUtil.instance.isTargetType(tile.tag);
            if (bTargetType)
            {
                LevelDataMapUtil.instance.addCollectTargetNum(tile.tag, 1, 0);
                Vector2 posEffect = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(tile.m_nCol, tile.m_nRow));
                playCollectTargetEffect(tile.tag, posEffect);
            }
            else
            {
                ParticleEffectObj eObj = ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_DelElem);
                float fRemoveTime = 1.5f;
                eObj.delayRemoveEffect(fRemoveTime);
            }
            tile.m_bStableFlag = true;

            TileLayer tileLayer = null;
            // netTerrain must be tested before net because its tag contains net.
            if (tile.tag.Contains("coc"))
            {
                tileLayer = SodaUtil.getLayerByName("coc");
            }
            else if (tile.tag.Contains("trans"))
            {
                tileLayer = SodaUtil.getLayerByName("trans");
            }
            else if (tile.tag.Contains("cookie"))
            {
                tileLayer = SodaUtil.getLayerByName("cookie");
            }
            else if (tile.tag.Contains("ice"))
            {
                tileLayer = SodaUtil.getLayerByName("ice");
            }
            else if (tile.tag.Contains("netTerrain"))
            {
                tileLayer = SodaUtil.getLayerByName("netTerrain");
            }
            else if (tile.tag.Contains("net"))
            {
                tileLayer = SodaUtil.getLayerByName("net");
            }
            if (tileLayer == null)
            {
                CookieLog.Log("delNonBaseElemTile --- error!!!");
            }
            int nRow = tile.m_nRow;
            int nCol = tile.m_nCol;
            int nKey = (int)(MapSize.x * nRow + nCol);
            string strDirTag = tile.m_dirTag;
            string strCurTag = tile.gameObject.tag;
            bool bRemoveAllFlag = tile.m_bRemoveAll;
            GameObject go = tile.gameObject;
            UnityEngine.Object.DestroyObject(go);
            tileLayer.Tiles[nKey] = null;
            // Example: coc3 becomes coc2 and wobbles; ice2 becomes ice1 without the wobble; coc1
            // and ice1 have no next stage and vanish.
            string strNextTag = getNextTag(strCurTag);
            if (strNextTag != string.Empty && !bRemoveAllFlag)
            {
                Tile tileNextOne = SodaUtil.getTileByTag(strNextTag);
                tileNextOne.m_nRow = nRow;
                tileNextOne.m_nCol = nCol;
                tileNextOne.m_dirTag = strDirTag;

                Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
                tileNextOne.gameObject.transform.position = pos;
                tileLayer.Tiles[nKey] = tileNextOne;
                tile = tileNextOne;

                if (!strNextTag.Contains("ice"))
                {
                    LTDescr t = LeanTween.rotate(tileNextOne.gameObject, new Vector3(0f, 0f, 5.0f), 0.1f).setRepeat(2).setLoopPingPong();
                    t.setOnComplete(rotateNonBaseElemTile).setOnCompleteParam(tileNextOne.gameObject);
                    LeanTween.scale(tileNextOne.gameObject, new Vector3(1.1f, 1.1f, 1f), 0.2f).setRepeat(2).setLoopPingPong();
                }
            }
            // Only coc1 and coc2 hits count as white chocolate removal for skipping growth;
            // blackcoc sets its own flag.
            if (strCurTag == "coc1" ||
                strCurTag == "coc2")
            {
                m_bDelWhiteCocFlag = true;
            }            
            if (strCurTag == "blackcoc")
            {
                m_bDelBlackCocFlag = true;
            }
        }

        /// <summary>
        /// Second wobble of a stage change, turning back the other way.
        /// </summary>
        private void rotateNonBaseElemTile(object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile == null)
            {
                return;
            }
            LeanTween.rotate(go, new Vector3(0f, 0f, -5.0f), 0.1f).setRepeat(2).setLoopPingPong();
        }


        /// <summary>
        /// Carries out marked removals in the live window. m_bHasRemoved guards each tile so it is
        /// taken once. A marked PropType_T is unmarked and given a PropType_2T reward, then
        /// removed, so delTileNow leaves a 2T in its place. Fish props are only flagged removed
        /// here. Cover layers lose one stage per marked tile.
        /// </summary>
        void delAllNeedRemoveElems()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");

            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem != null)
                    {
                        enumPROPTYPE enumPropType = tileElem.m_enumPropType;
                        // PropType_2T tiles are never removed here; UpdateProp2T fires them.
                        if (tileElem.m_bIsNeedRemove && !tileElem.m_bHasRemoved && enumPropType != enumPROPTYPE.PropType_2T)
                        {
                            tileElem.m_bHasRemoved = true;
                            if (enumPropType == enumPROPTYPE.PropType_T)
                            {
                                tileElem.m_enumRewardPropType = enumPROPTYPE.PropType_2T;
                                tileElem.m_strSamekindSubTag = string.Empty;
                                tileElem.m_bHasRemoved = false;
                                tileElem.m_bIsNeedRemove = false;
                            }
                            if (enumPropType != enumPROPTYPE.PropType_FISH)
                            {
                                tileElem.m_bStableFlag = false;
                                m_bGridStableFlag = false;
                                bool bTargetHasOneAniFlag = LevelDataMapUtil.instance.isTargetType(tileElem.m_strTag);
                                // Non-goal tiles with m_bEnableDelScale shrink to 0 in 0.12 s and
                                // are removed on completion; the rest are removed now.
                                if (tileElem.m_bEnableDelScale && !bTargetHasOneAniFlag)
                                {
                                    float ftime = 0.12f;
                                    LTDescr descr = LeanTween.scale(tileElem.gameObject, new Vector3(0f, 0f, 1f), ftime);
                                    descr.setOnComplete(removeTile).setOnCompleteParam(tileElem.gameObject);
                                }
                                else
                                {
                                    removeTile(tileElem.gameObject);
                                }

                            }

                        }
                    }

                    Tile coc = cocLayer.Tiles[nkey];
                    if (coc != null)
                    {
                        if (coc.m_bIsNeedRemove && !coc.m_bHasRemoved)
                        {
                            coc.m_bHasRemoved = true;
                            removeNonBaseElemTile(ref coc);
                        }
                    }
                    Tile trans = transLayer.Tiles[nkey];
                    if (trans != null)
                    {
                        if (trans.m_bIsNeedRemove && !trans.m_bHasRemoved)
                        {
                            trans.m_bHasRemoved = true;
                            removeNonBaseElemTile(ref trans);
                        }
                    }
                    Tile cookie = cookieLayer.Tiles[nkey];
                    if (cookie != null)
                    {
                        if (cookie.m_bIsNeedRemove && !cookie.m_bHasRemoved)
                        {
                            cookie.m_bHasRemoved = true;
                            removeNonBaseElemTile(ref cookie);
                        }
                    }
                    Tile ice = iceLayer.Tiles[nkey];
                    if (ice != null)
                    {
                        if (ice.m_bIsNeedRemove && !ice.m_bHasRemoved)
                        {
                            ice.m_bHasRemoved = true;
                            removeNonBaseElemTile(ref ice);
                        }
                    }
                    Tile net = netLayer.Tiles[nkey];
                    if (net != null)
                    {
                        if (net.m_bIsNeedRemove && !net.m_bHasRemoved)
                        {
                            net.m_bHasRemoved = true;
                            removeNonBaseElemTile(ref net);
                        }
                    }
                    Tile netTerrain = netTerrainLayer.Tiles[nkey];
                    if (netTerrain != null)
                    {
                        if (netTerrain.m_bIsNeedRemove && !netTerrain.m_bHasRemoved)
                        {
                            netTerrain.m_bHasRemoved = true;
                            removeNonBaseElemTile(ref netTerrain);
                            m_bRemoveNetTerrainFlag = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fires every marked, stable prop in the live window except 2T, plain tiles and those
        /// under m_bRemoveAll.
        /// </summary>
        void RemoveMatch3Prop()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem != null && tileElem.m_bIsNeedRemove && tileElem.m_bStableFlag)
                    {
                        bool bRemoveAllFlag = tileElem.m_bRemoveAll;
                        enumPROPTYPE enumPropType = tileElem.m_enumPropType;
                        if (enumPropType != enumPROPTYPE.PropType_2T
                            && enumPropType != enumPROPTYPE.PropType_NULL
                            && !bRemoveAllFlag)
                        {
                            SodaUtil.useProp(tileElem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a settled grid each unmarked PropType_2T fires and then becomes a plain tile, so a 2T
        /// blasts once more after the board stops.
        /// </summary>
        void UpdateProp2T()
        {
            if (!m_bGridStableFlag)
            {
                return;
            }
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            if (elemLayer == null)
            {
                return;
            }
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem == null)
                    {
                        continue;
                    }
                    enumPROPTYPE enumPropType = tileElem.m_enumPropType;
                    if (enumPropType == enumPROPTYPE.PropType_2T)
                    {
                        if (tileElem.m_bIsNeedRemove)
                        {
                            continue;
                        }
                        SodaUtil.useProp(tileElem);
                        tileElem.m_enumPropType = enumPROPTYPE.PropType_NULL;
                    }
                }
            }
        }

        /// <summary>
        /// Next weaker stage of a cover tag; final stages and all other tags give empty, which ends
        /// the cover.
        /// </summary>
        string getNextTag(string strCurTag)
        {
            if (strCurTag == "ice3")
            {
                return "ice2";
            }
            if (strCurTag == "ice2")
            {
                return "ice1";
            }
            if (strCurTag == "coc4")
            {
                return "coc3";
            }
            if (strCurTag == "coc3")
            {
                return "coc2";
            }
            if (strCurTag == "coc2")
            {
                return "coc1";
            }
            if (strCurTag == "trans5")
            {
                return "trans4";
            }
            if (strCurTag == "trans4")
            {
                return "trans3";
            }
            if (strCurTag == "trans3")
            {
                return "trans2";
            }
            if (strCurTag == "trans2")
            {
                return "trans1";
            }
            if (strCurTag == "cookie5")
            {
                return "cookie4";
            }
            if (strCurTag == "cookie4")
            {
                return "cookie3";
            }
            if (strCurTag == "cookie3")
            {
                return "cookie2";
            }
            if (strCurTag == "cookie2")
            {
                return "cookie1";
            }
            return string.Empty;
        }

        /// <summary>
        /// Collects nuts that have a nutOut marker in their own column on the exit side, counting
        /// the nut's own cell: higher row indexes up to the window end on normal levels, lower ones
        /// down to the window start on soda levels. Each collected nut is scored, removed, counted
        /// and flown to the goal; one sound plays per call.
        /// </summary>
        void removeNuts()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            if (elemLayer == null)
            {
                return;
            }
            TileLayer nutInfoLayer = SodaUtil.getLayerByName("nutInfo");
            if (nutInfoLayer == null)
            {
                return;
            }
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            bool bSoundPlayed = false;
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem == null)
                    {
                        continue;
                    }
                    string strTag = tileElem.m_strTag;
                    if (!strTag.Contains("nut"))
                    {
                        continue;
                    }

                    bool bHasNutOut = false;
                    int nDirFlag = 1;
                    if (m_bSodaLevel)
                    {
                        nDirFlag = -1;
                    }
                    // The condition reduces to r < nEndY with step +1 on normal levels and r >=
                    // nStartY with step -1 on soda levels.
                    for (int r = j; (((!m_bSodaLevel) || (r >= nStartY)) && ((m_bSodaLevel) || (r < nEndY))); r = r + nDirFlag)
                    {
                        int nkey2 = (int)(MapSize.x * r + i);
                        Tile tileElem2 = nutInfoLayer.Tiles[nkey2];
                        if (tileElem2 == null)
                        {
                            continue;
                        }
                        if (tileElem2.tag != "nutOut")
                        {
                            continue;
                        }
                        bHasNutOut = true;
                        break;
                    }
                    if (!bHasNutOut)
                    {
                        continue;
                    }
                    if (!bSoundPlayed)
                    {
                        AudioManager.instance.PlayRabbit2Sound();
                        bSoundPlayed = true;
                    }
                    // Collected nuts also lower the live nut count.
                    addTileScore(tileElem);
                    reduceCurLevelNuts(strTag);
                    LevelDataMapUtil.instance.addCollectTargetNum(strTag, 1, 0);
                    GameObject go = tileElem.gameObject;
                    UnityEngine.Object.DestroyObject(go);
                    elemLayer.Tiles[nkey] = null;
                    LevelDataMapUtil.instance.m_bFlyTargetTimeFlag = true;
                    Vector2 posEffect = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(i, j));

                    playCollectTargetEffect(strTag, posEffect);
                }
            }
        }

        /// <summary>
        /// Frees elemBear tiles not held under trans. The break leaves only the current column, so
        /// at most one per column is freed per call; each is scored, counted and flown after a 1.2
        /// s save effect.
        /// </summary>
        void removeElemBears()
        {
            TileLayer bearLayer = SodaUtil.getLayerByName("elemBear");
            if (bearLayer == null)
            {
                return;
            }
            bool bSoundPlayed = false;
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile bearTile = bearLayer.Tiles[nkey];
                    if (bearTile == null)
                    {
                        continue;
                    }
                    Tile transTile = transLayer.Tiles[nkey];
                    if (transTile != null)
                    {
                        continue;
                    }
                    if (!bSoundPlayed)
                    {
                        bSoundPlayed = true;
                        AudioManager.instance.PlayRabbit2Sound();
                    }
                    ParticleEffectObj bearEffectObj = ParticleEffectObj.CreateAndShow(bearTile, enumParticleEffectType.EnumPSEffectType_SAVEELEMBEAR);
                    float bearTime = 1.2f;
                    bearEffectObj.delayRemoveEffect(bearTime);

                    addTileScore(bearTile);
                    LevelDataMapUtil.instance.addCollectTargetNum(bearTile.m_strTag, 1, 0);
                    GameObject go = bearTile.gameObject;
                    UnityEngine.Object.DestroyObject(go);
                    bearLayer.Tiles[nkey] = null;
                    LevelDataMapUtil.instance.m_bFlyTargetTimeFlag = true;

                    Vector2 posEffect = bearEffectObj.gameObject.transform.position;

                    StartCoroutine(delayDealBearFun(bearTile.tag, posEffect, bearTime));

                    break;
                }
            }
        }

        /// <summary>
        /// Waits for the save effect, then flies the item; resetting m_fStableTime holds timed
        /// steps back meanwhile.
        /// </summary>
        public IEnumerator delayCollectBottleFun(string strTag, Vector2 effectPos, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            m_fStableTime = 0.0f;
            playCollectTargetEffect(strTag, effectPos);
        }

        public IEnumerator delayDealBearFun(string strTag, Vector2 effectPos, float ftime)
        {
            yield return new WaitForSeconds(ftime);            
            m_fStableTime = 0.0f;
            playCollectTargetEffect(strTag, effectPos);
        }

        public IEnumerator delayDealCollectObjFun(string strTag, ParticleEffectObj psEffectObj, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            m_fStableTime = 0.0f;
            playCollectTargetEffect(strTag, psEffectObj);
        }

        /// <summary>
        /// Plays a bear's collect effect and flies it to the goal after 0.9 s, or 1.36 s for bears
        /// wider than tall.
        /// </summary>
        void useBearEffect(BEAR bear)
        {
            TileLayer bearLayer = SodaUtil.getLayerByName("bear");

            int bearKey = (int)(MapSize.x * bear.grid.nRow + bear.grid.nCol);
            Tile bearTile = bearLayer.Tiles[bearKey];

            ParticleEffectObj psEffectObj = ParticleEffectObj.CreateAndShow(bear, bearTile, enumParticleEffectType.EnumPSEffectType_BEAR);

            float ftime = 0.9f;
            if (bear.width > bear.height)
            {
                ftime = 1.36f;
            }
            
            m_fStableTime = 0.0f;
            StartCoroutine(delayDealCollectObjFun(bearTile.tag, psEffectObj, ftime));
        }


        /// <summary>
        /// Removes the first bear whose bFindFlag is set and stops, so bears go one per call; the
        /// entry leaves m_bears.
        /// </summary>
        void removeBears()
        {
            TileLayer bearLayer = SodaUtil.getLayerByName("bear");
            if (bearLayer == null)
            {
                return;
            }
            for (int i = 0; i < m_bears.Count; i++)
            {
                BEAR bear = m_bears[i];
                bool bFlag = bear.bFindFlag;
                if (!bFlag)
                {
                    continue;
                }
                int key = (int)(MapSize.x * bear.grid.nRow + bear.grid.nCol);
                Tile bearTile = bearLayer.Tiles[key];
                if (bearTile == null)
                {
                    CookieLog.Log("error!! remove bear");
                    continue;
                }

                LevelDataMapUtil.instance.m_bFlyTargetTimeFlag = true;
                useBearEffect(bear);
                addTileScore(bearTile);
                LevelDataMapUtil.instance.addCollectTargetNum(bearTile.m_strTag, 1, 0);
                GameObject go = bearTile.gameObject;
                UnityEngine.Object.DestroyObject(go);
                bearLayer.Tiles[key] = null;
                m_bears.RemoveAt(i);
                break;
            }
        }

        /// <summary>
        /// Resolves tiles hit by a PropType_5 effect inside the live window, walking columns left
        /// to right and rows from the highest index down. Fish props are removed with a stagger
        /// instead of marked; other hit tiles are marked with remove type 31. Marking stops once
        /// more than 3 props are counted, leaving later flags for a later frame.
        /// </summary>
        void RemoveProp5Elem()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            if (elemLayer == null)
            {
                return;
            }
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            checkProp5ElemEffect();

            int w = (int)MapSize.x;
            int h = (int)MapSize.y;

            bool bMarked = false;
            int nProp5Num = 0;
            int nLevelID = RamData.level;
            float fTime = 0;
            for (int i = 0; i < w; i++)
            {
                for (int j = h - 1; j >= 0; j--)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem == null)
                    {
                        continue;
                    }
                    if (!tileElem.m_bUsedProp5Flag)
                    {
                        continue;
                    }
                    bool bOutCol = i < nStartX || !(i < nEndX);
                    bool bOutRow = j < nStartY || !(j < nEndY);
                    if (bOutCol || bOutRow)
                    {
                        continue;
                    }
                    if (tileElem.m_enumPropType == enumPROPTYPE.PropType_FISH && nLevelID != 110)
                    {
                        tileElem.m_bUsedProp5Flag = false;
                        delayRemoveElem(tileElem, fTime);

                        nProp5Num++;
                        // Stagger: fish 1 and 2 leave at 0 s, then 0.1 is added; fish 3 and 4 at
                        // 0.1 s, then 0.2 more; fish 5 at 0.3 s.
                        if (nProp5Num % 2 == 0)
                        {
                            fTime += nProp5Num * 0.05f;
                        }
                        continue;
                    }
                    tileElem.m_bUsedProp5Flag = false;
                    tileElem.m_nRemoveType = 31;
                    SodaUtil.markTileNeedRemove(ref tileElem);
                    bMarked = true;
                    m_fStableTime = 0.0f;
                    if (tileElem.m_enumPropType != enumPROPTYPE.PropType_NULL && !m_bSwapProp5AndBaseElem && nLevelID != 110)
                    {
                        nProp5Num++;
                    }
                    if (nProp5Num > 3)
                    {
                        return;
                    }
                }
            }
            // After a prop5-and-fish swap the flag clears once the fish have flown, FISHFLYTIME
            // plus 0.05 s per counted prop; on level id 110 it clears now.
            if (m_bSwapProp5AndPropFish)
            {
                if (nLevelID == 110)
                {
                    m_bSwapProp5AndPropFish = false;
                }
                else
                {
                    float fTime2 = Config.FISHFLYTIME + nProp5Num * 0.05f;
                    StartCoroutine(delayResetSwapProp5AndFishFlag(fTime2));
                }
            }

            // The prop5 check ends when nothing was marked or the swap was with a plain elem.
            if (!bMarked || m_bSwapProp5AndBaseElem)
            {
                m_bCheckUseProp5 = false;
                m_bSwapProp5AndBaseElem = false;
            }
        }

        /// <summary>
        /// Cancels prop5 hits outside the live window: their flags clear, running tweens stop with
        /// scale reset, and their effect object goes.
        /// </summary>
        void checkProp5ElemEffect()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem == null)
                    {
                        continue;
                    }
                    if (!tileElem.m_bUsedProp5Flag)
                    {
                        continue;
                    }
                    bool bOutCol = i < nStartX || !(i < nEndX);
                    bool bOutRow = j < nStartY || !(j < nEndY);
                    if (bOutCol || bOutRow)
                    {
                        tileElem.m_bUsedProp5Flag = false;
                        bool bTweening = LeanTween.isTweening(tileElem.gameObject);
                        if (bTweening)
                        {
                            LeanTween.cancel(tileElem.gameObject);
                            LeanTween.scale(tileElem.gameObject, new Vector3(1, 1, 1), 0.1f);
                        }
                        if (tileElem.m_prop5ElemEffectObj != null)
                        {
                            tileElem.m_prop5ElemEffectObj.delayRemoveEffect(0.0f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Input is accepted only with no popup, no fish flight, a stable grid, no scroll pending
        /// or running, no sub-level switch waiting, at least 2 s of play on non-guide levels, and
        /// moves left in a running game not yet won.
        /// </summary>
        bool isMoveOperateEnable()
        {
            int nPopPanelCount = PopPanel.mPopPanels.Count;
            if (nPopPanelCount > 0)
            {
                return false;
            }
            if (m_bUseFishPropTime || !m_bGridStableFlag)
            {
                return false;
            }
            if (m_bBigBoardMovingFlag || m_bBigBoardWaitingMoveFlag)
            {
                return false;
            }
            if (LevelDataMapUtil.instance.m_bWaitingPlayNextSubLevel)
            {
                return false;
            }
            bool bNeedGuideFlag = Util.isNeedGuideInfo(RamData.level);
            if (!bNeedGuideFlag)
            {
                if (LevelDataMapUtil.instance.m_fPlayingTime < 2.0f)
                {
                    return false;
                }
            }
            if (m_enumGameStatus == enumGameStatus.STATUS_RUNNING && LevelDataMapUtil.instance.m_nCurMoves > 0 && !m_bWin)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Snaps plain, unmarked tiles that have finished moving back to their cell when they drift
        /// more than 0.5 units away, and reports whether any did.
        /// </summary>
        bool checkElemPosErrorBug()
        {
            bool bIsErrorFlag = false;
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nkey];
                    if (tileElem == null)
                    {
                        continue;
                    }
                    if (tileElem.m_bIsNeedRemove)
                    {
                        continue;
                    }
                    if (!tileElem.m_bMovePropElemComplete)
                    {
                        continue;
                    }
                    if (tileElem.m_enumPropType != enumPROPTYPE.PropType_NULL)
                    {
                        continue;
                    }
                    Vector2 posTarget = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(i, j));
                    Vector2 posNow = tileElem.gameObject.transform.position;
                    float fdis = Vector2.Distance(posTarget, posNow);
                    if (fdis > 0.5f)
                    {
                        bIsErrorFlag = true;
                        tileElem.gameObject.transform.position = posTarget;
                        CookieLog.Log("--------checkElemPosErrorBug--------" + nkey);
                    }
                }
            }
            return bIsErrorFlag;
        }

        /// <summary>
        /// True if any elem, ice, net or trans tile in the live window is marked; other layers are
        /// not checked. Drops wait until this is false.
        /// </summary>
        bool isHasElemNeedRemove()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nKey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nKey];
                    if (tileElem != null && tileElem.m_bIsNeedRemove)
                    {
                        return true;
                    }
                    Tile tileIce = iceLayer.Tiles[nKey];
                    if (tileIce != null && tileIce.m_bIsNeedRemove)
                    {
                        return true;
                    }

                    Tile tileNet = netLayer.Tiles[nKey];
                    if (tileNet != null && tileNet.m_bIsNeedRemove)
                    {
                        return true;
                    }
                    Tile tileTrans = transLayer.Tiles[nKey];
                    if (tileTrans != null && tileTrans.m_bIsNeedRemove)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows each hidden portal element once it is past step 1 of its drop path and has fallen
        /// below fValuey.
        /// </summary>
        void updatePortalElems()
        {
            int nSize = m_listPortalElems.Count;
            for (int i = 0; i < nSize; i++)
            {
                PortalElem obj = m_listPortalElems[i];
                if (obj.elem == null)
                {
                    continue;
                }
                if (obj.elem.gameObject.activeSelf)
                {
                    continue;
                }
                int nCurDropPathIndex = obj.elem.m_nCurDropPathIndex;
                if (nCurDropPathIndex <= 1)
                {
                    continue;
                }
                if (obj.elem.transform.position.y < obj.fValuey)
                {
                    if (!obj.elem.gameObject.activeSelf)
                    {
                        obj.elem.gameObject.SetActive(true);   
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame loop. It idles during guides, sub-level switches, previews, scrolls, early
        /// seconds and while this map is not the current sub-level. Otherwise it shows end screens,
        /// takes input, recomputes stability and timers, moves the status between running, auto-run
        /// and over, and once stable runs removal, drops, after-move growth, shuffles and hints in
        /// that order.
        /// </summary>
        void Update()
        {
            if (m_bGuidTime)
            {
                return;
            }
            if (LevelDataMapUtil.instance.m_bSwitchSubLevelFlag)
            {
                return;
            }
            if (LevelDataMapUtil.instance.m_bPreviewMultiMapFlag)
            {
                return;
            }
            if (m_bBigBoardMovingFlag)
            {
                return;
            }

            // Play time advances only past the early guards; input and hint timing read it.
            LevelDataMapUtil.instance.m_fPlayingTime += Time.deltaTime;
            bool bNeedGuideFlag = Util.isNeedGuideInfo(RamData.level);
            if (m_nSubLevelIndex !=  LevelDataMapUtil.instance.m_nCurMapIndex)
            {
                return;
            }
            if (bNeedGuideFlag)
            {
                if (LevelDataMapUtil.instance.m_fPlayingTime < 0.1f)
                {
                    return;
                }
            }
            else
            {
                // Multi-map levels wait 1 s before play, guide levels 0.1 s.
                if (LevelDataMapUtil.instance.m_fPlayingTime < 1.0f && LevelDataMapUtil.instance.m_nTotalSubLevelNum > 1)
                {
                    return;
                }
            }
            // Once-per-frame guards are reset here.
            m_bPlayLandedSound = false;
            m_bPlayTargetHitUISoundEffect = false;
            this.updatePortalElems();
            // The run-away loss shows its screen after 0.3 s of stability.
            if (m_enumGameStatus == enumGameStatus.STATUS_OVER_MICERUNAWAY && m_fStableTime > 0.3f)
            {
                if (!m_bShowGameOverUI)
                {
                    LevelDataMapUtil.instance.m_GameSceneUI.ShowOutMove(ref LevelDataMapUtil.instance.m_targetInfoList, true);
                    m_bShowGameOverUI = true;
                }
                return;
            }
            // A normal end waits for 0.6 s of stability and for flying goals to land, then shows
            // its screen once.
            if (m_enumGameStatus == enumGameStatus.STATUS_OVER && m_fStableTime > 0.6f && !LevelDataMapUtil.instance.m_bFlyTargetTimeFlag)
            {
                if (!m_bShowGameOverUI)
                {
                    if (m_bWin)
                    {
                        int nMaxLevelID = DBHandler.instance.GetMaxPassedLevel();
                        int nThisScore = LevelDataMapUtil.instance.m_nTotalScore;
                        // Stars come from this run's total through LevelDropParamLoader.
                        int nStarNums = LevelDropParamLoader.getInstance().getStarByScore(LevelDataMapUtil.instance.m_nLevelID, nThisScore);
                        if (LevelDataMapUtil.instance.m_GameSceneUI != null)
                        {
                            if (!RamData.m_bClimbFlag)
                            {
                                int nDBGotScore = DBHandler.instance.GetScore(LevelDataMapUtil.instance.m_nLevelID);
                                int nDBGotStar = LevelDropParamLoader.getInstance().getStarByScore(LevelDataMapUtil.instance.m_nLevelID, nDBGotScore);

                                DBHandler.instance.SaveLevelScore(LevelDataMapUtil.instance.m_nLevelID, nThisScore);

                                // A higher level than the best passed counts as a new pass.
                                // Otherwise more stars is judged against the stored score, read
                                // before this run's score was saved.
                                if (LevelDataMapUtil.instance.m_nLevelID > nMaxLevelID)
                                {
                                    RamData.enterSelectLevel = EnterSelectLevel.PassNewLevel;
                                }
                                else if (nStarNums > nDBGotStar)
                                {
                                    RamData.enterSelectLevel = EnterSelectLevel.MoreStars;
                                }
                                else
                                {
                                    RamData.enterSelectLevel = EnterSelectLevel.None;
                                }
                                LevelDataMapUtil.instance.m_GameSceneUI.ShowLevelComplete(nStarNums, nThisScore);
                            }
                            else
                            {
                                // In climb mode a win lowers the levels-left count by one and
                                // loads ClimbScene; no level score is saved.
                                DBHandler.instance.bClimbIngameFlag = false;
                                int nLeftLevel = DBHandler.instance.nClimbLevelLeft;
                                int nPassedLevel = nLeftLevel - 1;
                                DBHandler.instance.nClimbLevelLeft = nPassedLevel;
                                                                
                                RamData.enterSelectLevel = EnterSelectLevel.PassNewLevel;
                                Application.LoadLevel("ClimbScene");
                            }

                            if (!RamData.m_bClimbFlag)
                            {
                                Util.FLURRYPARAM param = new Util.FLURRYPARAM();
                                param.reset();
                                param.nGameLevelID = LevelDataMapUtil.instance.m_nLevelID;
                                param.nWinGameRestMoves = LevelDataMapUtil.instance.m_nCurMoves;
                                param.nStars = nStarNums;

                                Util.setFlurryInfo("winned_any", param);
                                // Event names carry a three-digit level id: level 7 gives win007,
                                // and fail007 below.
                                string evenName = string.Format("win{0:000}", LevelDataMapUtil.instance.m_nLevelID);
                                Util.setFlurryInfo(evenName, param);
                            }
                        }
                    }
                    else
                    {
                        LevelDataMapUtil.instance.m_GameSceneUI.ShowOutMove(ref LevelDataMapUtil.instance.m_targetInfoList, false);
                        if (!RamData.m_bClimbFlag)
                        {
                            Util.FLURRYPARAM param = new Util.FLURRYPARAM();
                            param.reset();
                            param.nGameLevelID = LevelDataMapUtil.instance.m_nLevelID;
                            Util.setFlurryInfo("failed_any", param);
                            string evenName = string.Format("fail{0:000}", LevelDataMapUtil.instance.m_nLevelID);
                            Util.setFlurryInfo(evenName, param);
                        }
                    }
                }
                m_bShowGameOverUI = true;
                return;
            }
            if (this.isMoveOperateEnable())
            {
                if (Input.GetMouseButtonDown(0))
                {
                    this.onLeftMouseDown();
                }
                if (Input.GetMouseButtonUp(0))
                {
                    this.onLeftMouseUp();
                }
                if (Input.GetMouseButton(0))
                {
                    this.onLeftMouseDownMove();
                }

                if (Input.GetMouseButtonDown(2))
                {
                    this.onMiddleMouseDown();
                }
            }
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            if (elemLayer == null)
            {
                return;
            }
            m_fCheckShuffleTime += Time.deltaTime;
            // Assumed stable until a tile proves otherwise.
            this.m_bGridStableFlag = true;
            bool bUseProp5Complete = true;
            bool bUseProp2WComplete = true;
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    int nKey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nKey];
                    if (tileElem == null)
                    {
                        continue;
                    }
                    // Fish flight is ORed in from every tile; this method never clears it.
                    m_bUseFishPropTime |= tileElem.m_bFishPropTime;
                    if (!tileElem.m_bUseProp5Complete)
                    {
                        bUseProp5Complete = false;
                    }
                    if (!tileElem.m_bMovePropElemComplete)
                    {
                        bUseProp2WComplete = false;
                    }
                    bool bUnstable = !tileElem.m_bStableFlag;
                    if (bUnstable)
                    {
                        // A marked tile still on a drop path does not hold up stability; any other
                        // unstable tile ends the scan of both loops.
                        if (tileElem.m_bIsNeedRemove && tileElem.m_dropPath.Count > 0)
                        {
                            CookieLog.Log("----...... " + tileElem.m_dropPath.Count);
                            continue;
                        }
                        else
                        {
                            this.m_bGridStableFlag = false;
                            break;
                        }
                    }
                }
                if (!this.m_bGridStableFlag)
                {
                    break;
                }
            }
            // Timers run only while stable, so each threshold below means that many seconds
            // without movement.
            if (this.m_bGridStableFlag)
            {
                m_fStableTime += Time.deltaTime;
                m_fShowMatch3TipTime += Time.deltaTime;
                m_fCheckPosErrorTime += Time.deltaTime;
            }
            else
            {
                m_fStableTime = 0.0f;
                m_fShowMatch3TipTime = 0.0f;
                m_fCheckPosErrorTime = 0.0f;
            }

            // Everything below runs only while running or auto-running.
            if (m_enumGameStatus != enumGameStatus.STATUS_AUTORUN && m_enumGameStatus != enumGameStatus.STATUS_RUNNING)
            {
                return;
            }
            // Goal reached: m_bWin is latched here and read later to end the game or start
            // auto-run.
            bool bFinished = LevelDataMapUtil.instance.isLevelTargetFinished();
            if (bFinished)
            {
                m_bWin = true;
            }
            else if (m_bBigBoardFlag)
            {
                // On big boards a scroll is decided (not during fish flight) and run after 0.95 s
                // of stability; while one runs nothing below happens.
                if (m_bBigBoardMovingFlag)
                {
                    return;
                }
                if (!m_bUseFishPropTime && !m_bBigBoardWaitingMoveFlag)
                {
                    m_bBigBoardWaitingMoveFlag = isBigBoardNeedMove();
                }
                if (m_fStableTime > 0.95f && m_bBigBoardWaitingMoveFlag)
                {
                    m_bBigBoardWaitingMoveFlag = false;
                    checkBigBoardMove();
                }
            }
            else
            {
                // Multi-map levels: after a sub-level's goal is met, the next map plays after 1.25
                // s of stability.
                if (m_fStableTime > 1.25f && LevelDataMapUtil.instance.m_bWaitingPlayNextSubLevel && !m_bUseFishPropTime)
                {
                    LevelDataMapUtil.instance.m_bWaitingPlayNextSubLevel = false;
                    LevelDataMapUtil.instance.playNextSubLevel();
                    return;
                }
                if (!LevelDataMapUtil.instance.m_bWaitingPlayNextSubLevel)
                {
                    bool bSubLevelTargetFinished = LevelDataMapUtil.instance.isSubLevelTargetCompleted();
                    if (bSubLevelTargetFinished)
                    {
                        LevelDataMapUtil.instance.m_bWaitingPlayNextSubLevel = true;
                    }
                }
            }
            // After 0.75 s of stability: no moves left ends the game, a win waiting 1.5 s and
            // auto-run waiting for its props. A win with moves left ends at once when no new elems
            // drop, or else starts auto-run with a blast.
            if (m_fStableTime > 0.75f && !m_bUseFishPropTime)
            {
                if (LevelDataMapUtil.instance.m_nCurMoves <= 0)
                {
                    if (m_enumGameStatus == enumGameStatus.STATUS_AUTORUN)
                    {
                        if (m_fStableTime > 0.6f && m_bUseAutoPropFinished)
                        {
                            m_enumGameStatus = enumGameStatus.STATUS_OVER;
                        }
                    }
                    else
                    {
                        if (m_bWin)
                        {
                            if (m_fStableTime > 1.5f)
                            {
                                m_enumGameStatus = enumGameStatus.STATUS_OVER;
                            }
                        }
                        else
                        {
                            m_enumGameStatus = enumGameStatus.STATUS_OVER;
                        }
                    }
                }
                else if (LevelDataMapUtil.instance.m_nCurMoves > 0 && m_bWin && m_enumGameStatus == enumGameStatus.STATUS_RUNNING)
                {
                    if (!m_bLevelCanDropNewElem)
                    {
                        m_enumGameStatus = enumGameStatus.STATUS_OVER;
                    }
                    else
                    {
                        AudioManager.instance.PlayTobeWinSound();
                        m_enumGameStatus =  enumGameStatus.STATUS_AUTORUN;
                        m_fStableTime = 0.0f;
                        Vector2 posBlast = new Vector2(0f, 0f);
                        SodaUtil.useEffect(posBlast, enumParticleEffectType.EnumPSEffectType_COOKIEBLAST);
                        m_bCookieBlastFlag = true;
                    }
                }
            }

            // Auto-run fires remaining props: the first waits 2.8 s after the blast, later ones
            // 0.3 s, or 0.04 s once moves were converted and auto props are not finished. With no
            // prop left and moves remaining, moves are turned into props and the timer restarts.
            if (m_bLevelCanDropNewElem && m_enumGameStatus == enumGameStatus.STATUS_AUTORUN && !m_bUseFishPropTime)
            {
                bool bHasPropFlag = false;
                bool bAutoRowFlag = m_bAutoRowProp && !m_bUseAutoPropFinished && m_fStableTime >= 0.04f;
                if (bAutoRowFlag || (m_bCookieBlastFlag && m_fStableTime >= 2.80f) || (!m_bCookieBlastFlag && m_fStableTime >= 0.30f))
                {
                    m_bCookieBlastFlag = false;
                    bHasPropFlag = SodaUtil.useAutoProp();
                    if (!bHasPropFlag && LevelDataMapUtil.instance.m_nCurMoves > 0 && m_fStableTime > 0.2f)
                    {
                        m_bAutoRowProp = true;
                        SodaUtil.restMoveToProp();
                        m_fStableTime = 0.0f;
                    }
                }
            }
            else if (!m_bLevelCanDropNewElem && m_fStableTime >= 3.0f && m_enumGameStatus == enumGameStatus.STATUS_AUTORUN)
            {
                m_enumGameStatus = enumGameStatus.STATUS_OVER;
            }

            // The removal pipeline needs a settled grid with prop5 and move effects done.
            if (!m_bGridStableFlag || !bUseProp5Complete || !bUseProp2WComplete)
            {
                return;
            }
            if(m_bBigBoardMovingFlag)
            {
                return;
            }
            // Order matters: matches are found and props fired before marked tiles are removed,
            // then bears, elem bears and nuts are collected and honeycombs checked.
            SwapCookieUtil.CheckAutoMatch();
            this.RemoveMatch3Prop();
            this.delAllNeedRemoveElems();
            SodaUtil.CheckBearFlag();
            this.removeBears();
            this.removeElemBears();
            this.removeNuts();
            SodaHoneycombUtil.CheckHoneycombFlag();

            if (m_bCheckUseProp5 && bUseProp5Complete)
            {
                this.RemoveProp5Elem();
            }
            // Removal may have made the grid unstable; the rest waits for a later frame.
            if (!m_bGridStableFlag)
            {
                return;
            }
            if (m_bTwoProp5Time)
            {
                return;
            }
            // Drops run only once no tile is still marked.
            bool bRemoveFlag = this.isHasElemNeedRemove();
            if(!bRemoveFlag)
            {
                SodaUtil.dropOldElement_newFunc();
                SodaUtil.dropNewElement_newFunc();
                SodaUtil.sodaNewElement();
            }

            if (m_bUseFishPropTime)
            {
                return;
            }
            // Once per move, 0.2 s after the board settles: praise for long chains, then obstacle
            // growth and moving pieces update.
            if (m_bOperateFlag && m_bGridStableFlag && m_enumGameStatus == enumGameStatus.STATUS_RUNNING && m_fStableTime > 0.2f)
            {
                m_bOperateFlag = false;
                if (LevelDataMapUtil.instance.m_nCurMoves > 0)
                {
                    if (!bFinished)
                    {
                        // Praise tiers: more than 11 chain matches is super, more than 7 perfect,
                        // more than 5 great; 8 gives perfect.
                        if (m_nAutoMatchNum > 11)
                        {
                            AudioManager.instance.PlaySuperSound();
                            m_fStableTime = 0.0f;
                            Vector2 posBlast = new Vector2(0f, 0f);
                            SodaUtil.useEffect(posBlast, enumParticleEffectType.EnumPSEffectType_SUPER);
                        }
                        else if (m_nAutoMatchNum > 7)
                        {
                            AudioManager.instance.PlayPerfectSound();
                            m_fStableTime = 0.0f;
                            Vector2 posBlast = new Vector2(0f, 0f);
                           SodaUtil.useEffect(posBlast,enumParticleEffectType.EnumPSEffectType_PERFECT);
                        }
                        else if (m_nAutoMatchNum > 5)
                        {
                            AudioManager.instance.PlayGreatSound();
                            m_fStableTime = 0.0f;
                            Vector2 posBlast = new Vector2(0f, 0f);
                            SodaUtil.useEffect(posBlast,enumParticleEffectType.EnumPSEffectType_GREAT);
                        }
                    }
                }
                m_nAutoMatchNum = 0;

                if (!m_bLevelCanDropNewElem)
                {
                    initLevelCanDropNewElemFlag();
                }
                // Each grower spreads only on moves where none of its kind was removed; otherwise
                // the removal flag is consumed instead.
                if (m_bRemoveNetTerrainFlag)
                {
                    m_bRemoveNetTerrainFlag = false;
                }
                else
                {
                    SodaUtil.growNetTerrain();
                }
                if (m_bDelWhiteCocFlag)
                {
                    m_bDelWhiteCocFlag = false;
                }
                else
                {
                    SodaUtil.growWhiteCoc();
                }
                if (m_bDelBlackCocFlag)
                {
                    m_bDelBlackCocFlag = false;
                }
                else
                {
                    SodaUtil.growBlackCoc();
                }
                SodaUtil.updateGingerPos();
                SodaUtil.UpdateWheelElem();
                SodaConveyorUtil.updateConveyors(this);
            }
            if (m_bGridStableFlag)
            {
                SodaUtil.updateGingerman();
            }
            if (m_fStableTime > 1.0f)
            {
                SodaUtil.randomElemNormalIdleAni("bottle");
                SodaUtil.BubbleElemBearRandomAni();
            }
            if (m_bGridStableFlag)
            {
                this.UpdateProp2T();
            }

            // Queued PropType_5 tiles fire once the grid is stable and no prop5-and-fish swap is
            // pending.
            if (m_bGridStableFlag && !m_bSwapProp5AndPropFish)
            {
                int nProp5Num = m_listActiveProp5s.Count;
                for (int i = 0; i < nProp5Num; i++)
                {
                    Tile prop5Tile = m_listActiveProp5s[i];
                    SodaUtil.useProp(prop5Tile);
                }
                m_listActiveProp5s.Clear();
            }
            if (m_enumGameStatus != enumGameStatus.STATUS_RUNNING)
            {
                return;
            }

            if (LevelDataMapUtil.instance.m_bWaitingPlayNextSubLevel || LevelDataMapUtil.instance.m_bSwitchSubLevelFlag)
            {
                return;
            }
            if(m_bBigBoardWaitingMoveFlag)
            {
                return;
            }

            // Every second of stability a match check runs and stores the hint pair. With no move
            // possible, a shuffle is scheduled 0.85 s later unless no new elems drop or the level
            // id is 6.
            if (m_fCheckShuffleTime > 1f && m_fStableTime > 1.0f)
            {
                m_fCheckShuffleTime = 0.0f;
                bool bm3Flag = SwapCookieUtil.isMatch3Enable(out m_tileMatch3Src, out m_tileMatch3Des, true);
                if (bm3Flag)
                {
                    m_bTipEnable = true;
                }
                else
                {
                    m_bTipEnable = false;
                    int nLevelID = LevelDataMapUtil.instance.m_nLevelID;
                    if (m_bLevelCanDropNewElem && nLevelID != 6)
                    {
                        m_nShuffleNum ++;
                        AudioManager.instance.PlayOhohSound();
                        AudioManager.instance.PlayShuffleSound();
                        Vector2  posBlast = new Vector2(0f, 0f);
                        SodaUtil.useEffect(posBlast,enumParticleEffectType.EnumPSEffectType_NOMATCHES);
                        StartCoroutine(delayShuffle(0.85f));
                    }
                }
            }
            // A hint shows after 6 s of stability and past 10 s of play, once per check that found
            // a move.
            float curStableTime = 6.0f;
            float fTimeDura = 10.0f;
            if (m_fShowMatch3TipTime > curStableTime && !m_bShowTipInfoFlag && LevelDataMapUtil.instance.m_fPlayingTime > fTimeDura && m_bTipEnable)
            {
                m_fShowMatch3TipTime = 0.0f;
                ShowTipInfo();
                m_bShowTipInfoFlag = true;
            }
        }

        /// <summary>
        /// Decides whether the view should scroll. With a sub-board list it scrolls when the
        /// current sub-board's goal is done and a next one exists. Without one it follows the nut:
        /// in water the nut may sit in window rows 0 to 2, or anywhere once the window starts at
        /// height-9; elsewhere in rows 6 to 8, or below row 9 while the window starts at 0.
        /// </summary>
        bool isBigBoardNeedMove()
        {
            int nsubBoardNum = m_listSubBoardInfos.Count;
            if (nsubBoardNum == 0)
            {
                m_followNutTile = LevelDataMapUtil.instance.getFollowNutTile();
                int nMapRow = m_nTotalMapHeight;
                int nRow = m_followNutTile.m_nRow;
                int nCol = m_followNutTile.m_nCol;
                int nkey = (int)(MapSize.x * nRow + nCol);

                bool bWaterFlag = SwapCookieUtil.isWaterKey(nkey);
                bool bMoveFlag1 = nRow <= m_gridSubBoardStart.nRow + 2 && (!(nRow < m_gridSubBoardStart.nRow));
                bool bMoveFlag2 = (m_gridSubBoardStart.nRow == (nMapRow - 9)) && (!(nRow < m_gridSubBoardStart.nRow));
                if (!bWaterFlag)
                {
                    // Dry example: window start 0, nut row 7 stays; nut row 9 fails both tests and
                    // a scroll is due.
                    bMoveFlag1 = nRow >= m_gridSubBoardStart.nRow + 6 && nRow < m_gridSubBoardStart.nRow + 9;
                    bMoveFlag2 = (m_gridSubBoardStart.nRow == 0) && (nRow < 9);
                }
                if (bMoveFlag1 || bMoveFlag2)
                {
                    return false;
                }
                return true;
            }

            bool bSubBoardTargetCompleted = isSubBoardTargetCompleted();
            if (!bSubBoardTargetCompleted)
            {
                return false;
            }
            if (m_nCurSubBoardIndex == nsubBoardNum - 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scrolls to the next sub-board: advances the index, drops the window outline and tweens
        /// the board for 1.8 s to w/2 - centre - 0.5 on each axis; width 18 and centre x 13 give x
        /// = 9 - 13 - 0.5 = -4.5. The outline is rebuilt and input freed on completion.
        /// </summary>
        void checkBigBoardMove()
        {
            int nsubBoardNum = m_listSubBoardInfos.Count;
            if (nsubBoardNum == 0)
            {
                checkBigBoardMove_nut();
                return;
            }

            bool bSubBoardTargetCompleted = isSubBoardTargetCompleted();
            if (!bSubBoardTargetCompleted)
            {
                return;
            }
            if (m_nCurSubBoardIndex == nsubBoardNum - 1)
            {
                return;
            }
            m_nCurSubBoardIndex ++;
            HideCellMapInfo();
            subBoardInfo obj = m_listSubBoardInfos[m_nCurSubBoardIndex];
            float fx = obj.m_nCentx;
            float fy = obj.m_nCenty;
            int w = m_nTotalMapWidth;
            int h = m_nTotalMapHeight;
            m_bBigBoardMovingFlag = true;
            Vector3 pos = new Vector3(w / 2.0f - fx - 0.5f, h / 2.0f - fy - 0.5f, 0);
            LTDescr t = LeanTween.move(this.gameObject, pos, 1.8f);
            t.setOnComplete(() => {
                InitBigBoardCellMap();
                m_bBigBoardMovingFlag = false;
            });
        }
        

        /// <summary>
        /// Nut-follow scroll: picks a new window start row around the nut and tweens the board
        /// vertically at 0.35 s per unit moved.
        /// </summary>
        void checkBigBoardMove_nut()
        {
            m_followNutTile = LevelDataMapUtil.instance.getFollowNutTile();
            int w = m_nTotalMapWidth;
            int h = m_nTotalMapHeight;
            int nMapRow = m_nTotalMapHeight;
            int nRow = m_followNutTile.m_nRow;
            int nCol = m_followNutTile.m_nCol;
            int nkey = (int)(MapSize.x * nRow + nCol);
            
            bool bWaterFlag = SwapCookieUtil.isWaterKey(nkey);
            bool bMoveFlag1 = nRow <= m_gridSubBoardStart.nRow + 2 && (!(nRow < m_gridSubBoardStart.nRow));
            bool bMoveFlag2 = (m_gridSubBoardStart.nRow == (nMapRow - 9)) && (!(nRow < m_gridSubBoardStart.nRow));
            if (!bWaterFlag)
            {
                bMoveFlag1 = nRow >= m_gridSubBoardStart.nRow + 6 && nRow < m_gridSubBoardStart.nRow + 9;
                bMoveFlag2 = (m_gridSubBoardStart.nRow == 0) && (nRow < 9);
            }
            if (bMoveFlag1 || bMoveFlag2)
            {
                return;
            }
            m_bBigBoardMovingFlag = true;
            HideCellMapInfo();

            // In water the nut ends two rows into the window, elsewhere six; near the map end (row
            // at least height-6 in water, height-3 elsewhere) the window is pinned to the last 9
            // rows, and it never starts below row 0. Example: height 20, dry nut at row 9 gives
            // start 3.
            if (bWaterFlag)
            {
                if (nRow < m_nTotalMapHeight - 6)
                {
                    m_gridSubBoardStart.nRow = nRow - 2;

                    if (nRow - 2 < 0)
                    {
                        m_gridSubBoardStart.nRow = 0;
                    }
                }
                else
                {
                    m_gridSubBoardStart.nRow = h - 9;
                }
            }
            else
            {
                if (nRow < m_nTotalMapHeight - 3)
                {
                    m_gridSubBoardStart.nRow = nRow - 6;

                    if (nRow - 6 < 0)
                    {
                        m_gridSubBoardStart.nRow = 0;
                    }
                }
                else
                {
                    m_gridSubBoardStart.nRow = m_nTotalMapHeight - 9;
                }
            }
            
            float fx = m_gridSubBoardStart.nCol + 4;
            float fy = m_gridSubBoardStart.nRow + 4;
            // Board y is h/2 - (start+4) - 0.5; for height 20 and start 3 that is 2.5.
            Vector3 pos = new Vector3(0, h / 2.0f - fy - 0.5f, 0);
            float fdis = System.Math.Abs(this.gameObject.transform.position.y - (h / 2.0f - fy - 0.5f));
            float fScale = 0.35f;
            float fTime1 = (float)(fdis * fScale);
            LTDescr t = LeanTween.move(this.gameObject, pos, fTime1);
            t.setOnComplete(() => {
                InitBigBoardCellMap();
                m_bBigBoardMovingFlag = false;
            });
        }
        

        /// <summary>
        /// Goal test for the live window, always false on normal boards. Holes are skipped. On jam
        /// levels every cell must have jam; otherwise no nut, bear, coc, netTerrain or elemBear may
        /// remain.
        /// </summary>
        public bool isSubBoardTargetCompleted()
        {
            if (!m_bBigBoardFlag)
            {
                return false;
            }
            TileLayer bearLayer = SodaUtil.getLayerByName("bear");
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            TileLayer netterrainLayer = SodaUtil.getLayerByName("netTerrain");
            TileLayer elemBearLayer = SodaUtil.getLayerByName("elemBear");
            TileLayer jamLayer = SodaUtil.getLayerByName("jam");
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer metaLayer = SodaUtil.getLayerByName("meta");
            bool bIsJamLevel = LevelTargetInfoLoader.getInstance().isJamLevel(LevelDataMapUtil.instance.m_nLevelID);
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nkey = (int)(MapSize.x * j + i);
                    Tile metaTile = metaLayer.Tiles[nkey];
                    if (metaTile != null)
                    {
                        continue;
                    }
                    Tile jamTile = jamLayer.Tiles[nkey];
                    if (bIsJamLevel)
                    {
                        if (jamTile == null)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        Tile bearTile = bearLayer.Tiles[nkey];
                        Tile cocTile = cocLayer.Tiles[nkey];
                        Tile netterrainTile = netterrainLayer.Tiles[nkey];
                        Tile elemBearTile = elemBearLayer.Tiles[nkey];
                        Tile nutTile = elemLayer.Tiles[nkey];
                        if (nutTile != null && nutTile.m_strTag.Contains("nut"))
                        {
                            return false;
                        }
                        if (bearTile != null || cocTile != null || netterrainTile != null || elemBearTile != null)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the plain elems of the live window to the list, column by column.
        /// </summary>
        public void getAllBasicTiles(ref List<Tile> allBasicTiles)
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            int nStartX = getSubBoardStartX();
            int nStartY = getSubBoardStartY();
            int nEndX = getSubBoardEndX();
            int nEndY = getSubBoardEndY();
            for (int i = nStartX; i < nEndX; i++)
            {
                for (int j = nStartY; j < nEndY; j++)
                {
                    int nKey = (int)(GetInstance().MapSize.x * j + i);
                    bool isBase = isBaseElem(nKey);
                    if (isBase)
                    {
                        Tile tileElem = elemLayer.Tiles[nKey];
                        allBasicTiles.Add(tileElem);
                    }
                }
            }
        }

        /// <summary>
        /// Older shuffle: pairs slot i with i+nhalf, nhalf random from n/3 up to below n/2 (30
        /// tiles give 10 to 14). Each try swaps in memory, checks for a match and swaps back; after
        /// a match or 16 tries the last pairing is animated and tiles from 2*nhalf on move singly.
        /// </summary>
        void shuffle()
        {
            List<Tile> allBasicTiles = new List<Tile>();
            getAllBasicTiles(ref allBasicTiles);
            int nall = allBasicTiles.Count;
            int nhalf = 0;
            int nShuffleNum = 0;
            while(true)
            {
                nShuffleNum ++;
                int n1 = nall / 2;
                int n2 = nall / 3;
                nhalf = UnityEngine.Random.Range(n2, n1);
                for (int i = 0; i < nhalf; i++)
                {
                    Tile tile0 = allBasicTiles[i];
                    Tile tile1 = allBasicTiles[i + nhalf];
                    SodaUtil.swapTileInMemory(ref tile0, ref tile1);
                }
                Tile tileDes;
                Tile tileSrc;
                bool bHasMatch = SwapCookieUtil.isMatch3Enable(out tileDes, out tileSrc, false);
                for (int i = 0; i < nhalf; i++)
                {
                    Tile tile0 = allBasicTiles[i];
                    Tile tile1 = allBasicTiles[i + nhalf];
                    SodaUtil.swapTileInMemory(ref tile0, ref tile1);
                }
                if (bHasMatch)
                {
                    break;
                }
                else
                {
                    if (nShuffleNum > 15)
                    {
                        break;
                    }
                }
            }
            
            Debug.Log(nShuffleNum.ToString());
            for (int i = 0; i < nhalf; i++)
            {
                Tile tile0 = allBasicTiles[i];
                Tile tile1 = allBasicTiles[i + nhalf];
                SodaUtil.SuffleSwapTwoTile(ref tile0, ref tile1);
            }
            for (int i = 2 * nhalf; i < nall; i++)
            {
                Tile tile2 = allBasicTiles[i];
                SodaUtil.SuffleSingleTile(ref tile2);
            }
        }
        
        /// <summary>
        /// Shuffle run by delayShuffle: pairs all plain elems at random, tests the pairing in
        /// memory and undoes it, for up to 16 tries; the last pairing is then animated even without
        /// a match. With an odd count one index stays unpaired and moves by itself.
        /// </summary>
        void shuffle_new()
        {
            List<Tile> allBasicTiles = new List<Tile>();
            getAllBasicTiles(ref allBasicTiles);
            int nall = allBasicTiles.Count;

            List<int> nIndexs = new List<int>();
            for (int i = 0; i < nall; i++)
            {
                nIndexs.Add(i);
            }
            
            Dictionary<int, int> dicIndexExchange = new Dictionary<int, int>();
            int nShuffleNum = 0;
            while (true)
            {
                nShuffleNum++;
                nIndexs.Clear();
                for (int i = 0; i < nall; i++)
                {
                    nIndexs.Add(i);
                }
                dicIndexExchange.Clear();
                while(true)
                {
                    int nleft = nIndexs.Count;
                    if (nleft < 2)
                    {
                        break;
                    }
                    // Range with ints excludes the max, so both picks stay inside the list after
                    // each removal; each index is removed once, so keys never repeat.
                    int index1 = UnityEngine.Random.Range(0, nleft);
                    int ntile0 = nIndexs[index1];
                    nIndexs.RemoveAt(index1);
                    int index2 = UnityEngine.Random.Range(0, nleft - 1);
                    int ntile1 = nIndexs[index2];
                    nIndexs.RemoveAt(index2);
                    dicIndexExchange.Add(ntile0, ntile1);
                }
                foreach (int ntile0 in dicIndexExchange.Keys)
                {
                    int ntile1 = dicIndexExchange[ntile0];
                    Tile tile0 = allBasicTiles[ntile0];
                    Tile tile1 = allBasicTiles[ntile1];
                    SodaUtil.swapTileInMemory(ref tile0, ref tile1);
                }

                Tile tileDes;
                Tile tileSrc;
                bool bHasMatch = SwapCookieUtil.isMatch3Enable(out tileDes, out tileSrc, false);
                foreach (int ntile0 in dicIndexExchange.Keys)
                {
                    int ntile1 = dicIndexExchange[ntile0];
                    Tile tile0 = allBasicTiles[ntile0];
                    Tile tile1 = allBasicTiles[ntile1];
                    SodaUtil.swapTileInMemory(ref tile0, ref tile1);
                }
                if (bHasMatch)
                {
                    break;
                }
                else
                {
                    if (nShuffleNum > 15)
                    {
                        break;
                    }
                }
            }
            Debug.Log(nShuffleNum.ToString());
            foreach (int ntile0 in dicIndexExchange.Keys)
            {
                int ntile1 = dicIndexExchange[ntile0];
                Tile tile0 = allBasicTiles[ntile0];
                Tile tile1 = allBasicTiles[ntile1];
                SodaUtil.SuffleSwapTwoTile(ref tile0, ref tile1);
            }
            
            // Only an odd leftover index remains in nIndexs after pairing.
            int nlefts = nIndexs.Count;
            for (int i = 0; i < nlefts; i++)
            {
                int nIndex2 = nIndexs[i];
                Tile tile2 = allBasicTiles[nIndex2];
                SodaUtil.SuffleSingleTile(ref tile2);
            }
        }
        

        /// <summary>
        /// A plain elem: present, no prop, no cover, and no special tag (any underscore, nut, man,
        /// bird, balloon, rainbowcake or pretzel). Only these are shuffled.
        /// </summary>
        public bool isBaseElem(int nkey)
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer netterrainLayer = SodaUtil.getLayerByName("netTerrain");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
            Tile elemTile = elemLayer.Tiles[nkey];
            if (elemTile == null)
            {
                return false;
            }
            if (elemTile.m_enumPropType != enumPROPTYPE.PropType_NULL)
            {
                return false;
            }
            if (netLayer.Tiles[nkey] != null || 
                    netterrainLayer.Tiles[nkey] != null || 
                    transLayer.Tiles[nkey] != null || 
                    cookieLayer.Tiles[nkey] != null)
            {
                return false;
            }
            string strTag = elemTile.m_strTag;
            if (strTag.Contains("_") || strTag.Contains("nut") || strTag.Contains("man") || strTag.Contains("bird"))
            {
                return false;
            }
            if (strTag == "balloon")
            {
                return false;
            }
            if (strTag == "rainbowcake")
            {
                return false;
            }
            if (strTag == "pretzel")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Blinks the hint pair: alpha goes to 0 and back, 0.35 s each way, repeated; skipped if
        /// either tile is gone or marked.
        /// </summary>
        void ShowTipInfo()
        {
            if(m_tileMatch3Src == null ||  m_tileMatch3Des == null)
            {
                return;
            }

            if(m_tileMatch3Src.m_bIsNeedRemove ||  m_tileMatch3Des.m_bIsNeedRemove)
            {
                return;
            }

            LTDescr t1 = LeanTween.alpha(m_tileMatch3Src.gameObject,0f,0.35f).setRepeat(4).setLoopPingPong();
            LTDescr t2 = LeanTween.alpha(m_tileMatch3Des.gameObject,0f,0.35f).setRepeat(4).setLoopPingPong();
            t1.setOnComplete(swapTipInfoComplete).setOnCompleteParam(m_tileMatch3Src.gameObject);
            t2.setOnComplete(swapTipInfoComplete).setOnCompleteParam(m_tileMatch3Des.gameObject);
        }

        /// <summary>
        /// End of the hint blink: clears hint state and timers so a new check and hint can follow,
        /// then restores full alpha.
        /// </summary>
        private void swapTipInfoComplete(object obj)
        {            
            this.m_bTipEnable = false;
            this.m_bShowTipInfoFlag = false;
            this.m_fCheckShuffleTime = 0.0f;
            this.m_fShowMatch3TipTime = 0.0f;


            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile != null)
            {
                LeanTween.alpha(tile.gameObject,1.0f,0.1f);
            }
        }
        
        private void resetTileAlpha(object obj)
        {
            this.m_bTipEnable = false;
            this.m_bShowTipInfoFlag = false;
            this.m_fCheckShuffleTime = 0.0f;
            this.m_fShowMatch3TipTime = 0.0f;
            

            GameObject go = obj as GameObject;
            Tile tile = go.GetComponent(typeof(Tile)) as Tile;
            if (tile != null)
            {
                LeanTween.alpha(tile.gameObject,1.0f,0.1f);
            }
        }

        /// <summary>
        /// Stops a showing hint when a tile is pressed; cancelling with true runs the completion
        /// callback before alpha is reset.
        /// </summary>
        void HideTipInfo()
        {
            if (!m_bShowTipInfoFlag)
            {
                return;
            }
            m_bTipEnable = false;
            m_bShowTipInfoFlag = false;
            m_fCheckShuffleTime = 0.0f;
            m_fShowMatch3TipTime = 0.0f;
            if (m_tileMatch3Src != null)
            {
                if(LeanTween.isTweening(m_tileMatch3Src.gameObject))
                {
                    LeanTween.cancel(m_tileMatch3Src.gameObject,true);
                }
                LeanTween.alpha(m_tileMatch3Src.gameObject, 1.0f, 0.1f);
            }
            if (m_tileMatch3Des != null)
            {
                if(LeanTween.isTweening(m_tileMatch3Des.gameObject))
                {
                    LeanTween.cancel(m_tileMatch3Des.gameObject,true);
                }
                LeanTween.alpha(m_tileMatch3Des.gameObject, 1.0f, 0.1f);
            }
        }

        /// <summary>
        /// Builds m_bears from the bear layer and marks gingerman elems for update. A bear's tag
        /// gives its size, and its cells run from its anchor toward higher columns and lower row
        /// indexes.
        /// </summary>
        public void initBears()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer bearLayer = SodaUtil.getLayerByName("bear");
            if (bearLayer == null)
            {
                return;
            }
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    int nKey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nKey];
				    if(tileElem != null && tileElem.isGingerman())
                    {
				        tileElem.m_bUpdateGingermanFlag = true;
				    }
                    Tile tileBear = bearLayer.Tiles[nKey];
                    if (tileBear == null)
                    {
                        continue;
                    }
                    BEAR bear = new BEAR(false);
                    bear.grid = new Grid(j, i);
                    bear.useGrids = new List<Grid>();
                    string strTag = tileBear.m_strTag;
                    if (strTag == "bear1_2")
                    {
                        bear.width = 1;
                        bear.height = 2;
                    }
                    else if (strTag == "bear2_1")
                    {
                        bear.width = 2;
                        bear.height = 1;
                    }
                    else if (strTag == "bear2_4")
                    {
                        bear.width = 2;
                        bear.height = 4;
                    }
                    else if (strTag == "bear4_2")
                    {
                        bear.width = 4;
                        bear.height = 2;
                    }
                    else if (strTag == "bear3_6")
                    {
                        bear.width = 3;
                        bear.height = 6;
                    }
                    else if (strTag == "bear6_3")
                    {
                        bear.width = 6;
                        bear.height = 3;
                    }

                    bear.bHorizontalFlag = false;
                    if (bear.width > bear.height)
                    {
                        bear.bHorizontalFlag = true;
                    }

                    float fCenterCol = 0;
                    float fCenterRow = 0;
                    int nTotalNum = 0;

                    // Example: bear2_1 at row 5 col 3 covers (5,3) and (5,4), centre col 3.5, row
                    // 5; the sprite is placed at that centre.
                    for (int m = 0; m < bear.width; m++)
                    {
                        for (int n = 0; n < bear.height; n++)
                        {
                            Grid grid = new Grid(j - n, i + m);
                            bear.useGrids.Add(grid);
                            fCenterCol += i + m;
                            fCenterRow += j - n;
                            nTotalNum ++;
                        }
                    }
                    bear.fCenterCol = fCenterCol/nTotalNum;
                    bear.fCenterRow = fCenterRow/nTotalNum;
                    m_bears.Add(bear);

                    initBearSprite(tileBear);

                    Vector2 posBear = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(bear.fCenterCol, bear.fCenterRow));
                    tileBear.gameObject.transform.position = new Vector3(posBear.x, posBear.y, -5.0f);

                }
            }
        }

        public void initLevelCanDropNewElemFlag()
        {
        }

        void modifyIce1Texture(int key)
        {
            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            Tile ice1 = iceLayer.Tiles[key];
            if (ice1 == null)
            {
                return;
            }
            if (ice1.m_strTag != "ice1")
            {
                return;
            }
            string strSpritePath = "animation_resource/bearIce1";
            Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
            SpriteRenderer sp = ice1.GetComponent<SpriteRenderer>();
            sp.sprite = sprite;
        }

        /// <summary>
        /// Loads the bear sprite for the tag; tall variants reuse the wide sprite turned 90
        /// degrees.
        /// </summary>
        public void initBearSprite(Tile tile)
        {
            string strTag = tile.m_strTag;
            if (strTag == "bear1_2")
            {
                string strSpritePath = "animation_resource/bear21";
                Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
                sp.sprite = sprite;
                tile.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
            else if (strTag == "bear2_1")
            {
                string strSpritePath = "animation_resource/bear21";
                Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
                sp.sprite = sprite;
            }
            else if (strTag == "bear2_4")
            {
                string strSpritePath = "animation_resource/bear42";
                Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
                sp.sprite = sprite;
                tile.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
            else if (strTag == "bear4_2")
            {
                string strSpritePath = "animation_resource/bear42";
                Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
                sp.sprite = sprite;
            }
            else if (strTag == "bear3_6")
            {
                string strSpritePath = "animation_resource/bear63";
                Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
                sp.sprite = sprite;
                tile.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
            else if (strTag == "bear6_3")
            {
                string strSpritePath = "animation_resource/bear63";
                Sprite sprite = UnityEngine.Resources.Load<Sprite>(strSpritePath);
                SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
                sp.sprite = sprite;
            }
        }

        /// <summary>
        /// Registers 2x2 wheels anchored the same way as bears and starts their idle action; also
        /// marks gingerman elems.
        /// </summary>
        private void initWheels()
        {
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer wheelLayer = SodaUtil.getLayerByName("wheel");
            if (wheelLayer == null)
            {
                return;
            }
            for (int i = 0; i < MapSize.x; i++)
            {
                for (int j = 0; j < MapSize.y; j++)
                {
                    int nKey = (int)(MapSize.x * j + i);
                    Tile tileElem = elemLayer.Tiles[nKey];
                    if (tileElem != null && tileElem.isGingerman())
                    {
                        tileElem.m_bUpdateGingermanFlag = true;
                    }
                    Tile tileWheel = wheelLayer.Tiles[nKey];
                    if (tileWheel == null)
                    {
                        continue;
                    }
                    tileWheel.playWheelDefaultAction();

                    WHEEL wheel;
                    wheel = new WHEEL();
                    wheel.grid = new Grid(j, i);
                    wheel.useGrids = new List<Grid>();
                    wheel.width = 2;
                    wheel.height = 2;
                    for (int m = 0; m < wheel.width; m++)
                    {
                        for (int n = 0; n < wheel.height; n++)
                        {
                            Grid grid = new Grid(j - n, i + m);
                            wheel.useGrids.Add(grid);
                        }
                    }
                    m_wheels.Add(wheel);
                }
            }
        }

        /// <summary>
        /// Spreads net terrain into a cell: places a new tile hidden, shows it after 0.25 s, and
        /// takes one off the goal count when net terrain is a goal.
        /// </summary>
        public void handleGrowNetTerrain(int nMaxJointKey)
        {
            StartCoroutine(delNetTerrainEffect(nMaxJointKey));

            bool bNetTerrainTarget = LevelDataMapUtil.instance.isTargetType("netTerrain");
            if (bNetTerrainTarget)
            {
                LevelDataMapUtil.instance.m_targetParams.addNetTerrain(-1);
            }
            // Keys decode as row = key / width, col = key - row*width: key 23 on a 9-wide map is
            // row 2, col 5.
            int nRow = nMaxJointKey / (int)MapSize.x;
            int nCol = nMaxJointKey - (int)(nRow * MapSize.x);
            TileLayer netterrainlayer = SodaUtil.getLayerByName("netTerrain");
            Tile netTerrainTile = SodaUtil.getTileByTag("netTerrain");
            netTerrainTile.m_nRow = nRow;
            netTerrainTile.m_nCol = nCol;
            netTerrainTile.m_dirTag = string.Empty;

            Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            netTerrainTile.gameObject.transform.position = pos;
            netterrainlayer.Tiles[nMaxJointKey] = netTerrainTile;
            netterrainlayer.Tiles[nMaxJointKey].gameObject.SetActive(false);
        }

        public IEnumerator delNetTerrainEffect(int nMaxJointKey)
        {
            float ftime = 0.25f;
            yield return new WaitForSeconds(ftime);
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
            if (netTerrainLayer.Tiles[nMaxJointKey] != null
                && netTerrainLayer.Tiles[nMaxJointKey].gameObject != null)
            {
                netTerrainLayer.Tiles[nMaxJointKey].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Grows chocolate into a cell. coc2 replaces the coc already there; any other tag replaces
        /// the elem, appears after 0.39 s, and subtracts from the goal for coc1 or blackcoc.
        /// </summary>
        public void handleGrowCOC(int nMaxJointKey, string strTag)
        {
            AudioManager.instance.PlayChocolateGrowSound();
            StartCoroutine(delGrowEffect(nMaxJointKey));
            int nRow = nMaxJointKey / (int)MapSize.x;
            int nCol = nMaxJointKey - (int)(nRow * MapSize.x);
            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            if (strTag == "coc2")
            {
                Tile whitecocTile = cocLayer.Tiles[nMaxJointKey];
                GameObject whitecocGo = whitecocTile.gameObject;
                UnityEngine.Object.DestroyObject(whitecocGo);
                cocLayer.Tiles[nMaxJointKey] = null;
                Tile tile = SodaUtil.getTileByTag("coc2");
                tile.m_nRow = nRow;
                tile.m_nCol = nCol;
                tile.m_dirTag = string.Empty;

                Vector2 pos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
                tile.gameObject.transform.position = pos;
                cocLayer.Tiles[nMaxJointKey] = tile;
                return;
            }
            GameObject elemGo = elemLayer.Tiles[nMaxJointKey].gameObject;
            UnityEngine.Object.DestroyObject(elemGo);
            elemLayer.Tiles[nMaxJointKey] = null;
            Tile cocTile = SodaUtil.getTileByTag(strTag);
            if (cocTile == null)
            {
                CookieLog.Log("delGrowEffect --- error!");
                return;
            }
            cocTile.m_nRow = nRow;
            cocTile.m_nCol = nCol;
            cocTile.m_dirTag = string.Empty;

            Vector2 pty = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(nCol, nRow));
            cocTile.gameObject.transform.position = pty;
            cocLayer.Tiles[nMaxJointKey] = cocTile;
            cocLayer.Tiles[nMaxJointKey].gameObject.SetActive(false);
            bool bTarget = LevelDataMapUtil.instance.isTargetType(strTag);
            if (!bTarget)
            {
                return;
            }
            if (strTag == "coc1")
            {
                LevelDataMapUtil.instance.m_targetParams.addCocWhite(-1);
            }
            if (strTag == "blackcoc")
            {
                LevelDataMapUtil.instance.m_targetParams.addCocBlack(-1);
            }
        }

        public IEnumerator delGrowEffect(int nMaxJointKey)
        {
            float ftime = 0.39f;
            yield return new WaitForSeconds(ftime);
            TileLayer cocLayer = SodaUtil.getLayerByName("coc");
            if (cocLayer.Tiles[nMaxJointKey] != null
                && cocLayer.Tiles[nMaxJointKey].gameObject != null)
            {
                cocLayer.Tiles[nMaxJointKey].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Runs SwapCookieUtil's circle removal around (x0,y0) after the delay.
        /// </summary>
        public IEnumerator handleProp55CircleRemove(float ftime, int nRadius, int x0, int y0)
        {
            yield return new WaitForSeconds(ftime);
            SwapCookieUtil.handleCircleRemoveElem(nRadius, x0, y0);
        }

        public void handleProp55Timer(float ftime, int nRadius, int x0, int y0)
        {
            StartCoroutine(handleProp55CircleRemove(ftime, nRadius, x0, y0));
        }

        public IEnumerator handleMovesToPropTimerFun(float ftime, List<Tile> allBasicTiles, List<int> randomIndexs, int nIndex)
        {
            yield return new WaitForSeconds(ftime);
            SodaUtil.handleMovesToProp(allBasicTiles, randomIndexs, nIndex);
        }

        public void handleMovesToPropTimer(float ftime, List<Tile> allBasicTiles, List<int> randomIndexs, int nIndex)
        {
            StartCoroutine(handleMovesToPropTimerFun(ftime, allBasicTiles, randomIndexs, nIndex));
        }

        public void delayDealElem7Prop( ref List<Tile> chain, enumPROPTYPE enumPropType, float ftime)
        {
            StartCoroutine(dealElem7PropFun(chain, enumPropType, ftime));
        }

        public IEnumerator dealElem7PropFun( List<Tile> chain, enumPROPTYPE enumPropType, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            SwapCookieUtil.dealElem7Prop(ref chain, enumPropType);
        }

        public void delayResetScale(object obj)
        {
            StartCoroutine(setResetScale(obj));
        }
        /// <summary>
        /// obj must be object[] { Tile, TILEPOINT }; the tile returns to its point at full size,
        /// then becomes stable.
        /// </summary>
        public IEnumerator setResetScale(object obj)
        {
            yield return new WaitForSeconds(0.01f);
            object[] paramObjs = obj as object[];
            Tile tile = paramObjs[0] as Tile;
            TILEPOINT tilePoint = paramObjs[1] as TILEPOINT;

            if (tile != null)
            {
                LeanTween.move(tile.gameObject, tilePoint.pos, 0.15f);
                LTDescr descr = LeanTween.scale(tile.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.15f);
                descr.setOnComplete(SodaUtil.setStableFlag).setOnCompleteParam(tile.gameObject);
            }
        }

        public void delayRemoveProp5Target(Tile tile,float ftime)
        {
            StartCoroutine(removeProp5TargetFun(tile,ftime));
        }

        public IEnumerator removeProp5TargetFun(Tile tile,float ftime)
        {
            yield return new WaitForSeconds(ftime);

            if(tile != null)
            {
                tile.m_bUseProp5Complete = true;
            }
        }

        public void delayUseProp5ReplaceProp(Tile targettile, Tile replacetile,float ftime)
        {
            StartCoroutine(UseProp5ReplacePropFun(targettile, replacetile, ftime));
        }

        /// <summary>
        /// After the delay the replacement is marked done and stable and takes the target's place;
        /// nothing happens if the target is gone.
        /// </summary>
        private IEnumerator UseProp5ReplacePropFun(Tile targettile, Tile replacetile,float ftime)
        {
            yield return new WaitForSeconds(ftime);

            if (targettile != null)
            {
                replacetile.m_bUseProp5Complete = true;
                replacetile.m_bStableFlag = true;
                SodaUtil.replaceTileSrcToDes(targettile, ref replacetile);
            }

        }

        public void delayReplaceElem(Tile srcTile, Tile desTile, float ftime)
        {
            StartCoroutine(UseReplaceElemFun(srcTile, desTile, ftime));
        }

        private IEnumerator UseReplaceElemFun(Tile srcTile, Tile desTile, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            desTile.m_bStableFlag = true;
            SodaUtil.replaceTileSrcToDes(srcTile, ref desTile);
        }

        public void delayUseProp(Tile prop,float ftime)
        {
            StartCoroutine(UsePropFun(prop,ftime));
        }

        public void delayShowPreviewTarget(float ftime)
        {
            StartCoroutine(delayShowPreviewTargetFun(ftime));
        }

        private IEnumerator delayShowPreviewTargetFun(float ftime)
        {
            yield return new WaitForSeconds(ftime);
            LevelDataMapUtil.instance.m_GameSceneUI.ShowTargetPreview();
        }

        public void delayShowGuideInfo(float ftime)
        {
            delayShowGuideInfo(ftime, false);
        }

        public void delayShowGuideInfo(float ftime, bool bOperateGuidFlag)
        {
            StartCoroutine(delayShowGuideInfoFun(ftime, bOperateGuidFlag));
        }

        private IEnumerator delayShowGuideInfoFun(float ftime,bool bOperateGuidFlag)
        {
            yield return new WaitForSeconds(ftime);
            GuidInfoPanelScript.CreateAndShow(LevelDataMapUtil.instance.m_GameSceneUI.transform, bOperateGuidFlag);
        }

        public void delayShowGuide2Info(float ftime,int nGuide2Index)
        {
            StartCoroutine(delayShowGuide2InfoFun(ftime, nGuide2Index));
        }

        private IEnumerator delayShowGuide2InfoFun(float ftime,int nGuide2Index)
        {
            yield return new WaitForSeconds(ftime);
            GuidInfo2PanelScript.CreateAndShow(LevelDataMapUtil.instance.m_GameSceneUI.transform, nGuide2Index);
        }

        /// <summary>
        /// Fires a prop later unless it is gone or already marked, then clears its prop5 flag.
        /// </summary>
        private IEnumerator UsePropFun(Tile prop,float ftime)
        {
            yield return new WaitForSeconds(ftime);
            if (prop != null && !prop.m_bIsNeedRemove)
            {
                SodaUtil.useProp(prop, true);
                prop.m_bUsedProp5Flag = false;
            }
        }

        public IEnumerator delayResetSwapProp5AndFishFlag(float ftime)
        {
            yield return new WaitForSeconds(ftime);
            m_bSwapProp5AndPropFish = false;
        }

        public IEnumerator delayShuffle(float ftime)
        {
            yield return new WaitForSeconds(ftime);
            shuffle_new();
        }

        public void delayShuffle(object obj, float ftime)
        {
            StartCoroutine(delayShuffleFun(obj, ftime));
        }
        
        /// <summary>
        /// obj must be object[] { Tile, centre TILEPOINT, end TILEPOINT }; travel time comes from
        /// the centre-to-end distance.
        /// </summary>
        public IEnumerator delayShuffleFun(object obj,float ftime)
        {
            yield return new WaitForSeconds(ftime);
            object[] paramObjs = obj as object[];
            Tile tile = paramObjs[0] as Tile;
            TILEPOINT tileCentPos = paramObjs[1] as TILEPOINT;
            TILEPOINT tileEndPos = paramObjs[2] as TILEPOINT;
            float fDis = Vector3.Distance(tileCentPos.pos, tileEndPos.pos);
            float ftime0 = SodaUtil.getShuffleTime2(fDis);
            LTDescr d = LeanTween.move(tile.gameObject, tileEndPos.pos, ftime0).setEase(LeanTweenType.easeInQuad);
            d.setOnComplete(SodaUtil.resetSuffleTileFlag).setOnCompleteParam(tile.gameObject);
        }

        /// <summary>
        /// Grows jam into a cell unless it already has jam: places the jam tile, scores and counts
        /// it, clears the elem's grow request, and refreshes the four corners of the cell,
        /// (col,row) to (col+1,row+1).
        /// </summary>
        IEnumerator delayGrowJamFun(int nkey, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            bool bJamGrid = SodaJamUtil.isJamGrid(nkey);
            if (bJamGrid)
            {
                CookieLog.Log("-----IEnumerator delayGrowJamFun(int nkey, float ftime)------");
                yield break;
            }
            int row = nkey / (int)(GetInstance().MapSize.x);
            int col = nkey % (int)(GetInstance().MapSize.x);
            Vector2 posNewTile = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));
            SodaUtil.useEffect(posNewTile, enumParticleEffectType.EnumPSEffectType_JAMGROW);
            string strDirTag = string.Empty;
            TileLayer jamLayer = SodaUtil.getLayerByName("jam");
            Tile jamTile = SodaUtil.getTileByTag("jam");
            jamTile.m_nRow = row;
            jamTile.m_nCol = col;
            jamTile.m_dirTag = strDirTag;
            jamTile.gameObject.transform.position = posNewTile;
            jamLayer.Tiles[nkey] = jamTile;

            addTileScore(jamTile);
            LevelDataMapUtil.instance.addCollectTargetNum("jam", 1, 0);
            LevelDataMapUtil.instance.m_targetParams.addJam();

            TileLayer elemLayer = SodaUtil.getLayerByName("elem");
            Tile elem = elemLayer.Tiles[nkey];
            if (elem != null)
            {
                elem.m_bNeedGrowJam = false;
            }
            for (int i = col; i <= col + 1; i++)
            {
                for (int j = row; j <= row + 1; j++)
                {
                    InitVertexJamCell(i, j);
                }
            }
        }

        public void delayGrowJam(int nkey, float ftime)
        {
            StartCoroutine(delayGrowJamFun(nkey, ftime));
        }

        IEnumerator delayPlayJamGrowEffectFun(int nkey, float ftime)
        {
            yield return new WaitForSeconds(ftime);

            int row = nkey / (int)(GetInstance().MapSize.x);
            int col = nkey % (int)(GetInstance().MapSize.x);

            Vector2 posNewTile = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(col, row));
            SodaUtil.useEffect(posNewTile, enumParticleEffectType.EnumPSEffectType_JAMGROW);

            AudioManager.instance.PlayChocolateGrowSound();
        }

        public void delayPlayJamGrowEffect(int nkey, float ftime)
        {
            StartCoroutine(delayPlayJamGrowEffectFun(nkey, ftime));
        }

        


        IEnumerator delayUseProp5Fun(Tile propTile, Tile tile, float ftime)
        {
            yield return new WaitForSeconds(ftime);
            SodaUtil.useProp5(propTile,tile);
        }

        public void delayUseProp5(Tile propTile, Tile tile, float ftime)
        {
            StartCoroutine(delayUseProp5Fun(propTile, tile, ftime));
        }

        IEnumerator delayFlyBeesFun(Vector2 pos, float fDelayTime)
        {
            yield return new WaitForSeconds(fDelayTime);
            SodaHoneycombUtil.flyBees(pos);
        }

        public void delayFlyBees(Vector2 pos, float fDelayTime)
        {
            StartCoroutine(delayFlyBeesFun(pos, fDelayTime));
        }

        public void delayPlayCreateItemSound(float fDelayTime)
        {
            StartCoroutine(delayPlayCreateItemSoundFun(fDelayTime));
        }

        private IEnumerator delayPlayCreateItemSoundFun(float ftime)
        {
            yield return new WaitForSeconds(ftime);
            AudioManager.instance.PlayCreateItemSound();
        }

        public void delayPlayMergeItemSound(float fDelayTime)
        {
            StartCoroutine(delayPlayMergeItemSoundFun(fDelayTime));
        }

        private IEnumerator delayPlayMergeItemSoundFun(float ftime)
        {
            yield return new WaitForSeconds(ftime);
            AudioManager.instance.PlayMergeItemSound();
        }
        
        public void delayPlayTwoUFOBlastSound(float fDelayTime)
        {
            StartCoroutine(delayPlayTwoUFOBlastSoundFun(fDelayTime));
        }

        private IEnumerator delayPlayTwoUFOBlastSoundFun(float ftime)
        {
            yield return new WaitForSeconds(ftime);
            AudioManager.instance.PlaytwoUFOBlastSound();
        }
    }
}
