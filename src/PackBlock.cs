/*
 * Caches the block's attribute component when the object wakes.
 */
using UnityEngine;

public class PackBlock : MonoBehaviour
{
    HexaObjectAttribute hexaObjectAttribute;

    void Awake()
    {
        hexaObjectAttribute = GetComponent<HexaObjectAttribute>();
    }
}
