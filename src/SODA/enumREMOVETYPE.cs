/*
 * Bit flags that can be combined; REMOVETYPE_ALL (65535) sets all sixteen low bits.
 */
namespace SODA
{
	public enum enumREMOVETYPE
	{
		REMOVETYPE_NULL = 0,
		REMOVETYPE_ALL = 65535,
		REMOVETYPE_COC = 0x1,
		REMOVETYPE_TRANCE = 0x2,
		REMOVETYPE_COOKIE = 0x4,
		REMOVETYPE_BALLOON = 0x8,
		REMOVETYPE_PRETZEL = 0x10
	}
}
