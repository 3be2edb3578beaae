using UnityEngine;

namespace SODA {
    /// <summary>
    /// One named layer of a tile map. Tiles holds a cell per grid position, indexed by
    /// row * MapSize.x + col; an empty cell is null.
    /// </summary>
    public class TileLayer : MonoBehaviour {
        public Tile[] Tiles;
        /// <summary>
        /// Opacity of the layer's tiles, 0 to 255.
        /// </summary>
        public int Alpha = 255;
        public int PhysicsLayer;
        public string SortingLayer = "Default";
    }
}
