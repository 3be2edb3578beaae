/*
 * Tracks multi-cell honeycombs from the honeycomb layer. initHoneycombs records each one's covered
 * cells and centre, then places a sized, possibly rotated sprite over them. CheckHoneycombFlag
 * marks a honeycomb found once none of its cells has an ice, trans, cookie, net or netTerrain
 * tile. removeHoneycomb then releases the first found one, playing an effect and queueing bees
 * through TileMap before destroying the tile. State lives in the static m_honeycombs list, whose
 * struct entries are copied in and out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SODA {
    /// <summary>
    /// grid is the anchor cell that holds the honeycomb tile, and useGrids the cells it covers.
    /// bFindFlag records whether they are all clear, and fCenterCol and fCenterRow hold their mean.
    /// As a struct, a copy shares the same useGrids list.
    /// </summary>
    public struct HONEYCOMB {
        public Grid grid;
        public int width;
        public int height;
        public List<Grid> useGrids;
        public bool bFindFlag;
        public float fCenterCol;
        public float fCenterRow;

        public HONEYCOMB(bool _bFindFlag) {
            grid = new Grid();
            width = 0;
            height = 0;
            useGrids = new List<Grid>();
            bFindFlag = _bFindFlag; 
            fCenterCol = 0;
            fCenterRow = 0;
        }
    }

    public class SodaHoneycombUtil {
        /// <summary>
        /// initHoneycombs appends to this list, and each removeHoneycomb call shortens it by at
        /// most one entry.
        /// </summary>
        public static List<HONEYCOMB> m_honeycombs = new List<HONEYCOMB>();

        public static void initHoneycombs() {
            TileLayer honeyLayer = SodaUtil.getLayerByName("honeycomb");
            
            if (honeyLayer == null) {
                return;
            }

            // c runs over columns and r over rows; the key is row-major.
            for (int c = 0; c < TileMap.GetInstance().MapSize.x; c ++) {
                for (int r = 0; r < TileMap.GetInstance().MapSize.y; r ++) {
                    int nkey = (int)(TileMap.GetInstance().MapSize.x * r + c);
                    
                    Tile honeyTile = honeyLayer.Tiles[nkey];
                    if (honeyTile == null) {
                        continue;
                    }
                        
                    HONEYCOMB honeycomb = new HONEYCOMB(false);
                    honeycomb.grid = new Grid(r, c);
                    honeycomb.useGrids = new List<Grid>();
                    // width counts columns and height rows. honeycomb1_2 and honeycomb2_4 are the
                    // tall forms of honeycomb2_1 and honeycomb4_2.
                    string strTag = honeyTile.m_strTag;
                    
                    //初始化蜂巢
                    if (strTag == "honeycomb2_1") {
                        honeycomb.width = 2;
                        honeycomb.height = 1;
                    }
                    else if (strTag == "honeycomb4_2") {
                        honeycomb.width = 4;
                        honeycomb.height = 2;
                    }
                    if (strTag == "honeycomb1_2") {
                        honeycomb.width = 1;
                        honeycomb.height = 2;
                    }
                    else if (strTag == "honeycomb2_4") {
                        honeycomb.width = 2;
                        honeycomb.height = 4;
                    }

                    float fColomn = 0;
                    float fRow = 0;
                    int nCellCount = 0;
                    for (int nColOffset = 0; nColOffset < honeycomb.width; nColOffset++) {
                        for (int nRowOffset = 0; nRowOffset < honeycomb.height; nRowOffset++) {
                            // The cells covered start at the anchor and go down in rows (r - nRowOffset)
                            // and right in columns (c + nColOffset). For honeycomb2_1 anchored at row 5,
                            // col 3, they are (5,3) and (5,4).
                            Grid usegrid = new Grid(r - nRowOffset, c + nColOffset);
                            honeycomb.useGrids.Add(usegrid);
                            
                            fColomn += c + nColOffset;
                            fRow += r - nRowOffset;
                            nCellCount ++;
                        }
                    }

                    // Centre of the covered cells. For the example above it is col 3.5, row 5,
                    // which places the sprite between the two cells. A tag that matches no size
                    // leaves nCellCount at 0, and the division gives NaN.
                    honeycomb.fCenterCol = fColomn / nCellCount;
                    honeycomb.fCenterRow = fRow / nCellCount;
                    
                    m_honeycombs.Add(honeycomb);

                    initHoneycombSprite(honeyTile);

                    // The tile object moves from its anchor cell to the world position of the
                    // centre, at z -5.
                    Vector2 newPos = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(honeycomb.fCenterCol, honeycomb.fCenterRow));
                    honeyTile.gameObject.transform.position = new Vector3(newPos.x, newPos.y, -5);
                }
            }
        }

        static void initHoneycombSprite(Tile honeyTile) {
            string strTag = honeyTile.m_strTag;
            
            // Only tags containing honeycomb get a sprite. The two tall sizes reuse the wide
            // sprites turned 90 degrees about z.
            if (strTag.Contains("honeycomb") == false) {
                return;
            }

            bool bReverse = false;
            string sChildPath = string.Empty;
                    
            if (strTag == "honeycomb2_1") {
                sChildPath = "animation_resource/honeycomb21";
            } else if (strTag == "honeycomb4_2") {
                sChildPath = "animation_resource/honeycomb42";
            } else if (strTag == "honeycomb1_2") {
                sChildPath = "animation_resource/honeycomb21";
                bReverse = true;
            }
            else if (strTag == "honeycomb2_4") {
                sChildPath = "animation_resource/honeycomb42";
                bReverse = true;
            }
            Sprite sp = Resources.Load<Sprite>(sChildPath);
            SpriteRenderer sr = honeyTile.GetComponent<SpriteRenderer>();
            sr.sprite = sp;

            if (bReverse) {
                honeyTile.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 90);
            }
        }

        public static void CheckHoneycombFlag() {
            
            TileLayer honeyLayer = SodaUtil.getLayerByName("honeycomb");
            if (honeyLayer == null) {
                return;
            }

            TileLayer iceLayer = SodaUtil.getLayerByName("ice");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            TileLayer cookieLayer = SodaUtil.getLayerByName("cookie");
            TileLayer netLayer = SodaUtil.getLayerByName("net");
            TileLayer netTerrainLayer = SodaUtil.getLayerByName("netTerrain");
            
            bool bHasFindHoneycomb = false;
            // n is read once. This loop only updates entries and never removes them, so the count
            // holds.
            for (int i = 0, n = m_honeycombs.Count; i < n; i++) {
                HONEYCOMB honeycomb = m_honeycombs[i];
                
                bool bFound = honeycomb.bFindFlag;
                if (bFound) {
                    continue;
                }

                bool bFindLayer = false;
                // A cell blocks the honeycomb if any of the five layers that exist has a tile
                // there, and a missing layer counts as empty. One blocked cell is enough, so the
                // search breaks.
                foreach (Grid usegrid in honeycomb.useGrids) {
                    int nIndex = (int)(TileMap.GetInstance().MapSize.x * usegrid.nRow + usegrid.nCol);

                    Tile iceTile = null;
                    Tile transTile = null;
                    Tile cookieTile = null;
                    Tile netTile = null;
                    Tile terrainTile = null;
                    if (iceLayer != null) {
                        iceTile = iceLayer.Tiles[nIndex];
                    }
                    if (transLayer != null) {
                        transTile = transLayer.Tiles[nIndex];
                    }
                    if (cookieLayer != null) {
                        cookieTile = cookieLayer.Tiles[nIndex];
                    }
                    if (netLayer != null) {
                        netTile = netLayer.Tiles[nIndex];
                    }
                    if (netTerrainLayer != null) {
                        terrainTile = netTerrainLayer.Tiles[nIndex];
                    }
                    
                    if (iceTile != null || transTile != null || cookieTile != null || netTile != null || terrainTile != null) {
                        bFindLayer = true;
                        break;
                    }
                }

                if (!bFindLayer) {
                    TileMap.GetInstance().m_fStableTime = 0;
                    honeycomb.bFindFlag = true;
                    // HONEYCOMB is a struct, so the changed copy has to be written back into the
                    // list, or the flag is lost.
                    m_honeycombs[i] = honeycomb;

                    // The sound plays once per call, even when several honeycombs are found
                    // together.
                    if (!bHasFindHoneycomb) {
                        bHasFindHoneycomb = true;
                        AudioManager.instance.PlayGreatSound();
                    }
                }
            }
            
            // Runs even when nothing new was found, so honeycombs found earlier but not yet
            // removed are handled on later calls.
            removeHoneycomb();
        }

        public static void removeHoneycomb() {
            TileLayer honeyLayer = SodaUtil.getLayerByName("honeycomb");
            if (honeyLayer == null) {
                return;
            }
            
            // Removes at most one found honeycomb per call and breaks right after RemoveAt, so the
            // loop never continues over shifted indices. A found honeycomb whose tile is already
            // gone is skipped and stays in the list.
            for (int i = 0; i < m_honeycombs.Count; i++) {
                HONEYCOMB honeycomb = m_honeycombs[i];
                
                bool bFound = honeycomb.bFindFlag;
                if (!bFound) {
                    continue;
                }
                
                int nKey = (int)(TileMap.GetInstance().MapSize.x * honeycomb.grid.nRow + honeycomb.grid.nCol);
                Tile honeyTile = honeyLayer.Tiles[nKey];
                if (honeyTile == null) {
                    continue;
                }
                // useHoneycomb reads the tile from the layer, so it has to run before the slot is
                // cleared below.
                useHoneycomb(honeycomb);
                
                GameObject honeytileObj = honeyTile.gameObject;
                Object.DestroyObject(honeytileObj);
                honeyLayer.Tiles[nKey] = null;

                m_honeycombs.RemoveAt(i);
                break;
            }
        }

        /// <summary>
        /// Plays the release effect at the honeycomb's centre and queues bees through TileMap. The
        /// large sizes send 6 bees and keep the effect 1.75 seconds; the small ones send 3 bees for
        /// 1.5 seconds.
        /// </summary>
        private static void useHoneycomb(HONEYCOMB honeycomb) {
            TileLayer honeyLayer = SodaUtil.getLayerByName("honeycomb");
            if (honeyLayer == null) {
                return;
            }
            
            int nKey = (int)(TileMap.GetInstance().MapSize.x * honeycomb.grid.nRow + honeycomb.grid.nCol);
            Tile honeyTile = honeyLayer.Tiles[nKey];
            
            // dirTag here holds the size tag, which is passed to the effect and used to pick the
            // bee count.
            string dirTag = honeyTile.m_strTag;
            //播放消除特效
            enumParticleEffectType ePSType = enumParticleEffectType.EnumPSEffectType_USEHONEYCOMB;
            Vector2 posUse = SodaUtil.GetGridIndexPosInWorldSpace(new Vector2(honeycomb.fCenterCol, honeycomb.fCenterRow));
            ParticleEffectObj psEffect = ParticleEffectObj.CreateAndShow(posUse, ePSType, dirTag);

            TileMap.GetInstance().m_fStableTime = 0;

            //取出多少个小蜜蜂飞出去
            float fTime1 = 1.5f;
            int nBeeNum = 3;
            if (dirTag == "honeycomb4_2" || dirTag == "honeycomb2_4") {
                nBeeNum = 6;
                fTime1 = 1.75f;
            }
            psEffect.delayRemoveEffect(fTime1);
            float fDelayTime = 0.25f;
            for (int i = 0; i < nBeeNum; i++) {
                // The delay for bee i is the square root of 0.25 + 0.12 i: 0.5, about 0.61 and 0.7
                // for the first three, and about 0.92 for the sixth, so the gaps between launches
                // shrink.
                fDelayTime = 0.25f + i * 0.12f;
                fDelayTime = Mathf.Pow(fDelayTime, 0.5f); 
                TileMap.GetInstance().delayFlyBees(posUse, fDelayTime);
            }
        }
        
        /// <summary>
        /// Takes the tile tagged honeycomb_bee from getTileByTag, places it at pos offset by 0.5 on
        /// x and y at z 0, and hands it to useFish.
        /// </summary>
        public static void flyBees(Vector2 pos) {
            string strTag = string.Empty;
            strTag = "honeycomb_bee";
            Tile chocoBeeTile = SodaUtil.getTileByTag(strTag);
            //让本身消除不了这种东西
            chocoBeeTile.m_bGridElemFlag = false;
            chocoBeeTile.gameObject.transform.position = new Vector3(pos.x + 0.5f, pos.y + 0.5f, 0);
            SodaUtil.useFish(chocoBeeTile);
        }
    }
}
