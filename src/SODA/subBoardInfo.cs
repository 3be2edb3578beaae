namespace SODA
{
    /// <summary>
    /// One 9x9 sub-board of a big board: its number, centre cell and first cell.
    /// </summary>
    public struct subBoardInfo
    {
        public int m_nSubBoardIndex;

        public int m_nCentx;

        public int m_nCenty;

        public int m_nStartx;

        public int m_nStarty;

        public int m_nWidth;

        public int m_nHeight;
    }
}
