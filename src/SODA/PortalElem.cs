namespace SODA
{
    /// <summary>
    /// An element hidden while it passes through a portal; it is shown again once it falls below
    /// fValuey.
    /// </summary>
    public class PortalElem
    {
        public float fValuey;

        public Tile elem;

        public PortalElem(float fY, Tile tile)
        {
            fValuey = fY;
            elem = tile;
        }
    }
}
