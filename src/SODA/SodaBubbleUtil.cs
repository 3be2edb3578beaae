/*
 * Removes the bubble at a map key through TileMap. Plays a bubble's burst by hiding its object and
 * showing a particle effect at it. initBubbles applies that burst to every bubble tile on the map.
 */
using UnityEngine;

namespace SODA {
    public class SodaBubbleUtil {
        /// <summary>
        /// 检查并消除指定位置的气泡
        /// </summary>
        public static void checkRemoveBubble(int nkey) {
            TileLayer bubbleLayer = SodaUtil.getLayerByName("bubble");
            if (bubbleLayer == null) {
                return;
            }

            Tile bubble = bubbleLayer.Tiles[nkey];
            if (bubble == null) {
                return;
            }
            // A bubble already flagged as removed returns without calling removeTile again.
            if (bubble.m_bHasRemoved) {
                return;
            }
            
            TileMap.GetInstance().removeTile(bubble.gameObject);
        }

        /// <summary>
        /// 播放气泡破裂效果
        /// </summary>
        public static void playBubbleBreath(Tile bubble) {
            // Tiles tagged with anything other than bubble are left as they are.
            if (bubble.m_strTag != "bubble") {
                return;
            }
            bubble.gameObject.SetActive(false);
            ParticleEffectObj.CreateAndShow(bubble, enumParticleEffectType.EnumPSEffectType_BUBBLEBREATH);
        }

        /// <summary>
        /// 播放气泡破裂效果
        /// </summary>
        public static void initBubbles() {
            TileLayer bubbleLayer = SodaUtil.getLayerByName("bubble");
            if (bubbleLayer == null) {
                return;
            }

            // r runs over columns (MapSize.x) and c over rows, so the key is row-major: with width
            // 9, r 2 and c 3 give key 29.
            for (int r = 0; r < TileMap.GetInstance().MapSize.x; r ++) {
                for (int c = 0; c < TileMap.GetInstance().MapSize.y; c ++) {
                    int nkey = (int)(TileMap.GetInstance().MapSize.x * c + r);
                    Tile bubble = bubbleLayer.Tiles[nkey];

                    if (bubble == null) {
                        continue;
                    }
                    playBubbleBreath(bubble);
                }
            }
        }
    }
}
