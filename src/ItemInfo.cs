/// <summary>
/// Item number and count pair; PlayManager queues pending hero items as these in heroItems.
/// </summary>
public class ItemInfo
{

    public int itemNo;
    public int count;
}
