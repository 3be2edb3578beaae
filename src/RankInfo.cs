/// <summary>
/// Pairs an fbid string with an integer score for one ranking entry.
/// </summary>
public class RankInfo 
{
    public string fbid;
    public int score;
}
