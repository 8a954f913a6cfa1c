/// <summary>
/// Per-task progress record; PlayManager keys these by taskNo and treats star above zero as passed.
/// </summary>
public class AdventureInfo
{

    public int taskNo;
    public int star;
    public int dayCount;
    public long initTime;
    public int resetCount;
}
