/*
 * ScriptableObject asset that holds tile sets and finds tile data by tag. Lookups, probability
 * updates and random drops all read only TileSets[0]. getRandomDropTileData rolls a number against
 * seven thresholds from LevelDropParamLoader to pick one of the tags elem1 to elem7. The cleanup
 * methods drop entries that have no sprite and destroy textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SODA {
    [Serializable]
    public class TileSetManager : ScriptableObject {
        public TileData tileDataInScene;
        public List<TileSet> TileSets;

        public TileSetManager() {
        }

        /// <summary>
        /// Returns the first entry with a matching tag, or null.
        /// </summary>
        public TileData getTileDataByTag(string strTag) {
            TileSet tileSet = this.TileSets[0];

            foreach (TileData data in tileSet.TileList) {
                if (data.Tag == strTag) {
                    return data;
                }
            }

            return null;
        }

        public void setTileDataProbValueByTag(string strTag, int nProb) {
            TileSet tileSet = this.TileSets[0];

            foreach (TileData data in tileSet.TileList) {
                if (data.Tag == strTag) {
                    // Unlike the lookups, this updates every entry with the tag, not just the
                    // first.
                    data.m_nProbability = nProb;
                }
            }
        }

        public TileData getRandomDropTileData(bool bRunTimeFlag) {
            string[] strTags = new string[]{"elem1", "elem2", "elem3", "elem4", "elem5", "elem6", "elem7"};
            // The first seven values act as ascending upper bounds. For example, with bounds 2000
            // and 4000, a roll of 3500 passes the first and lands on index 1, elem2.
            float[] range = LevelDropParamLoader.getInstance().m_runTimeBaseDropElemProbRange;
            if (!bRunTimeFlag) {
                range = LevelDropParamLoader.getInstance().m_autoRunBaseDropElemProbRange;
            }

            // The integer maximum is exclusive, so the roll is 0 to 10000 inclusive.
            int nRandomValue = UnityEngine.Random.Range(0, 10001);
            int nIndex = -1;
            for (int i = 0; i < 7; ++i) {
                if (nRandomValue <= range[i]) {
                    nIndex = i;
                    break;
                }
            }

            // A roll above all seven bounds logs an error and yields null.
            if (nIndex == -1) {
                CookieLog.Log("11111111 ---getRandomDropTileData--- error!");
                return null;
            }

            string strTag = strTags[nIndex];

            TileSet tileSet = this.TileSets[0];
            foreach (TileData data in tileSet.TileList) {
                if (data.Tag == strTag) {
                    return data;
                }
            }

            return null;
        }

        public void OnEnable() {
            if (this.TileSets == null) {
                this.TileSets = new List<TileSet>();
            }
        }

        public void ClearDeletedTextures() {
            if (this.TileSets == null) {
                return;
            }

            // Entries are collected first because removing from a list inside its own foreach
            // throws.
            List<TileData> removeList = new List<TileData>();

            for (int i = 0; i < this.TileSets.Count; ++i) {
                TileSet tileSet = this.TileSets[i];
                if (tileSet != null) {
                    removeList.Clear();

                    foreach (TileData data in tileSet.TileList) {
                        if (data.Sprite == null) {
                            removeList.Add(data);
                        }
                    }

                    foreach (TileData data in removeList) {
                        tileSet.TileList.Remove(data);
                    }
                }
            }
        }

        public void ClearTextures() {
            foreach (TileSet set in this.TileSets) {
                foreach (TileData data in set.TileList) {
                    // Destroys every entry's Texture and then the scene entry's Texture, and
                    // clears tileDataInScene afterwards.
                    DestroyImmediate(data.Texture);
                }
            }

            if (tileDataInScene != null) {
                DestroyImmediate(tileDataInScene.Texture);
                tileDataInScene = null;
            }
        } // ClearTextures
    } // TileSetManager
}
