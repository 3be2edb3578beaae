using System.Collections.Generic;

namespace SODA
{
    /// <summary>
    /// A bear spread over width x height cells from its anchor grid. bFindFlag is set once all
    /// of its cells are uncovered.
    /// </summary>
    public struct BEAR
    {
        public Grid grid;

        public int width;

        public int height;

        public List<Grid> useGrids;

        public bool bHorizontalFlag;

        public float fCenterCol;

        public float fCenterRow;

        public bool bFindFlag;

        public BEAR(bool bFind)
        {
            grid = new Grid(0, 0);
            width = 0;
            height = 0;
            useGrids = null;
            bHorizontalFlag = false;
            fCenterCol = 0f;
            fCenterRow = 0f;
            bFindFlag = bFind;
        }
    }
}
