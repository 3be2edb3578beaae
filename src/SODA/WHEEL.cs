/*
 * Value struct bundling a Grid, a width and height, and a list of used grids; copies share that
 * list.
 */
using System.Collections.Generic;

namespace SODA
{
    public struct WHEEL
    {
        public Grid grid;

        public int width;

        public int height;

        public List<Grid> useGrids;
    }
}
