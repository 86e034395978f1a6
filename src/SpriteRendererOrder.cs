/*
 * Writes the managed order into an assigned SpriteRenderer; with none assigned, it never
 * subscribes.
 */
using UnityEngine;

public class SpriteRendererOrder : BaseOrder
{
    public SpriteRenderer target;
    
    public override bool Verification()
    {
        return (target != null);
    }
    
    public override void SetSortingOrder()
    {
        target.sortingOrder = order;
    }
}
