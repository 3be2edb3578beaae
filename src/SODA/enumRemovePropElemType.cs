namespace SODA
{
	/// <summary>
	/// Values for Tile.m_nRemoveType, the bit mask of side effects of enumREMOVETYPE.
	/// </summary>
	public enum enumRemovePropElemType
	{
		EnumRPET_NULL = 0,
		/// <summary>
		/// Every side effect, as REMOVETYPE_ALL.
		/// </summary>
		EnumRPET_ALL = 65535,
		/// <summary>
		/// An element taken by a prop: it hits neighbouring coc and trans, as other prop removals do.
		/// </summary>
		EnumRPET_DROP_DELAY_SCALE = 0x3
	}
}
