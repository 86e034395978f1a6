/*
 * Writes the managed order into an assigned Canvas; with no Canvas assigned, it never subscribes.
 */
using UnityEngine;

public class CanvasOrder : BaseOrder
{
    public Canvas target;
    
    public override bool Verification()
    {
        return (target != null);
    }
    
    public override void SetSortingOrder()
    {
        target.sortingOrder = order;
    }
}
