/// <summary>
/// Value struct naming the source and destination Grid of a swap.
/// </summary>
public struct SwapGrid
{
    public Grid src;

    public Grid des;
}
