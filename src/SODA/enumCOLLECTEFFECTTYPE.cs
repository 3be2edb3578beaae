/*
 * Collect effect kinds: tile, animation or particle, numbered 0 to 2.
 */
namespace SODA
{
	public enum enumCOLLECTEFFECTTYPE
	{
		COLLECTEFFECT_TILE,
		COLLECTEFFECT_ANIMATION,
		COLLECTEFFECT_PARTICLE
	}
}
