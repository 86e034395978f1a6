/*
 * Marks its GameObject DontSaveInEditor on every enable, including in edit mode.
 */
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class UIBase : MonoBehaviour
{
    void OnEnable()
    {
        this.gameObject.hideFlags = HideFlags.DontSaveInEditor;
    }
}
