/// <summary>
/// Values for how level selection is entered, numbered None (0) through MoreStars (4).
/// </summary>
public enum EnterSelectLevel
{
    None,
    ClimbFailed,
    Retry,
    PassNewLevel,
    MoreStars,
}
