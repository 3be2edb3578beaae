/// <summary>
/// Rate-bonus modes; None is -1, so default(EnumRateBonus), which is 0, is OnlyButton rather than
/// None.
/// </summary>
public enum EnumRateBonus
{
    None = -1,
    OnlyButton = 0,
    FiveStarTip = 1,
    Bonus = 2,
}
