/*
 * Tile kinds, numbered implicitly from TileType_NULL (0) to TileType_BUBBLE (9).
 */
namespace SODA
{
	public enum enumTILETYPE
	{
		TileType_NULL,
		TileType_ELEM,
		TileType_NET,
		TileType_NETTERRAIN,
		TileType_ICE,
		TileType_COC,
		TileType_COOKIE,
		TileType_TRANCE,
		TileType_BALLOON,
		TileType_BUBBLE
	}
}
