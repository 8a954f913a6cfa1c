/// <summary>
/// Grid cell position; Hero converts it to index y * mapW + x.
/// </summary>
public class MapPoint
{
    public int x;
    public int y;

    public MapPoint()
    {

    }

    public MapPoint(int x,int y)
    {
        this.x = x;
        this.y = y;
    }
}
