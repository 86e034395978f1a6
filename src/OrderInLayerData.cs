/*
 * Looks up sorting-order values by key in a ScriptableObject list and relays order changes to
 * subscribers. UpdateLayer only broadcasts the pair it is given; it does not write that pair into
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using System.Linq;

public class OrderInLayerManager : Singleton<OrderInLayerManager>
{
    public OrderInLayerData data;
    /// <summary>
    /// Starts as an empty lambda, so the delegate stays non-null after subscribers are removed.
    /// </summary>
    public Action<OrderKVP> OnChangeSubscribes = (OrderKVP kvp) => { };

    // private 생성자
    protected OrderInLayerManager() { }

    public int GetOrderInLayer(string key)
    {
        // Linear search that takes the first pair with an equal key, returning -1 when none
        // matches. Throws if data or its list is unassigned.
        OrderKVP found = data.listOrders.FirstOrDefault(kvp => kvp.key == key);
        if (found == null)
            return -1;

        return found.order;
    }

    public void SubscribeOrderChanged(Action<OrderKVP> OnChange)
    {
        OnChangeSubscribes += OnChange;
    }

    public void UnsubscribeOrderChanged(Action<OrderKVP> OnChange)
    {
        OnChangeSubscribes -= OnChange;
    }

    public void UpdateLayer(OrderKVP kvp)
    {
        if (OnChangeSubscribes != null)
        {
            OnChangeSubscribes(kvp);
        }
    }
}

public class OrderInLayerData : ScriptableObject
{
    public List<OrderKVP> listOrders;
}
