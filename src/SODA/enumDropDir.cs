/*
 * Drop direction values; DropDir_NULL is the default 0, the others are 1 to 4.
 */
namespace SODA
{
	public enum enumDropDir
	{
		DropDir_NULL,
		DropDir_TB,
		DropDir_BT,
		DropDir_LR,
		DropDir_RL
	}
}
