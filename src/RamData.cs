/// <summary>
/// Static session state shared across scenes, including the climb-mode flag.
/// </summary>
public class RamData
{
    public static int lastBestStarCount = 1;
    public static int level;
    public static EnterSelectLevel enterSelectLevel;

    //add Climb section 
    public static bool m_bClimbFlag = false;
}
