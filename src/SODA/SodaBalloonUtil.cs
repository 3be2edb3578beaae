/*
 * Finds balloons on the four cells beside a map key and marks each one for removal, unless it is
 * already removed, covered by the trans layer, or held by a net. isBalloonKey supplies the balloon
 * test by reading the elem layer. Keys are row-major: the row is the key divided by the map width,
 * and the column is the key modulo the width.
 */
using UnityEngine;

namespace SODA {
    public class SodaBalloonUtil {

        /// <summary>
        /// 判断指定key位置是不是气球
        /// </summary>
        public static bool isBalloonKey(int nkey) {
            TileLayer eleLayer = SodaUtil.getLayerByName("elem");
            if (eleLayer == null) {
                return false;
            }

            // The key is used as an index with no range check of its own.
            Tile eleTile = eleLayer.Tiles[nkey];
            if (eleTile == null) {
                return false;
            }

            if (eleTile.m_strTag == "balloon") {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 检查气球有没有爆炸的机会
        /// </summary>
        public static void checkRemoveBalloon(int nkey) {
            // These are the left, right, up and down neighbour keys. A -1 marks a side past the
            // map edge, and the loop skips it.
            int[] aroundkeys = new int[]{-1,-1,-1,-1};
            // Example with map width 9 and nkey 20: cr and cc are both 2, so the neighbours are
            // 19, 21, 11 and 29.
            int cr = nkey / (int)TileMap.GetInstance().MapSize.x;
            int cc = nkey % (int)TileMap.GetInstance().MapSize.x;
            //左
            if (cc > 0) {
                aroundkeys[0] = (int)(TileMap.GetInstance().MapSize.x * cr + cc - 1);
            }
            //右
            if (cc < TileMap.GetInstance().MapSize.x - 1) {
                aroundkeys[1] = (int)(TileMap.GetInstance().MapSize.x * cr + cc + 1);
            }
            //上
            if (cr > 0) {
                aroundkeys[2] = (int)(TileMap.GetInstance().MapSize.x * (cr - 1) + cc);
            }
            //下
            if (cr < TileMap.GetInstance().MapSize.y - 1) {
                aroundkeys[3] = (int)(TileMap.GetInstance().MapSize.x * (cr + 1) + cc);
            }

            TileLayer eleLayer = SodaUtil.getLayerByName("elem");
            TileLayer transLayer = SodaUtil.getLayerByName("trans");
            for (int i1 = 0; i1 < 4; i1 ++) {
                if (aroundkeys[i1] == -1) {
                    continue;
                }

                // eleLayer is indexed below without a null check. A true result here means the
                // elem layer exists.
                bool bBallonKeyFlag = isBalloonKey(aroundkeys[i1]);
                if (!bBallonKeyFlag) {
                    continue;
                }

                Tile balloon = eleLayer.Tiles[aroundkeys[i1]];
                if (balloon.m_bHasRemoved) {
                    continue;
                }

                // A neighbour covered by the trans layer is skipped and does not pop. A level
                // without that layer covers nothing.
                Tile transTile = transLayer != null ? transLayer.Tiles[aroundkeys[i1]] : null;
                if (transTile != null) {
                    continue;
                }

                //气球是否在网格中网住了（网则不消除气球）
                bool bHasHandlenet = SodaUtil.handleNetTile(aroundkeys[i1]);
                // This only sets m_bIsNeedRemove; the balloon is not removed here.
                if (!bHasHandlenet) {
                    balloon.m_bIsNeedRemove = true;
                }
            }
        }
    }
}
