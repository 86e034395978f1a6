/*
 * Mutable integer x/y pair; any coordinate that is left out defaults to 0.
 */
using UnityEngine;


public class DataPos
{
    public int x;
    public int y;

    public DataPos()
    {
        x = 0;
        y = 0;
    }

    public DataPos(int x = 0, int y = 0)
    {
        this.x = x;
        this.y = y;
    }
}
