/// <summary>
/// Per-call record that PlayManager.setCalldData stores by callNo; the constants name the money or
/// diamond, one or ten call kinds.
/// </summary>
public class CallInfo
{
    public const int MONEY_ONE_CALL = 0;
    public const int DIAMONDS_ONE_CALL = 1;
    public const int MONEY_TEN_CALL = 2;
    public const int DIAMONDS_TEN_CALL = 3;

    public int callNo;
    public int dayCount;
    public long initTime;
    public long lastFreeTime;
}
