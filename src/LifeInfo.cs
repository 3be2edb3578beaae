/// <summary>
/// Value struct holding a life count, recoverSec and the maxLifeCount cap.
/// </summary>
public struct LifeInfo
{
    public int lifeCount;

    public int recoverSec;

    public int maxLifeCount;
}
