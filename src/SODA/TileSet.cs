/*
 * Serializable container holding one list of tile data entries.
 */
using System;
using System.Collections.Generic;

namespace SODA {
    [Serializable]
    public class TileSet {
        public List<TileData> TileList;

        public TileSet() {
        }
    }
}
