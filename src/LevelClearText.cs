/*
 * Shows one of two level-clear visuals and turns the whole text object on or off.
 */
using UnityEngine;

public class LevelClearText : MonoBehaviour
{
    [SerializeField] private GameObject NormalClear;
    [SerializeField] private GameObject SuperClear;

    /// <summary>
    /// Shows the super-clear object and hides the normal one, or the reverse.
    /// </summary>
    public void SetSuperClear(bool isSuperClear)
    {
        SuperClear.SetActive(isSuperClear);
        NormalClear.SetActive(!isSuperClear);
    }

    public void SetActive(bool bActive)
    {
        this.gameObject.SetActive(bActive);
    }
}
