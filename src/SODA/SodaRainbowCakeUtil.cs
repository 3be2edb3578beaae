/*
 * Tracks rainbow cake elements and fills them one colour at a time as matching elements are
 * cleared next to them. initRainbowCakes must run first. It records the tile map, collects every
 * "rainbowcake" element, hides its tile and shows a particle effect instead. For each cleared
 * chain tile, checkRainbowCake passes the tile's same-kind subtag to each adjacent live cake. A
 * new subtag raises the cake's status and reveals a matching child under its effect. A cake whose
 * status reaches 6 is marked for removal and dropped from the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;//(需要用这个才能使用字典Dictionary)
namespace SODA
{
    public class RAINBOWCAKE
    {

        /// <summary>
        /// Number of distinct subtags recorded so far. It rises by one per new tag.
        /// </summary>
        public int m_nStatus;

        public Tile m_tile;

        public ParticleEffectObj m_psEffectObj;

        public Animator m_animator;

        /// <summary>
        /// Subtags already counted for this cake. A repeated tag does not raise m_nStatus again.
        /// </summary>
        public List<string> m_listBaseElemTags=new List<string>();
    }
    public class SodaRainbowCakeUtil
    {

        /// <summary>
        /// Live cakes only. An entry is removed once its tile is marked for removal.
        /// </summary>
        public static List<RAINBOWCAKE> m_listRainBowCakes=new List<RAINBOWCAKE>();

        /// <summary>
        /// Set by initRainbowCakes. checkRainbowCake and modifyRainbowCakeStatus read MapSize from
        /// it, so they need initialisation first.
        /// </summary>
        private static TileMap m_tileMap=null;

        public static void initRainbowCakes(TileMap tileMap)
        {
            m_tileMap = tileMap;

            m_listRainBowCakes.Clear();

            TileLayer elem_layer = SodaUtil.getLayerByName("elem");


            // Scans the whole map column by column, so cakes are listed in that order rather than
            // row by row.
            for (int x = 0; x < tileMap.MapSize.x; x++)
            {
                for (int y = 0; y < tileMap.MapSize.y; y++)
                {
                    int nkey = (int)(tileMap.MapSize.x * y + x);

                    bool bRainbowCake = isRainbowCakeKey(nkey);

                    if (!bRainbowCake)
                    {
                        continue;
                    }

                    Tile tile = elem_layer.Tiles[nkey];

                    RAINBOWCAKE info = new RAINBOWCAKE();

                    info.m_tile = tile;

                    m_listRainBowCakes.Add(info);

                }
            }

            int nCount = m_listRainBowCakes.Count;

            for(int i=0;i<nCount;i++)
            {
                Tile tile=m_listRainBowCakes[i].m_tile;

                // The cake tile's own object is hidden and the particle effect takes its place.
                // Later status changes act on the effect's children.
                tile.gameObject.SetActive(false);

                ParticleEffectObj effectObj=ParticleEffectObj.CreateAndShow(tile, enumParticleEffectType.EnumPSEffectType_RAINBOWCAKE);

                m_listRainBowCakes[i].m_psEffectObj=effectObj;

                m_listRainBowCakes[i].m_animator=effectObj.getEffectGO().GetComponent<Animator>();

            }

        }

        public static bool isRainbowCakeKey(int nkey)
        {
            TileLayer elem_layer = SodaUtil.getLayerByName("elem");

            if (elem_layer == null)
            {
                return false;
            }

            Tile elemTile = elem_layer.Tiles[nkey];

            if (elemTile == null)
            {
                return false;
            }

            if (elemTile.m_strTag == "rainbowcake")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the neighbour check for every tile in the chain. An empty chain does nothing.
        /// </summary>
        public static void checkRainbowCake(ref List<Tile> chain)
        {
            int nTotalLen =chain.Count;

            if(nTotalLen==0)
            {
                return;
            }

            for (int i = 0; i < nTotalLen; i++)
            {
                Tile tile = chain[i];

                int nRow = tile.m_nRow;
                int nCol =tile.m_nCol;

                int nkey = (int)(m_tileMap.MapSize.x * nRow + nCol);

                SodaRainbowCakeUtil.checkRainbowCakeStatus(nkey);
            }

        }

        /// <summary>
        /// Uses the full map bounds rather than the sub-board. A missing element or one with an
        /// empty same-kind subtag adds no colour to any neighbour.
        /// </summary>
        private static void checkRainbowCakeStatus(int nkey)
        {
            int[] keys = { -1, -1, -1, -1 };

            int nRow = (int)(nkey / TileMap.GetInstance().MapSize.x);
            int nCol = (int)(nkey % TileMap.GetInstance().MapSize.x);

            // -1 marks a neighbour outside the map. For example, a cell in column 0 has no left
            // neighbour.
            if (nCol > 0)
            {
                keys[0] = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol - 1.0f);
            }

            if (nCol < TileMap.GetInstance().MapSize.x - 1)
            {
                keys[1] = (int)(TileMap.GetInstance().MapSize.x * nRow + nCol + 1.0f);
            }

            if (nRow > 0)
            {
                keys[2] = (int)(TileMap.GetInstance().MapSize.x * (nRow - 1) + nCol);
            }

            if (nRow < TileMap.GetInstance().MapSize.y - 1)
            {
                keys[3] = (int)(TileMap.GetInstance().MapSize.x * (nRow + 1) + nCol);
            }

            TileLayer elem_layer = SodaUtil.getLayerByName("elem");

            Tile currTile=elem_layer.Tiles[nkey];
			string currSubTag;

			if (currTile == null) {
				return; 
			} else {
				currSubTag = currTile.m_strSamekindSubTag;
				if (currSubTag == string.Empty) {
					return;
				}
			}

            for (int i = 0; i < 4; i++)
            {
                if (keys[i] == -1)
                {
                    continue;
                }

                bool bRainbowCake = isRainbowCakeKey(keys[i]);

                if (!bRainbowCake)
                {
                    continue;
                }

                Tile rTile = elem_layer.Tiles[keys[i]];

                // Cakes already removed or pending removal are ignored, so they cannot gain
                // status.
                if(rTile.m_bHasRemoved||rTile.m_bIsNeedRemove)
                {
                    continue;
                }

                modifyRainbowCakeStatus(keys[i], currSubTag);

            }

        }

        /// <summary>
        /// Finds the cake whose tile row and column give nkey, and records strElemTag if it is new
        /// to that cake.
        /// </summary>
        private static void modifyRainbowCakeStatus(int nkey,string strElemTag)
        {
            bool bShoudRemove = false;

            for (int k = m_listRainBowCakes.Count, i = 0; i < k; i++)
            {
                Tile tile = m_listRainBowCakes[i].m_tile;

                int nRow = tile.m_nRow;
                int nCol = tile.m_nCol;

                int rkey = (int)(m_tileMap.MapSize.x * nRow + nCol);

                if (rkey == nkey)
                {
                    // A subtag already counted leaves the cake unchanged and triggers no
                    // animation.
                    bool bElemTag = m_listRainBowCakes[i].m_listBaseElemTags.Contains(strElemTag);

                    if (bElemTag)
                    {
                        continue;
                    }

                    m_listRainBowCakes[i].m_nStatus = m_listRainBowCakes[i].m_nStatus + 1;

                    m_listRainBowCakes[i].m_listBaseElemTags.Add(strElemTag);
                    
                    ParticleEffectObj effectObj = m_listRainBowCakes[i].m_psEffectObj;

                    GameObject rainbowObj = effectObj.getEffectGO();

                    string strKey = strElemTag;

                    // Requires the effect to have a child named exactly as the subtag, which is
                    // shown once that colour is collected.
                    GameObject rcSubObj = rainbowObj.transform.Find(strKey).gameObject;

                    rcSubObj.SetActive(true);

                    bShoudRemove = true;

                    m_listRainBowCakes[i].m_animator.Play("rainbowcake_anim");

                }
            }

            // Removal is checked only after some cake actually changed.
            if (bShoudRemove)
            {
                SodaRainbowCakeUtil.checkRemoveRainbowCake();
            }

        }

        /// <summary>
        /// Marks the first cake whose status is 6 for removal and drops it from the list. For
        /// example, a cake reaches 6 after six distinct subtags.
        /// </summary>
        public static void checkRemoveRainbowCake()
        {
            for(int k=m_listRainBowCakes.Count,i=0;i<k;i++)
            {
                if(m_listRainBowCakes[i].m_nStatus==6)
                {
                    m_listRainBowCakes[i].m_tile.m_bIsNeedRemove=true;
                    
                    SodaRainbowCakeUtil.m_listRainBowCakes.RemoveAt(i);

                    // Stopping after RemoveAt is required: k was fixed before the loop, and the
                    // removal shifts later entries down. Only one cake is handled per call.
                    break;
                }
            }

        }




    }
}
