/// <summary>
/// Plain data holder pairing an index with min and max bounds.
/// </summary>
public class RankMatchedSector
{
    public int index;
    public int min;
    public int max;
}
