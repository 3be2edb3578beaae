/// <summary>
/// Wheel effect values: _NULL (0), _Default (1) and _Rotate (2).
/// </summary>
public enum enumWheelEffectType
{
    enumWheelEffectType_NULL,
    enumWheelEffectType_Default,
    enumWheelEffectType_Rotate,
}
