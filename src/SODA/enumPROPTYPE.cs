/*
 * Prop types numbered out of order: PropType_2T is 104, and PropType_booster_HV is 11.
 */
namespace SODA
{
	public enum enumPROPTYPE
	{
		PropType_NULL,
		PropType_FISH,
		PropType_4V,
		PropType_4H,
		PropType_T,
		PropType_2T = 104,
		PropType_5 = 5,
		PropType_booster_ONE = 10,
		PropType_booster_HV
	}
}
