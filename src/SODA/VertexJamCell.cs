using UnityEngine;

namespace SODA
{
    /// <summary>
    /// The jam sprite drawn on one grid vertex, with the name of the piece it shows.
    /// </summary>
    public class VertexJamCell
    {
        public string strJamCellName;

        public GameObject jamCellItem;
    }
}
