/*
 * Keeps a renderer's sorting order in step with the value OrderInLayerManager holds for `key`. In
 * Awake, given a non-empty key and a passing Verification, the component subscribes to order
 * changes, reads the current order and applies it with SetSortingOrder. Later broadcasts for other
 * keys are ignored. Subclasses supply the check and the write.
 */
using UnityEngine;

public class BaseOrder : MonoBehaviour
{
    public string key;

    [HideInInspector]
    public int order;

    void Awake()
    {
        // Failing here leaves the component unsubscribed, so it never receives later changes.
        if (string.IsNullOrEmpty(key) || !Verification())
        {
            return;
        }
        Initialize();
    }
    
    public virtual bool Verification()
    {
        return true;
    }
    
    public virtual void SetSortingOrder()
    {
        
    }

    private void Initialize()
    {
        if (!string.IsNullOrEmpty(key))
        {
            Singleton<OrderInLayerManager>.Instance.SubscribeOrderChanged(OnLayerUpdate);
            order = Singleton<OrderInLayerManager>.Instance.GetOrderInLayer(key);
            SetSortingOrder();
        }
    }
    
    void OnDestroy()
    {
        if (Singleton<OrderInLayerManager>.Instance != null)
        {
            Singleton<OrderInLayerManager>.Instance.UnsubscribeOrderChanged(OnLayerUpdate);
        }
    }
    
    private void OnLayerUpdate(OrderKVP kvp)
    {
        if (string.IsNullOrEmpty(kvp.key) || !Verification())
        {
            return;
        }
        
        if (kvp.key == key)
        {
            order = kvp.order;
            SetSortingOrder();
        }
    }
}
