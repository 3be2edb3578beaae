using System;
using UnityEngine;

namespace SODA {
    /// <summary>
    /// One entry of a tile set: the tag that names the tile and how its sprite is drawn.
    /// </summary>
    [Serializable]
    public class TileData {
        public string Tag;
        public Sprite Sprite;
        public Texture2D Texture;
        public float Rotation;
        public bool FlipHorizontally;
        public bool FlipVertically;
        public int OrderInLayer;
        public int m_nProbability;
    }
}
