/*
 * Serializable update notice holding a version number, force flag, title, message and link.
 */
using UnityEngine;

[System.Serializable]
public class ForceUpdate
{
    public int version;
    public int force;
    public string title;
    public string message;
    public string link;
}
