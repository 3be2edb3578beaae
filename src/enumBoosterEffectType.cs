/// <summary>
/// Booster effect values _NULL, _SEL and _USE, numbered 0 to 2.
/// </summary>
public enum enumBoosterEffectType
{
    enumBoosterEffectType_NULL,
    enumBoosterEffectType_SEL,
    enumBoosterEffectType_USE,
}
