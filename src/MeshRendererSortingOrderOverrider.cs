/*
 * Every frame forces a MeshRenderer's sorting layer and order to set values, undoing other
 * changes; an empty layer name disables it.
 */
using UnityEngine;

public class MeshRendererSortingOrderOverrider : MonoBehaviour
{
    public MeshRenderer targetMeshRenderer;
    public string layerName;
    public int orderInLayer;
    
    void Update()
    {
        if (targetMeshRenderer != null && !string.IsNullOrEmpty(layerName))
        {
            targetMeshRenderer.sortingLayerName = layerName;
            targetMeshRenderer.sortingOrder = orderInLayer;
        }
    }
}
