/*
 * Drop check modes: all, left, right or line, numbered 0 to 3.
 */
namespace SODA
{
	public enum enumCheckDropType
	{
		CheckDropType_ALL,
		CheckDropType_LEFT,
		CheckDropType_RIGHT,
		CheckDropType_Line
	}
}
