/*
 * Game state values, from STATUS_NULL (0, the default) to STATUS_OVER_MICERUNAWAY (5).
 */
namespace SODA
{
	public enum enumGameStatus
	{
		STATUS_NULL,
		STATUS_RUNNING,
		STATUS_PAUSE,
		STATUS_AUTORUN,
		STATUS_OVER,
        STATUS_OVER_MICERUNAWAY
	}
}
