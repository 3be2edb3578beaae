/// <summary>
/// Notice kinds, numbered implicitly from FbNeedLogin (0) to QuitGame (3).
/// </summary>
public enum NoticeType
{
    FbNeedLogin,
    HeartFull,
    MaxLevel,
    QuitGame
}
