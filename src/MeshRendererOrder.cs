/*
 * Writes the managed order into an assigned MeshRenderer; with none assigned, it never subscribes.
 */
using UnityEngine;

public class MeshRendererOrder : BaseOrder
{
    public MeshRenderer target;
    
    public override bool Verification()
    {
        return (target != null);
    }
    
    public override void SetSortingOrder()
    {
        target.sortingOrder = order;
    }
}
