/// <summary>
/// Multi-clip effect values grouped in numbered blocks: the Gingerman entries are 0 to 4, the
/// ElemBearBubble entries 10 to 13, and the ProbTile entries 20 and 21.
/// </summary>
public enum enumMultiClipEffectType
{
	EnumGingermanEffectType_NULL,
	EnumGingermanEffectType_Breath,
	EnumGingermanEffectType_Blink,
	EnumGingermanEffectType_Jump,
	EnumGingermanEffectType_Blink_1,
	EnumElemBearBubbleEffectType_Idle = 10,
	EnumElemBearBubbleEffectType_Breath,
	EnumElemBearBubbleEffectType_Lovely,
	EnumElemBearBubbleEffectType_Jump,
	EnumProbTileType_Idle = 20,
	EnumProbTileType_Rotation,
}
