/*
 * Finds a grid path with A* search over a static array of cells shared by every call. initAstarMap
 * builds the cells and each cell's list of neighbours on the first call only. On every call it
 * then clears the search state and loads blocking values from mapInfo, so findPath goes through it
 * before searching. findPath grows open and closed lists from the start cell by lowest f, links
 * each reached cell to its father, and walks those links back from the end cell.
 */
using System;
using System.Collections.Generic;

public class AStar
{
    /// <summary>
    /// Once set by the first call, this array and its neighbour lists keep the row and column sizes
    /// of that first call.
    /// </summary>
    public static AStarPoint[] copyMap = null;
    //初始化地图
    public static AStarPoint[] initAstarMap(int[] mapInfo, int row, int column)
    {
        //1 初始化地图
        if (copyMap == null)
        {
            copyMap = new AStarPoint[row * column];
        
            for (int i = 0; i < row; ++i)
            {
                for (int j = 0; j < column; ++j)
                {
                    // Cell x=j, y=i sits at index i * column + j; with 5 columns, x=2, y=1 is
                    // index 7.
                    copyMap[i * column + j] = new AStarPoint();
                    copyMap[i * column + j].x = j;
                    copyMap[i * column + j].y = i;
                    copyMap[i * column + j].d = 0;
                    copyMap[i * column + j].f = 0;
                    copyMap[i * column + j].g = 0;
                    copyMap[i * column + j].h = 0;
                }
            }
          

            // Compares every cell with every other cell, so building the neighbour lists takes
            // (row*column)² checks.
            for (int i = 0; i < row * column; ++i)
            {
                copyMap[i].childrens = new List<AStarPoint>();
                for (int j = 0; j < row * column; ++j)
                {
                    if (i != j)
                    {
                        double left = (copyMap[j].x - copyMap[i].x) * (copyMap[j].x - copyMap[i].x);
                        left = left + (copyMap[j].y - copyMap[i].y) * (copyMap[j].y - copyMap[i].y);
                        // A distance up to √2 keeps the four straight and four diagonal
                        // neighbours. For example, (1,1) and (2,2) are √2 apart and are linked,
                        // while (1,1) and (3,1) are 2 apart and are not; edge cells get fewer
                        // neighbours.
                        if (Math.Sqrt(left) <= Math.Sqrt(2))
                        {
                            copyMap[i].childrens.Add(copyMap[j]);
                        }
                    }
                }
            }
        }

        // Runs on every call. It clears the fathers and costs left by an earlier search and copies
        // each cell's d from mapInfo; findPath treats a d of 1 as blocked.
        for (int i = 0; i < row; ++i)
        {
            for (int j = 0; j < column; ++j)
            {
                copyMap[i * column + j].father = null;
                copyMap[i * column + j].d = mapInfo[i * column + j];
                copyMap[i * column + j].f = 0;
                copyMap[i * column + j].g = 0;
                copyMap[i * column + j].h = 0;
            }
        }
        
       
       
        return copyMap;
    }
    //地图，startX, startY起始位置x，y,endX, endY结束为止，返回最终结果
    //列表中的数是需要移动的位置坐标，这个坐标是转换后的
    //坐标是以地图左上角为原点，从左往右为x坐标，从上往下为y坐标。
    public static int[] findPath(int[] mapInfo, int row, int column, int startX, int startY, int endX,int endY)
    {
        //1初始化地图
        AStarPoint[] map = initAstarMap(mapInfo,row,column);
        //2声明开启和关闭列表
        List<AStarPoint> openList = new List<AStarPoint>();
        List<AStarPoint> closeList = new List<AStarPoint>();
        // 将起始点放进开启列表
        map[startY * column + startX].h = getH(startX, startY, endX, endY);
        map[startY * column + startX].g = 0;
        map[startY * column + startX].f = map[startY * column + startX].h + map[startY * column + startX].g;
        openList.Add(map[startY * column + startX]);
        //3循环判断
        bool find = false;
        // The loop stops once the end cell is in the open list, or when the open list empties.
        while (openList.Count != 0)
        {
            //判断开启列表中是否有终点
            for (int i = 0; i < openList.Count; ++i)
            {
                if (openList[i] == map[endY * column + endX])
                {
                    find = true;
                }
            }
            if (find)
            {
                break;
            }
            //获取最小值
            AStarPoint minPoint = null;
            for (int i = 0; i < openList.Count; ++i)
            {
                // Picks the lowest f; on ties the earliest cell in the open list wins because the
                // comparison is strict.
                if (minPoint == null)
                {
                    minPoint = openList[i];
                }
                else
                {
                    if (minPoint.f > openList[i].f)
                    {
                        minPoint = openList[i];
                    }
                }
            }
           openList.Remove(minPoint);
            //设置子节点的信息
            for (int i = 0; i < minPoint.childrens.Count; ++i)
            {
                // The end cell is linked and opened before the blocking test, so it is accepted
                // even when its d is 1, and the remaining neighbours of minPoint are skipped.
                if (minPoint.childrens[i].x == endX && minPoint.childrens[i].y == endY)
                {
                    minPoint.childrens[i].father = minPoint;
                    openList.Add(minPoint.childrens[i]);
                    break;
                }
                //判断子节点是否为阻挡块，如果不是，其次判断是否在关闭或者开启列表之内。

                if (minPoint.childrens[i].d != 1 &&
                     !closeList.Contains(minPoint.childrens[i]) && !openList.Contains(minPoint.childrens[i]))
                {
                    minPoint.childrens[i].h = getH(minPoint.childrens[i].x, minPoint.childrens[i].y, endX, endY);
                    if (minPoint.childrens[i].x == minPoint.x || minPoint.childrens[i].y == minPoint.y)
                    {
                        // g is the father's cost from the start plus this step (1 straight, 1.4
                        // diagonal).
                        minPoint.childrens[i].g = minPoint.g + 1f;
                    }
                    else
                    {
                        minPoint.childrens[i].g = minPoint.g + 1.4f;
                    }
                    minPoint.childrens[i].f = minPoint.childrens[i].g + minPoint.childrens[i].h;
                    minPoint.childrens[i].father = minPoint;
                    openList.Add(minPoint.childrens[i]);

                }
                else if (openList.Contains(minPoint.childrens[i]))
                {
                    // A cheaper way to a cell that is already open takes its cost and father.
                    float g = minPoint.g + (minPoint.childrens[i].x == minPoint.x || minPoint.childrens[i].y == minPoint.y ? 1f : 1.4f);
                    if (g < minPoint.childrens[i].g)
                    {
                        minPoint.childrens[i].g = g;
                        minPoint.childrens[i].f = g + minPoint.childrens[i].h;
                        minPoint.childrens[i].father = minPoint;
                    }
                }
            }

            // minPoint is closed after its neighbours are handled, including after the early break
            // on reaching the end.
            closeList.Add(minPoint);
            
        }
        //4获取路径
        List<Int32> path = new List<Int32>();
        AStarPoint copyPoint = null;
        // Walks father links from the end back to the start, whose father was cleared in
        // initAstarMap. If the end was never reached, its father is null and only the end index
        // comes back.
        copyPoint = map[endX + endY * column];
        while (copyPoint != null)
        {
            path.Add(copyPoint.x + copyPoint.y * column);
            copyPoint = copyPoint.father;
        }

        int[] realPath = new int[path.Count];
        // Reverses the collected indices so the array runs from start to end, each index being x +
        // y * column.
        for (int i = (path.Count - 1); i >= 0; --i)
        {
            realPath[path.Count - 1 - i] = path[i];
        }
        return realPath;
    }

    //H:指定的方格移动到终点B的预算消耗。
    public static float getH(int startX, int startY, int endX, int endY)
    {
        // Straight-line distance between the two cells; from (0,0) to (3,4) it is 5.
        return (float)System.Math.Sqrt((startX - endX) * (startX - endX) + (startY - endY) * (startY - endY));
    }
}
