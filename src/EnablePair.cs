/*
 * Mirrors this object's active state onto every GameObject in listChildren: Awake copies the
 * current activeSelf, then OnEnable and OnDisable keep the whole list in step with each later
 * toggle.
 */
using System.Collections.Generic;

using UnityEngine;

public class EnablePair : MonoBehaviour
{
    public List<GameObject> listChildren = new List<GameObject>();

    void Awake()
    {
        if (this.gameObject.activeSelf)
        {
            setActiveChildren(true);
        } else
        {
            setActiveChildren(false);
        }
    }

    private void OnEnable()
    {
        setActiveChildren(true);
    }

    private void OnDisable()
    {
        setActiveChildren(false);
    }

    private void setActiveChildren(bool bActive)
    {
        foreach(GameObject go in listChildren)
        {
            go.SetActive(bActive);
        }
    }
}
